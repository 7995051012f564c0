/*
 * A trigger zone that sends TriggerSlowMo to the linked game controller the first time an object
 * named Ball enters.
 */
using UnityEngine;

public class SlowMoController : MonoBehaviour {
	
	private GameObject gameController;
	private bool hasFiredOnce;
	
	void Start () {
		hasFiredOnce = false;
	}
	
	void OnTriggerEnter (Collider other) {
		// Entries that happen before BackLink are ignored and do not use up the single shot.
		if (gameController != null && !hasFiredOnce) {
			if (other.name == "Ball"){
				gameController.SendMessage("TriggerSlowMo");
				hasFiredOnce = true;
			}
		}
	}
	
	public void BackLink (GameObject what) {
		gameController = what;
	}
}
