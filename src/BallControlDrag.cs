/*
 * Pushes a ball with forces while one finger drags it, for up to half a second after the finger is
 * claimed. OnTouch claims a finger and turns the ball white. Each Update, CheckTouches turns that
 * finger's movement into a camera-relative force with an upward part. Lifting the finger, losing
 * it or timing out calls EndTouch, which tints the ball dark red and frees the id.
 */
using UnityEngine;

public class BallControlDrag : MonoBehaviour {

	private Touch touch;
	private int fingerId = -1;
	private float startTime;
	private float multiplier = 30.0f;

	void Start () {
		
	}
	
	void Update () {
		CheckTouches();
	}
	
	void CheckTouches(){
		// The window counts from the first claim, because later OnTouch calls with the same finger
		// do not reset startTime.
		if(Input.touches.Length > 0 && fingerId != -1 && Time.time <= startTime + 0.5){
			foreach (Touch touch in Input.touches){
				if(touch.fingerId == fingerId){
					if(touch.phase == TouchPhase.Ended){
						EndTouch();
					}else if(touch.phase == TouchPhase.Moved){
						Transform _camera = Camera.main.transform;
						Vector3 forward = _camera.TransformDirection(Vector3.forward);  
						Vector3 right = _camera.TransformDirection(Vector3.right);  
						float dt = touch.deltaTime;
						float deltaX = touch.deltaPosition.x * dt * multiplier;
						float deltaY = touch.deltaPosition.y * dt * multiplier;
			
						Vector3 dir;
						dir = new Vector3();
						dir.x = ( right.x * deltaX) + (forward.x * deltaY);
						// The upward push is half the swipe length in any direction; for example,
						// deltaX 3 and deltaY 4 give a lift of 2.5.
						dir.y = (Mathf.Sqrt(Mathf.Pow(deltaY,2) + Mathf.Pow(deltaX,2) ) / 2);
						dir.z = ( right.z * deltaX) + (forward.z * deltaY);
						
						rigidbody.AddForce(dir);
					}
					break;
				}
			}
		}else{
			EndTouch();
		}
	}
	
	public void OnTouch (Touch controllingTouch) {
		touch = controllingTouch;
		if(touch.phase == TouchPhase.Ended){ 
			EndTouch();
		}else if((touch.phase == TouchPhase.Moved) || (touch.phase == TouchPhase.Began)){
			if(fingerId == -1){
				startTime = Time.time;
			}
			renderer.material.color = Color.white;
			fingerId = touch.fingerId;
		}
	}
	
	void EndTouch(){
		if(fingerId != -1){
			renderer.material.color = new Color(0.58f, 0.0f, 0.0f);
			fingerId = -1;
		}
	}
}
