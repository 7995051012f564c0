/*
 * Reports a finger's path across this object's own collider to the game controller. OnTouch claims
 * a finger and sends StartDraw. Each physics step sends UpdateDraw with the point where the
 * finger's ray hits this collider within 4 units. EndDraw is sent once the finger is gone.
 */
using UnityEngine;

public class DrawPathControl : MonoBehaviour {
	
	private Master master;
	public bool dragging;
	public bool canInteract;
	private bool touchFound;
	private GameObject gameController;
	private bool fingerFound;
	private RaycastHit hit;
	private int activeLayers;
	private int fingerId = -1;

	void Start () {
		// Layer 2 is left out of the raycast.
		activeLayers = 1<<2;
		activeLayers = ~activeLayers;
		PlayerController playerController = (PlayerController)FindObjectOfType(typeof(PlayerController));
		Physics.IgnoreCollision(collider, playerController.collider);
	}
	
	void FixedUpdate () {
		if(canInteract && (fingerId != -1)){
			touchFound = false;
			foreach (Touch touch in Input.touches){
				if(touch.fingerId == fingerId){
					UpdateDragPoint(touch);
					touchFound = true;
					break;
				}
			}
			if(!touchFound){
				EndTouch();
			}
		}
	}
	
	public void OnTouch (Touch touch) {
		Debug.Log("Start touch");
		if(canInteract && (fingerId == -1)){
			fingerId = touch.fingerId;
			dragging = true;
			// BackLink must have been called before the first touch.
			gameController.SendMessage("StartDraw");
		}
	}
	
	void EndTouch(){
		if(fingerId != -1){
			fingerId = -1;
			dragging = false;
			gameController.SendMessage("EndDraw");
		}
	}
	
	void UpdateDragPoint(Touch touch){
		Ray ray = Camera.main.ScreenPointToRay(touch.position);
		Physics.Raycast(ray, out hit, 4.0f, activeLayers);
		// Raycast returns the nearest hit, so a ray first blocked by another collider on the
		// active layers sends nothing.
		if(hit.collider == gameObject.collider){
			gameController.SendMessage("UpdateDraw", hit.point);
		}
	}
	
	public void BackLink(GameObject what){
		gameController = what;
	}
}
