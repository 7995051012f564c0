/*
 * Lets one finger throw, drag or hold a ball, depending on mode. OnTouch claims a finger while
 * interaction is enabled. Each Update, CheckTouches finds that finger and does one of three
 * things: flicks on movement or release within half a second, drags the ball to a clamped point
 * under the finger and throws on release, or fires a preset force once. A double tap released
 * while canHold is set pins the ball through HoldObject, and FixedUpdate then keeps it on the
 * camera ray through holdLocation.
 */
using UnityEngine;

public class BallControlFlick : MonoBehaviour {

	private Master master;
	public bool held;
	public bool fixedThrow;
	public Vector3 fixedVelocity;
	public bool throwForwardOnly;
	public BallMode mode;
	private Touch touch;
	private float startTime;
	public bool canHold = true;
	private GameObject gameController;
	public float holdDistance = 0.5f;
	public Vector2 holdLocation = new Vector2(0,0);
	public bool canInteract = true;
	public Vector3 multiplier = new Vector3(25,12.5f,25); 
	private int fingerId = -1;

	void Start () {
		PlayerController playerController = (PlayerController)FindObjectOfType(typeof(PlayerController));
		Physics.IgnoreCollision(collider, playerController.collider);
	}
	
	void Update () { 
		if(canInteract){
			CheckTouches();
		}
	}
	
	void FixedUpdate () {
		if(held){
			HoldObjectUpdate();
		}
		
	}
	
	void CheckTouches(){
		
		// With no touches at all, or no claimed finger, the id is released.
		if(Input.touches.Length > 0 && fingerId != -1){
			foreach (Touch touch in Input.touches){
				if(touch.fingerId == fingerId){
					// A double tap lifted on the ball asks for a hold, so its release does not flick.
					bool holdAsked = canHold && (touch.phase == TouchPhase.Ended) && (touch.tapCount == 2);
					switch(mode){
					case(BallMode.flick):
						// The half-second counts from when OnTouch first claimed the finger. After
						// that the finger is dropped without a throw.
						if(Time.time <= startTime + 0.5){
							if(touch.phase == TouchPhase.Ended){ 
								if(!holdAsked){
									FlickObject(touch);
								}
								EndTouch();
							}else if(touch.phase == TouchPhase.Moved){
								// Every frame with movement adds another force, so a flick builds
								// up over its frames until the finger is lifted.
								FlickObject(touch);
							}
						}else{;
							EndTouch();
						}
						break;
					case (BallMode.drag):
						if(touch.phase == TouchPhase.Ended){ 
							// In drag mode, lifting the finger throws the ball with the last
							// frame's motion, unless a double tap asks for a hold.
							if(!holdAsked){
								FlickObject(touch);
							}
						}else if((touch.phase == TouchPhase.Moved) || (touch.phase == TouchPhase.Stationary)){
							// A still finger keeps dragging too, so the ball stays under it with
							// gravity off instead of falling.
							DragObject(touch);
						}
						break;
					case (BallMode.touchToThrow):
						// The first frame with the claimed finger fires the preset throw and turns
						// off further interaction.
						canInteract = false;
						ProjectObject();
						EndTouch();
						break;
					}
					if(holdAsked){ 
						HoldObject(touch);
					}
					break;
					
				}
			}
		}else{
			EndTouch();
		}
	}
	
	public void OnTouch (Touch controllingTouch) {
		// While canInteract is false, touches are ignored entirely, so touch-to-throw fires only
		// once.
		if(canInteract){
		touch = controllingTouch;
			if(touch.phase == TouchPhase.Ended){ 
				EndTouch();
			}else if((touch.phase == TouchPhase.Moved) || (touch.phase == TouchPhase.Began)){
				if(fingerId == -1){
					startTime = Time.time;
				}
			fingerId = touch.fingerId;
			}
		}

	}
	
	void EndTouch(){
		if(fingerId != -1){
			fingerId = -1;
		}
	}
	
	void DragObject(Touch touchCheck){
		// Uses the same screen-to-world mapping as HoldObject. For example, a touch at (240, 160)
		// gives xVal 0, yVal 0 and zVal 2, so a level camera puts the ball at (0, 2, 0). held
		// stays false, so HoldObjectUpdate does not take over.
		held = false;
		rigidbody.useGravity = false;
		
		Transform _camera = Camera.main.transform;
		Vector3 forward = _camera.TransformDirection(Vector3.forward);  
		Vector3 right = _camera.TransformDirection(Vector3.right);  
		Vector3 up = _camera.TransformDirection(Vector3.up);  
		
		Vector3 newPosition;
		newPosition = new Vector3();
		
		float xVal = (touchCheck.position.x - 240) / 120;
		
		float yVal = (touchCheck.position.y - 160) / 80;
		
		float zVal = (touchCheck.position.y) / 80;
		newPosition.x = Mathf.Clamp(xVal*right.x + yVal*forward.x, -1.8f, 1.8f);
		newPosition.y = Mathf.Clamp(zVal*up.y, 1.0f, 5.0f);
		newPosition.z = Mathf.Clamp(xVal*right.z + yVal*forward.z, -1.8f, 1.8f);
		
		rigidbody.position = newPosition;
	}
	
	void FlickObject(Touch touchCheck){
		held = false;
		
		rigidbody.useGravity = true;
		rigidbody.freezeRotation = false;
		
		Transform _camera = Camera.main.transform;
		Vector3 forward = _camera.TransformDirection(Vector3.forward);  
		Vector3 right = _camera.TransformDirection(Vector3.right);  
		Vector3 dir;
		dir = new Vector3();
		// The force grows with the finger's movement times the frame time. For example, a
		// deltaPosition of (10, 20) over 0.02 s gives dx 0.2 and dy 0.4, with an upward part of
		// about 0.22. multiplier then scales x and z by 25 and y by 12.5.
		float dt = touchCheck.deltaTime;
		float dx = touchCheck.deltaPosition.x * dt;
		float dy = touchCheck.deltaPosition.y * dt;
		// A backward swipe is mirrored into a forward one rather than ignored.
		if(throwForwardOnly){
			if (dy < 0){
				dy = dy * -1;
			}
		}
		dir.x = ( right.x * dx) + (forward.x * dy);
		dir.z = ( right.z * dx) + (forward.z * dy);
		dir.y = (Mathf.Sqrt(Mathf.Pow(dy,2) + Mathf.Pow(dx,2) ) / 2);
		dir = Vector3.Scale(dir, multiplier);
		rigidbody.AddForce(dir);
		if(gameController != null){
			gameController.SendMessage("TriggerThrow");
		}
	}
	
	void ProjectObject(){
		
		held = false;
		
		rigidbody.useGravity = true;
		rigidbody.freezeRotation = false;
		
		Transform _camera = Camera.main.transform;
		Vector3 forward = _camera.TransformDirection(Vector3.forward);  
		Vector3 right = _camera.TransformDirection(Vector3.right);  
		Vector3 projection;
		projection = new Vector3();
		// fixedVelocity.x runs along camera right and .z along camera forward, flattened to the
		// ground plane; y is world up.
		projection.x = ( right.x * fixedVelocity.x) + (forward.x * fixedVelocity.z);
		projection.y = fixedVelocity.y;
		projection.z = ( right.z * fixedVelocity.x) + (forward.z * fixedVelocity.z);
		
		rigidbody.AddForce(projection);
		if(gameController != null){
			gameController.SendMessage("TriggerThrow");
		}
	}
	
	public void HoldObject(Touch touchCheck){
		
		// Only the first call places the ball. After that, HoldObjectUpdate sets the position
		// every physics step until a drag or throw clears held.
		if(!held){
			held = true;
			
			rigidbody.useGravity = false;
			rigidbody.freezeRotation = true;
			
			
			Transform _camera = Camera.main.transform;
			Vector3 forward = _camera.TransformDirection(Vector3.forward);  
			Vector3 right = _camera.TransformDirection(Vector3.right);  
			Vector3 up = _camera.TransformDirection(Vector3.up);
			Vector3 newPosition;
			newPosition = new Vector3();
			
			float xVal = (touchCheck.position.x - 240) / 120;
			float yVal = (touchCheck.position.y - 160) / 80;
			float zVal = (touchCheck.position.y) / 80;
			newPosition.x = Mathf.Clamp(xVal*right.x + yVal*forward.x, -1.8f, 1.8f);
			newPosition.y = Mathf.Clamp(zVal*up.y, 1.0f, 5.0f);
			newPosition.z = Mathf.Clamp(xVal*right.z + yVal*forward.z, -1.8f, 1.8f);
			
			rigidbody.position = newPosition;
		}
		
		
	}
	
	void HoldObjectUpdate(){
		Ray ray = Camera.main.ScreenPointToRay(holdLocation);
		Debug.DrawRay(ray.origin, ray.direction*holdDistance, Color.green);
		Vector3 newPos = ray.GetPoint(holdDistance);
		rigidbody.position = newPos;
	}
	
	/// <summary>
	/// Sets the object that receives TriggerThrow.
	/// </summary>
	public void BackLink(GameObject what){
		gameController = what;
	}
}
