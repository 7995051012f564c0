/*
 * A wall or floor piece that sends message to the linked controller on its first collision with a
 * collider named otherName, firing at most once per piece.
 */
using UnityEngine;

public class WallAndFloorComponent : MonoBehaviour {
	protected GameObject gameController;
	protected bool hasFiredOnce;
	
	public string message = "TriggerTarget";
	public string otherName;

	void Start () {
		hasFiredOnce = false;
	}
	
	void OnCollisionEnter (Collision collision) {
		Collider other = collision.collider;
		if (!hasFiredOnce) {
			if (other.name == otherName){
				if (gameController != null) {
					gameController.SendMessage(message);
					hasFiredOnce = true;
				}
			} else if(other.isTrigger){
				// Trigger colliders with other names are set to be ignored, while solid ones keep
				// colliding without sending any message.
				Physics.IgnoreCollision(collider, other);
			}
		}
	}
	
	/// BackLink
	///
	public void BackLink (GameObject what) {
		gameController = what;
	}
}
