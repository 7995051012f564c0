/*
 * Moves a ball in response to one tracked finger. In flick mode it samples the drag each physics
 * step and launches the ball along the drag vector; in touch-to-throw mode it applies a preset
 * force once. FixedUpdate drives everything: CheckTouches follows the finger whose id OnTouch
 * stored, HoldObjectUpdate pins a held ball at a screen point, and after a throw a second line
 * renderer records the ball's path. Throws give the rigidbody back to gravity and send
 * TriggerThrow to the object passed to BackLink, if there is one.
 */
using UnityEngine;

public class BallControl : MonoBehaviour {

	private Master master;
	public bool held;
	public bool fixedThrow;
	public Vector3 fixedVelocity;
	public bool throwForwardOnly;
	public BallMode mode;
	private float startTime;
	public bool canHold = true;
	private GameObject gameController;
	public float holdDistance = 0.5f;
	public Vector2 holdLocation = new Vector2(0,0);
	public bool canInteract = true;
	/// <summary>
	/// Per-axis scale applied to the camera ray direction before the drag point is taken arcRadius
	/// along it; y is scaled half as much as x and z.
	/// </summary>
	public Vector3 multiplier = new Vector3(25,12.5f,25); 
	/// <summary>
	/// Latest drag sample as {ray point, start position, pitch-rotated delta}. FlickObject reads
	/// index 2 and does nothing while this is still null.
	/// </summary>
	private Vector3[] dragDeltaInfo;
	private float timeDelta;
	private bool fingerFound;
	private Vector3 startPosition;
	private Quaternion pitchRotation;
	public GameObject fingerTrail;
	public GameObject ballTrail;
	private LineRenderer fingerTrailRenderer;
	private LineRenderer ballTrailRenderer;
	private int linePoint;
	private int ballLinePoint;
	public float arcRadius = 1.0f;
	/// <summary>
	/// -1 means no finger is tracked, and OnTouch only claims a finger while this is -1.
	/// </summary>
	private int fingerId = -1;
	public bool thrown;
	/// <summary>
	/// Time the last ball trail point was added, so points are added at most once per 0.02 s.
	/// </summary>
	private float now;
	private SphereCollider sphereCollider;
	private float originalSphereRadius;

	void Start () {
		PlayerController playerController = (PlayerController)FindObjectOfType(typeof(PlayerController));
		// Stops the ball from colliding with the player. FindObjectOfType returns null when no
		// PlayerController exists, and reading its collider then throws.
		Physics.IgnoreCollision(collider, playerController.collider);
		if (fingerTrail != null){
			fingerTrailRenderer = (LineRenderer)fingerTrail.GetComponent(typeof(LineRenderer));
			fingerTrailRenderer.SetWidth(0.005f, 0.005f);
			fingerTrailRenderer.useWorldSpace = false;
		}
		if (ballTrail !=  null){
			ballTrailRenderer = (LineRenderer)ballTrail.GetComponent(typeof(LineRenderer));
			ballTrailRenderer.SetWidth(0.005f, 0.005f);
			ballTrailRenderer.useWorldSpace = false;
		}
		sphereCollider = (SphereCollider)collider;
		// Saved so that ShrinkHitArea can undo GrowHitArea.
		originalSphereRadius = sphereCollider.radius;
		now = Time.time;
	}
	
	void FixedUpdate () {
		if(canInteract){
			CheckTouches();
		}
		if(held){
			HoldObjectUpdate();
		}
		if(thrown){
			float wait = .02f;
			// Each sample adds one vertex, so the trail keeps every recorded position since the
			// throw.
			if (ballTrailRenderer != null && Time.time > (now + wait)){
				ballTrailRenderer.SetVertexCount(ballLinePoint+1);
				ballTrailRenderer.SetPosition(ballLinePoint, transform.position);
				ballLinePoint ++;
				now = Time.time;
			}
		}
		
	}
	
	public void SetPitch(float pitch){
		pitchRotation = Quaternion.AngleAxis (pitch, Vector3.right);
	}
	
	public void GrowHitArea(){
		sphereCollider.radius = 2.0f;
	}
	
	public void ShrinkHitArea(){
		// A zero saved radius, as before Start has run, falls back to 0.5.
		if(originalSphereRadius !=0){
			sphereCollider.radius = originalSphereRadius;
		}else{
			sphereCollider.radius = 0.5f;
		}
	}
	
	void CheckTouches(){
		fingerFound = false;
		//goes through all screen touches, checking them against fingerId
		if(fingerId != -1){
			foreach (Touch touch in Input.touches){
				if(touch.fingerId == fingerId){
					fingerFound = true;
					switch(mode){
					case(BallMode.flick):
						UpdateDragPoint(touch);
						break;
					case (BallMode.touchToThrow):
						canInteract = false;
						ProjectObject();
						EndTouch();
						break;
					}
					break;
				}
			}
			// This groups as (finger gone and timeDelta > 0) or (timeDelta >= 0.5). A flick
			// therefore fires when a finger that has moved is lifted, or when the drag has lasted
			// half a second while the finger is still down.
			if(!fingerFound && (timeDelta > 0.0f)|| timeDelta >= (0.5f)){ /*if it's there, and it's moved, but it's not there this time....*/
				if(mode == BallMode.flick){
					FlickObject();
					canInteract = false;
				}
			}
			// Frees the id so OnTouch can claim a new finger.
			if (!fingerFound){
				EndTouch();
			}
		}
	}
	
	public void OnTouch(Touch touch) {
		if(fingerId == -1){
			startPosition = transform.position;
			startTime = Time.time;
			fingerId = touch.fingerId;
		}
		// A Stationary touch restarts the clock, so timeDelta counts from when the finger last
		// rested, not from first contact.
		if(touch.phase == TouchPhase.Stationary){
			startTime = Time.time;
		}
	}
	
	void TakeControlFromPhysics(){
		held = false;
		rigidbody.useGravity = false;
		rigidbody.freezeRotation = true;
		
	}
	
	void ReturnControlToPhysics(){
		held = false;
		rigidbody.useGravity = true;
		rigidbody.freezeRotation = false;
	}
	
	void EndTouch(){
		if(fingerId != -1){
			fingerId = -1;
		}
	}
	
	void UpdateDragPoint(Touch touch){
		UpdateDragDelta(touch);
	}
	
	void UpdateDragDelta(Touch touch){
		timeDelta = Time.time - startTime;
		Ray ray = Camera.main.ScreenPointToRay(touch.position);
		ray.direction = Vector3.Scale(ray.direction, multiplier);
		Debug.DrawLine(ray.GetPoint(arcRadius), startPosition, Color.green);
		Vector3 newPosition = ray.GetPoint(arcRadius);
		// The delta is measured from where the ball was when the finger was claimed, not from the
		// previous sample, so the throw reflects the whole drag.
		Vector3 oldPosition = startPosition;
		Vector3 delta = new Vector3(newPosition.x-oldPosition.x, newPosition.y-oldPosition.y, newPosition.z-oldPosition.z);
		// Tilts the delta about the world x axis by the angle given to SetPitch.
		delta = pitchRotation*delta;
		Debug.DrawRay(newPosition, delta, Color.red);
		dragDeltaInfo = new Vector3[] {newPosition, oldPosition, delta};
		// The finger trail only grows on samples that give a nonzero delta.
		if(fingerTrailRenderer != null && delta != Vector3.zero){
			fingerTrailRenderer.SetVertexCount(linePoint+1);
			fingerTrailRenderer.SetPosition(linePoint, newPosition);
			linePoint ++;
		}
		
	}
	
	void FlickObject(){
		if(dragDeltaInfo != null){
			thrown = true;
			ShrinkHitArea();
			// The launch is set directly as velocity, three times the last drag delta, not added
			// as a force.
			rigidbody.velocity = dragDeltaInfo[2]*3.0f;
			if(gameController != null){
				gameController.SendMessage("TriggerThrow");
			}
			ReturnControlToPhysics();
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
		// fixedVelocity x and z are taken along camera right and forward on the ground plane,
		// while y stays world up. For example, a camera facing +z with fixedVelocity (0,200,300)
		// gives a force of (0,200,300).
		projection.x = ( right.x * fixedVelocity.x) + (forward.x * fixedVelocity.z);
		projection.y = fixedVelocity.y;
		projection.z = ( right.z * fixedVelocity.x) + (forward.z * fixedVelocity.z);
		
		rigidbody.AddForce(projection);
		if(gameController != null){
			gameController.SendMessage("TriggerThrow");
		}
	}
	
	public void HoldObject(Touch touchCheck){
		
		// Only the first call places the ball. While held stays true, HoldObjectUpdate overwrites
		// the position every physics step.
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
			
			// Example: a touch at (360, 240) gives xVal 1, yVal 1 and zVal 3. With a level camera
			// facing +z, that places the ball at (1, 3, 1). x and z are clamped to [-1.8, 1.8] and
			// y to [1, 5].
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
		// holdLocation is in screen pixels. The ball is kept holdDistance along the camera ray
		// through that point.
		Ray ray = Camera.main.ScreenPointToRay(holdLocation);
		Debug.DrawRay(ray.origin, ray.direction*holdDistance, Color.green);
		Vector3 newPos = ray.GetPoint(holdDistance);
		rigidbody.position = newPos;
	}
	
	/// <summary>
	/// Sets the object that receives TriggerThrow; until it is set, throws notify nothing.
	/// </summary>
	public void BackLink(GameObject what){
		gameController = what;
	}
}
