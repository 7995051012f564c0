/*
 * Lets one finger drag an object by moving a separate target that a fixed joint ties to it.
 * OnTouch claims a finger, connects the joint to this rigidbody, turns off gravity and sends
 * PickUp. Each physics step moves the target to the point where the finger's ray meets snapPlane,
 * raised to a height of at least 1. Once the finger is gone, EndTouch disconnects the joint,
 * restores gravity and sends PutDown.
 */
using UnityEngine;

public class DragControl : MonoBehaviour {
	
	private Master master;
	public GameObject snapPlane;
	public GameObject dragTarget;
	public bool dragging;
	private FixedJoint jointController;
	public bool canInteract;
	private bool touchFound;
	private GameObject gameController;
	private bool fingerFound;
	private RaycastHit[] hits;
	private int activeLayers;
	private int fingerId = -1;

	void Start () {
		// The drag raycast hits every layer except layer 2.
		activeLayers = 1<<2;
		activeLayers = ~activeLayers;
		PlayerController playerController = (PlayerController)FindObjectOfType(typeof(PlayerController));
		Physics.IgnoreCollision(collider, playerController.collider);
		// x position is frozen, so the object moves only in y and z, whatever the target does.
		rigidbody.constraints = RigidbodyConstraints.FreezePositionX;
		jointController = (FixedJoint)dragTarget.GetComponent(typeof(FixedJoint));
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
		if(canInteract && (fingerId == -1)){
			TakeControlFromPhysics();
			fingerId = touch.fingerId;
			dragging = true;
			// BackLink must have been called before the first touch, because gameController is
			// used here without a null check.
			gameController.SendMessage("PickUp");
		}
	}
	
	void TakeControlFromPhysics(){
		dragTarget.transform.position = transform.position;
		jointController.connectedBody = rigidbody;
		rigidbody.useGravity = false;
		dragTarget.rigidbody.useGravity = false;
		dragTarget.rigidbody.freezeRotation = true;
		
	}
	
	void ReturnControlToPhysics(){
		
		dragTarget.transform.position = transform.position;
		jointController.connectedBody = null;
		rigidbody.useGravity = true;
		dragTarget.rigidbody.useGravity = true;
		dragTarget.rigidbody.freezeRotation = false;
	}
	
	void EndTouch(){
		if(fingerId != -1){
			ReturnControlToPhysics();
			fingerId = -1;
			dragging = false;
			gameController.SendMessage("PutDown");
		}
	}
	
	void UpdateDragPoint(Touch touch){
		Ray ray = Camera.main.ScreenPointToRay(touch.position);
		// Only hits within 4 units count. The first snapPlane hit in the array is used, and if
		// there is none the target stays where it is.
		hits = Physics.RaycastAll(ray, 4.0f, activeLayers);
		foreach(RaycastHit hit in hits){
			if(hit.collider == snapPlane.collider){
				dragTarget.transform.position = hit.point;
				if(dragTarget.transform.position.y < 1.0f){
					Vector3 pos = dragTarget.transform.position;
					dragTarget.transform.position = new Vector3(pos.x, 1.0f, pos.z);
				}
				break;
			}
		}
		
	}
	
	public void BackLink(GameObject what){
		gameController = what;
	}
}
