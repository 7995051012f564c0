/*
 * A trigger that sends message to the linked controller once, the first time a collider named
 * otherName enters; colliders with any other name are set to ignore this collider.
 */
using UnityEngine;

public class TargetController : MonoBehaviour {
	protected GameObject gameController;
	protected bool hasFiredOnce;
	
	public string message = "TriggerTarget";
	public string otherName = "Ball";
	
	void Start () {
		hasFiredOnce = false;
	}
	
	void OnTriggerEnter (Collider other) {
		if (!hasFiredOnce) {
			if (other.name == otherName){
				// Without a linked controller the hit is not counted, so a later entry can still
				// fire.
				if (gameController != null) {
					gameController.SendMessage(message);
					hasFiredOnce = true;
				}
			} else {
				Physics.IgnoreCollision(collider, other);
			}
		}
	}
	
	public void BackLink (GameObject what) {
		gameController = what;
	}
}
