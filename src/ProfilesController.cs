/*
 * Sets Master's play mode in Awake, so it is in place before any button acts, then in Start binds
 * the profile buttons in order. Button i gets profiles[i]; buttons without a
 * ProfileButtonController still use up an index.
 */
using UnityEngine;

public class ProfilesController : MonoBehaviour {
	
	private Master master;
	public GameObject[] profileButtons;
	public Master.PlayMode playMode;

	void Awake () {
		master = (Master) FindObjectOfType(typeof(Master));
		master.currentPlayMode = playMode;
	}

	void Start () {
		int c = 0;
		foreach (GameObject profileButton in profileButtons) {
			ProfileButtonController pbc = (ProfileButtonController) profileButton.GetComponent(typeof(ProfileButtonController));
			if (pbc != null) {
				pbc.profilesController = this;
				if (playMode == Master.PlayMode.Practice) {
					pbc.GoPracticeMode();
				}
				pbc.UpdateDisplay(master.profiles[c]);
			}
			c++;
		}
	}

	/// <summary>
	/// Called on the first press so no other button can start a second selection.
	/// </summary>
	public void LockOthers() {
		foreach (GameObject profileButton in profileButtons) {
			ProfileButtonController pbc = (ProfileButtonController) profileButton.GetComponent(typeof(ProfileButtonController));
			pbc.canInteract = false;
		}
	}
}
