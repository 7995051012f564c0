/*
 * Touch and movement components for a Unity scene. ObjectTouch casts each touch against its own
 * collider, binds to one finger, and sends start and end message names to a linked Game.
 * SwipeControl follows one bound finger anywhere on screen and sends the start and end screen
 * positions the same way. PlayerController moves a CharacterController from a joystick and turns
 * and tilts a camera pivot from the accelerometer, measured against a calibration. TouchController
 * sends "OnTouch" to whatever object a touch hits and turns Escape into a press of the "Back"
 * Button3D. BackLink must run before any start or end is reported, because game and messages begin
 * null.
 */
using UnityEngine;
using System;

public class ObjectTouch : MonoBehaviour 
{
	public bool messagesActive = false;
	public float touchOffsetFromCentre = 0;
	public int latchedFinger = -1;
	public Vector3 touchPointWorld = Vector3.zero;

	protected Game game = null;
	protected string[] messages = null;
	protected Touch touch;

	private RaycastHit hit;
	private int activeLayers;
	
	public TouchState objectTouchState = TouchState.Untouched;
	
	void Start()
	{
		hit = new RaycastHit();
		// 1 << 2 is 4; inverting it keeps every layer but layer 2 (Unity's Ignore Raycast layer),
		// so those objects never block or receive the ray.
		activeLayers = 1 << 2;
		activeLayers = ~activeLayers;
	}
	
	public enum TouchState
	{
		Untouched,
		TouchStarted,
		Touched,
		TouchEnded
	}
	
	void Update()
	{
		// Clearing the state every frame means TouchStarted and TouchEnded last only one frame,
		// and Touched holds only while a touch keeps hitting this collider.
		objectTouchState = TouchState.Untouched;
		
		foreach (Touch touch in Input.touches)
		{
			if (Camera.main)
			{
				//if no latched fingerID, or the latchedFingerID matches the current finger
				if ((latchedFinger == -1) || (touch.fingerId == latchedFinger))
				{
					var ray = Camera.main.ScreenPointToRay(touch.position);
						
					// The ray reaches only 4 units, so distant objects cannot be touched.
					if (Physics.Raycast(ray, out hit, 4f, activeLayers))
					{	
						if (hit.collider == collider)
						{
							// This is the distance from the object's pivot to the hit point, not
							// from the collider's surface centre.
							touchOffsetFromCentre = Vector3.Distance(gameObject.transform.position, hit.point);
							touchPointWorld = hit.point;
							
							//if touch began latch this touch to finger ID
							switch (touch.phase)
							{
								case TouchPhase.Began:
									latchedFinger = touch.fingerId;
									objectTouchState = TouchState.TouchStarted;
								break;

								case TouchPhase.Stationary:
									objectTouchState = TouchState.Touched;
								break;

								case TouchPhase.Moved:
									objectTouchState = TouchState.Touched;
								break;

								case TouchPhase.Canceled:
								case TouchPhase.Ended:
									latchedFinger = -1;
									objectTouchState = TouchState.TouchEnded;
								break;
							}
						}
					}
					else //not on object
					{
                        // The state was cleared at the top of the frame, so Touched shows up here
                        // only when an earlier touch this frame hit the object; a later miss turns
                        // that into TouchEnded.
                        if (objectTouchState == TouchState.Touched)
                        {
                            objectTouchState = TouchState.TouchEnded;
                        }
                        else
                        {
						    objectTouchState = TouchState.Untouched;
                        }
					}
				}
			}
		}

		HandleTouchState();
	}
	
	/// <summary>
	/// Derived classes can override this. With messagesActive set, messages needs at least two
	/// entries: index 0 is sent on a start and index 1 on an end.
	/// </summary>
	public virtual void HandleTouchState()
	{
		switch (objectTouchState)
		{
			case TouchState.TouchStarted:
				if (messagesActive)
				{
					game.SendMessage(messages[0]);
				}

				objectTouchState = TouchState.Touched;
				break;
				
			case TouchState.Touched:
				break;
				
			case TouchState.TouchEnded:
				if (messagesActive)
				{
					game.SendMessage(messages[1]);
				}

				objectTouchState = TouchState.Untouched;
				break;
				
			case TouchState.Untouched:
				break;
		}
	}

	public void BackLink(Game passedGame, string[] passedMessages)
	{
		game = passedGame;
		messages = passedMessages;
	}
}

[RequireComponent(typeof(CharacterController))]
public class PlayerController : MonoBehaviour
{
	private Master master;

	//public
	public Joystick moveTouchPad;
	public Joystick rotateTouchPad;
	
	public Vector3 calibration;

	public bool disableWalk = false;
	public bool disableTurn = false;
	public bool disableTilt = false;
	public bool disableLookUpDown = false;
	
	public Transform cameraPivot;
	
	public float forwardSpeed = 0.1f;
	public float backwardSpeed = 0.1f;
	public float sidestepSpeed = 0.1f;
	public float jumpSpeed = 8f;
	public float inAirMultiplier = 0.25f;
	public Vector2 rotationSpeed = new Vector2 (50, 25);
	
	public Vector3 wobble = Vector3.zero;
	
	public float tiltPositiveYAxis = 0.6f;
	public float tiltNegativeYAxis = 0.4f;
	public float tiltXAxisMinimum = 0.1f;
	
	//private
	private Transform thisTransform;
	private CharacterController character;
	private Vector3 velocity;
	private bool canJump = true;
	
	/// <summary>
	/// This sign flips accelerometer turning and tilting. It stays 0 when no Master is found, which
	/// cancels both.
	/// </summary>
	private int accelFlipper;
	
	void Start()
	{
		master = (Master) FindObjectOfType (typeof(Master));

		thisTransform = (Transform) GetComponent(typeof(Transform));
		character = (CharacterController) GetComponent(typeof(CharacterController));
		
		GameObject spawn = GameObject.Find("PlayerSpawn");
		
		if (spawn)
		{
			thisTransform.position = spawn.transform.position;
		}
		
		if (disableWalk)
		{
			if (moveTouchPad != null)
			{
				moveTouchPad.Disable();
			}
		}
		
		if (master != null)
		{
			master.GetCalibration();
			
			if(master.flipAccelerometer)
			{
				accelFlipper = -1;
			}
			else
			{
				accelFlipper = 1;
			}
			
		}
	}
	
	void OnEndGame()
	{
		if (moveTouchPad != null)
		{
			moveTouchPad.Disable();
		}
		if (rotateTouchPad)
		{
			rotateTouchPad.Disable();	
		}

		this.enabled = false;
	}
	
	void FixedUpdate() 
	{
		if (moveTouchPad != null)
		{
			// Joystick x and y become local x and z, flattened and normalised. Only the larger
			// axis sets the size: a pad at (0.3, -0.8) moves backward at backwardSpeed * 0.8 =
			// 0.08.
			Vector3 speed = thisTransform.TransformDirection(new Vector3(moveTouchPad.position.x, 0, moveTouchPad.position.y));
			speed.y = 0;
			speed.Normalize();
			
			Vector2 pad = new Vector2(Mathf.Abs(moveTouchPad.position.x), Mathf.Abs(moveTouchPad.position.y));
			
			if (pad.y > pad.x)
			{
				if(moveTouchPad.position.y > 0)
				{
					speed *= forwardSpeed * pad.y;
				}
				else
				{
					speed *= backwardSpeed * pad.y;
				}			
			}
			else
			{
				speed *= sidestepSpeed * pad.x;
			}

			bool jump = false;
			
			if (character.isGrounded)
			{
				Joystick controlledTouchPad;
				
				// Double taps are read from the rotate pad when there is one, otherwise from the
				// move pad.
				if (rotateTouchPad)
				{
					controlledTouchPad = rotateTouchPad;
				}
				else
				{
					controlledTouchPad = moveTouchPad;
				}
				
		//if joystick isn't down, re-enable jumping
				if(!controlledTouchPad.IsFingerDown())
				{
					canJump = true;
				}
				
		//if double tap
				if (canJump && controlledTouchPad.tapCount >= 2)
				{
					jump = true;
					canJump = false;
				}
				
			}
			
			if (jump)
			{
				// A jump keeps the controller's current horizontal velocity and replaces only its
				// vertical part.
				velocity = character.velocity;
				velocity.y = jumpSpeed;
			}
			else if (!character.isGrounded)
			{
				// In the air, stored velocity gains gravity each step and joystick steering is cut
				// to inAirMultiplier.
				velocity.y += Physics.gravity.y * Time.deltaTime;
				speed.x *= inAirMultiplier;
				speed.z *= inAirMultiplier;
			}
			
			// speed is per second here. Adding constant gravity adds a steady downward push, and
			// multiplying by deltaTime turns it into this step's move.
			speed += velocity;
			speed += Physics.gravity;		
			speed *= Time.deltaTime;
			
			character.Move(speed);
			
			if (character.isGrounded)
			{
				// Stored velocity is cleared on landing, so jump and fall speed do not carry into
				// the next step.
				velocity = Vector3.zero;
			}	
		}
		else
		{
			Vector3 speed = Vector3.zero;
			speed += Physics.gravity;
			speed *= Time.deltaTime;
			character.Move(speed);
		}
		
		Vector3 rotation = Vector3.zero;
		Vector3 accel = Input.acceleration;
		
		if (!disableTurn)
		{
			if (rotateTouchPad)
			{
				rotation = rotateTouchPad.position;	
			}
			else
			{
				//left to right screen / accelerometer positions
				float testDifference = Mathf.Abs(accel.y - calibration.y);
			
				// Tilt below tiltXAxisMinimum is ignored: with the 0.1 default, a difference of
				// 0.05 gives no turn.
				if (testDifference >= tiltXAxisMinimum)
				{
					rotation.x = -(accel.y - calibration.y)*accelFlipper;
				}
			}
			// With a pad x of 0.5, rotationSpeed.x of 50 and a 0.02 s step, the turn is 0.5
			// degrees this step.
			rotation.x *= rotationSpeed.x;
			rotation.x *= Time.deltaTime;
			
			thisTransform.Rotate(0, rotation.x + wobble.x, 0);
		}
		
		//then apply this to all 3 axes
		Vector3 curRot = cameraPivot.localEulerAngles;
		
		if (!disableLookUpDown)
		{
			//left to right phone positions
			rotation.y = Mathf.Clamp((accel.z - calibration.z), -1, 1);
			// After clamping to ±1 this allows up to 80 degrees of pitch.
			rotation.y *= 80;	// allowed turn
			
			//set up variables for smoothing
			float velocity = cameraPivot.localEulerAngles.x;
			
			//get current value
			float current = -rotation.y;
			current += wobble.y;
			
			//smooth output from current to final
			float currentVelocity = 0;
			// currentVelocity starts at 0 on every call, so each step eases the pivot's present
			// angle toward the target with a 0.15 s smooth time.
			float temp = Mathf.SmoothDampAngle (velocity, current, ref currentVelocity, 0.15f);
			
			curRot.x = temp;
		}
		
		//standard tilt
		if(!disableTilt)
		{
			//z-axis rotation
			rotation.z = Mathf.Clamp(-(accel.y - calibration.y)*accelFlipper, -1, 1);
				
			// After clamping to ±1 this allows up to 90 degrees of roll.
			rotation.z *= 90;	// allowed tilt
			
			//set up variables for smoothing
			float velocity = cameraPivot.localEulerAngles.z;
			
			//get current value
			float current = -rotation.z;
			current += wobble.z;
			
			//smooth output from current to final
			float currentVelocity = 0;
			float temp = Mathf.SmoothDampAngle (velocity, current, ref currentVelocity, 0.12f);
			
			curRot.z = temp;	
		}

		// Pitch and roll are written back together, so any axis left disabled keeps its present
		// angle.
		cameraPivot.localEulerAngles = curRot;
	}
	
	public void UpdateCalibration()
	{
		// master is used without a null check, so this needs a Master in the scene.
		calibration = master.calibrationOffset;
	}
}

public class SwipeControl : MonoBehaviour 
{
	public Vector2 startPosition;
	public Vector2 endPosition;

	private Game game = null;
	private string[] messages = null;
	private Touch touch;
	
	public enum TouchState
	{
		Untouched,
		TouchStarted,
		Touched,
		TouchEnded
	}
	
	public TouchState objectTouchState = TouchState.Untouched;
	public int latchedFinger = -1;


	void Start()
	{
	}
	
	void Update()
	{
		objectTouchState = TouchState.Untouched;
		
		// No raycast is made, so a touch anywhere on screen counts.
		foreach (Touch touch in Input.touches)
		{
			if (Camera.main)
			{
				//if no latched fingerID, or the latchedFingerID matches the current finger
				if ((latchedFinger == -1) || (touch.fingerId == latchedFinger))
				{
					//if touch began latch this touch to finger ID
					switch (touch.phase)
					{
						case TouchPhase.Began:
							latchedFinger = touch.fingerId;
							objectTouchState = TouchState.TouchStarted;
							// Positions are in screen pixels.
							startPosition = touch.position;
						break;

						case TouchPhase.Stationary:
							objectTouchState = TouchState.Touched;
							endPosition = touch.position;
						break;

						case TouchPhase.Moved:
							objectTouchState = TouchState.Touched;
							endPosition = touch.position;
						break;

						case TouchPhase.Canceled:
						case TouchPhase.Ended:
							latchedFinger = -1;
							objectTouchState = TouchState.TouchEnded;
							endPosition = touch.position;
						break;
					}
				}
			}
		}
			
		// Unlike ObjectTouch, there is no messagesActive guard, so BackLink must have been called
		// before the first touch.
		switch (objectTouchState)
		{
			case TouchState.TouchStarted:
				game.SendMessage(messages[0], startPosition);
				objectTouchState = TouchState.Touched;
				break;
				
			case TouchState.Touched:
				break;
				
			case TouchState.TouchEnded:
				game.SendMessage(messages[1], endPosition);

				objectTouchState = TouchState.Untouched;
				break;
				
			case TouchState.Untouched:
				break;
		}
		
	}

	public void BackLink(Game passedGame, string[] passedMessages)
	{
		game = passedGame;
		messages = passedMessages;
	}
}

public class TouchController : MonoBehaviour 
{	
	//private vars
	private RaycastHit hit;
	private int activeLayers;
	
	void Start()
	{
		hit = new RaycastHit();
		activeLayers = 1 << 2;
		activeLayers = ~activeLayers;
	}
	
	void Update() 
	{
		CheckTouches();
		CheckHardwareButtons();
	}

	void CheckTouches()
	{
		foreach (Touch touch in Input.touches)
		{
			if (Camera.main)
			{
				var ray = Camera.main.ScreenPointToRay(touch.position);
				
					Debug.DrawRay(ray.origin, ray.direction * 1000, Color.red);
				
				// Unlike ObjectTouch, the range here is unlimited, with the same layer mask.
				if (Physics.Raycast(ray, out hit, Mathf.Infinity, activeLayers))
				{						
					// The rigidbody's object is preferred, so colliders on a body's children
					// report to the body. DontRequireReceiver skips objects with no OnTouch.
					if (hit.rigidbody != null)
					{
						hit.rigidbody.gameObject.SendMessage("OnTouch", touch, SendMessageOptions.DontRequireReceiver);
					}
					else if (hit.collider != null)
					{
						hit.collider.gameObject.SendMessage("OnTouch", touch, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
	}
	
	void CheckHardwareButtons()
	{
		// On Android the hardware back button arrives as Escape.
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			GameObject btn = GameObject.Find("Back");
			
			if (btn != null)
			{
				// The found "Back" object is assumed to carry a Button3D.
				Button3D hw = (Button3D)btn.GetComponent(typeof(Button3D));
				hw.Press();
			}
		}
	}
}
