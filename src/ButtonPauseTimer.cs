/*
 * Toggles Master's pause flag on touch and prints the new value.
 */
using UnityEngine;

public class ButtonPauseTimer : MonoBehaviour {
	
	private Master master;
	
	void Start () {
		master = (Master)FindObjectOfType(typeof(Master));
	}
	
	
	
	public void OnGUITouch () {
		master.isPaused = !master.isPaused;
		print(master.isPaused);
	}
}
