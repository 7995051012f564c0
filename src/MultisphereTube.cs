/*
 * Lets a finger drag a tube upward during the Drop phase and springs it back on release; in the
 * Collect phase a touch asks the game to collect. OnTouch claims the finger and stops any running
 * tween, Update follows that finger through CheckTouches, and EndTouch releases it and tweens the
 * tube back to startPosition.
 */
using UnityEngine;

public class MultisphereTube : MonoBehaviour {
	
	private Touch touch;
	public Multisphere gameController;
	private Vector3 startPosition;
	
	public bool canInteract = true;
	
	public Vector3 multiplier = new Vector3(25f, 12.5f, 25f);
 	private int fingerId = -1;

	void Start () {
		startPosition = transform.localPosition;
	}
	
	/// Update
	///
	void Update () {
		if (canInteract) {
    		CheckTouches();
		}
	}
	
	/// CheckTouches
	///
	void CheckTouches () {
	 	if (Input.touches.Length > 0 && fingerId != -1) {
			foreach (Touch t in Input.touches){
	 			if(t.fingerId == fingerId){
	 				// Finger movement is scaled by 0.005, so a 100 pixel upward drag raises the
	 				// tube 0.5 units.
	 				transform.localPosition += Vector3.up*t.deltaPosition.y*0.005f;
	 				if (transform.localPosition.y < startPosition.y) transform.localPosition = startPosition;
	 				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) EndTouch();
	 			}
 			}
 		}
 		else {
			// Either there are no touches or no finger is claimed; EndTouch tweens back only when
			// a finger was claimed.
			EndTouch();			
		}
	}
	
	/// OnTouch
	///
	public void OnTouch (Touch controllingTouch) {
		bool moveTouchPad = gameController.master.playerController.moveTouchPad.lastFingerId == controllingTouch.fingerId;
		if(canInteract && !moveTouchPad){
			switch (gameController.gamePhase) {
				case Multisphere.GamePhase.Drop:
					touch = controllingTouch;
					if (touch.phase == TouchPhase.Ended) {
						EndTouch();
						break;
					}
					if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Began) {
						fingerId = touch.fingerId;
						// Stops the return tween so that it does not fight the drag.
						iTween.stop(gameObject);
					}
					break;
				case Multisphere.GamePhase.Collect:
					touch = controllingTouch;
					if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Began) {
						gameController.TriggerCollect();
					}
					break;
			}
		}
	}
	
	/// EndTouch
	///
	void EndTouch() {
	 	if (fingerId != -1) {
	 		fingerId = -1;
			iTween.moveTo(gameObject, 0.6f, 0.2f, startPosition);
	 	}
	}
}
