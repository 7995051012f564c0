/*
 * Drives a ball whose behaviour each physics step depends on the game's gamePhase. In Drop it is
 * put back at height 0.7 once it sinks below 0.5, in CountDown its touch hit area is enabled, and
 * in Collect a touch asks the game to pick it. HoldObject, DropObject and CollectObject switch
 * gravity, rotation, hit area and canInteract, and while held the ball follows a camera ray
 * through holdLocation.
 */
using UnityEngine;

public class MultisphereBall : MonoBehaviour {
	
	private Touch touch;
	public GameObject hitArea;
	public Multisphere gameController;
	public BoxCollider box;
	public SphereCollider sphere;
	
	public bool held;
	public bool canInteract = true;
 	private int fingerId = -1;
	public float holdDistance = 0.5f;
	public Vector2 holdLocation = new Vector2(0f, 0f);
	/// <summary>
	/// Starts true so that the ShrinkHitZone call in Start actually deactivates the hit area.
	/// </summary>
	private bool expanded = true;

	void Awake () {
		hitArea = transform.Find("Hit area").gameObject;
		box = (BoxCollider)hitArea.GetComponent(typeof(BoxCollider));
		sphere = (SphereCollider)gameObject.GetComponent(typeof(SphereCollider));
		// Stops the ball's sphere from colliding with the child box used as its touch area.
		Physics.IgnoreCollision(box, sphere);
	}
	
	// Use this for initialization
	void Start () {
		ShrinkHitZone();
	}
	
	/// FixedUpdate
	///
	void FixedUpdate () {
		if (gameController != null) {
			switch (gameController.gamePhase) {
				case Multisphere.GamePhase.Drop:
					if (transform.position.y < 0.5f) {
    					rigidbody.velocity = Vector3.zero;
						transform.position = new Vector3(transform.position.x, 0.7f, transform.position.z);
					}
					break;
				case Multisphere.GamePhase.CountDown:
					GrowHitZone();
					break;
			}
			if (held) HoldObjectUpdate();
		}
	}
	
	/// OnTouch
	///
	public void OnTouch (Touch controllingTouch) {
		// A touch owned by the movement touch pad is ignored; gameController and its master chain
		// must be set before any touch arrives.
		bool moveTouchPad = gameController.master.playerController.moveTouchPad.lastFingerId == controllingTouch.fingerId;
		if(canInteract && !moveTouchPad){
			switch (gameController.gamePhase) {
				case Multisphere.GamePhase.Drop:
					
					break;
				case Multisphere.GamePhase.Collect:
					touch = controllingTouch;
					if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved) {
						gameController.TriggerBallPick(this);
					}
					break;
			}
		}
	}
	
	/// ShrinkGrowHitZone
	///
	void ShrinkHitZone () {
		if(expanded){
			expanded = false;
			hitArea.SetActive(false);
		}
	}
	
	void GrowHitZone () {
		if (!expanded) {
			expanded = true;
			hitArea.SetActive(true);
		}
	}
	
	/// HoldObject
	///
	public void HoldObject () {
		if(!held){
			held = true;
			// Gravity off and rotation frozen let HoldObjectUpdate place the ball directly, and
			// canInteract false blocks new picks until DropObject.
			rigidbody.useGravity = false;
			rigidbody.freezeRotation = true;
			ShrinkHitZone();
			canInteract = false;
		}
	}
	
	/// DropObject
	///
	public void DropObject () {
		if(held){
			held = false;
			rigidbody.useGravity = true;
			rigidbody.freezeRotation = false;
			GrowHitZone();
			canInteract = true;
		}
	}
	
	/// CollectObject
	///
	public void CollectObject () {
		held = false;
		rigidbody.useGravity = true;
		rigidbody.freezeRotation = true;
		// Bounciness 0 with the Minimum combine mode makes the combined bounciness 0, so a
		// collected ball does not bounce.
		collider.material.bounciness = 0f;
		collider.material.bounceCombine = PhysicMaterialCombine.Minimum;
		rigidbody.velocity = Vector3.zero;
		rigidbody.mass = 3f;
		canInteract = false;
		ShrinkHitZone();
	}
	
	/// HoldObjectUpdate
	///
	void HoldObjectUpdate () {
	    Ray ray = Camera.main.ScreenPointToRay(holdLocation);
		Debug.DrawRay(ray.origin, ray.direction*holdDistance, Color.green); //debug 
		// Point holdDistance units along the ray from the camera; holdLocation is read as a screen
		// point with z 0.
		Vector3 target = ray.GetPoint(holdDistance);
		rigidbody.position = target;
	}
	
	/// EndTouch
	///
	void EndTouch() {
	 	if (fingerId != -1) {
	 		fingerId = -1;
	 	}
	}
}
