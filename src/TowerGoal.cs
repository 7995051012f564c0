/*
 * Counts objects inside a goal trigger and reports each entry as GoalItemIn and each exit as
 * GoalItemOut to the linked controller.
 */
using UnityEngine;

public class TowerGoal : MonoBehaviour {
	
	public int itemCount;
	private GameObject gameController;
	
	
	public void OnTriggerExit (Collider other) {
		// The count changes even before BackLink links a controller.
		itemCount--;
		if(gameController != null){
			gameController.SendMessage("GoalItemOut", other.gameObject);
		}
	}
	
	public void OnTriggerEnter (Collider other){
		itemCount++;
		if (gameController != null) {
			gameController.SendMessage("GoalItemIn", other.gameObject);
		}
	}
	
	public void BackLink (GameObject what) {
		gameController = what;
	}
}
