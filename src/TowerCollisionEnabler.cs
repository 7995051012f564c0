/*
 * Forwards trigger events to the linked controller: an object entering is sent with
 * DisableCollisions and one leaving with EnableCollisions. Nothing is sent before BackLink.
 */
using UnityEngine;

public class TowerCollisionEnabler : MonoBehaviour {
	
	public int itemCount;
	private GameObject gameController;
	
	public void OnTriggerExit (Collider other) {
		if(gameController != null){
			gameController.SendMessage("EnableCollisions", other.gameObject);
		}
	}
	
	public void OnTriggerEnter (Collider other){
		if (gameController != null) {
			gameController.SendMessage("DisableCollisions", other.gameObject);
		}
	}
	
	public void BackLink (GameObject what) {
		gameController = what;
	}
}
