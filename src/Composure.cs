/*
 * Runs a ring-tracing round. After a camera fly-by, the player holds a start zone, slides onto the
 * ring as it starts turning, and must keep touching it until reaching the end zone. Update steps
 * an enum state machine, and iTween callbacks (SwitchCam after the fly-by, Fluctuate after each
 * wobble) move it out of FlyBy and keep the ring edge moving. While Moving, the touch point
 * extends the finger trail, steers the camera and updates touchAccuracy, which later sets the
 * score.
 */
using UnityEngine;

public class Composure : Game
{
	enum State {FlyBy, EnterHold, Hold, InZoneStart, LeaveZoneStart, Moving, EnterZoneEnd, InZoneEnd, LeaveRing, GameOver}
	
	public GameObject ring;
	public GameObject ringSafeZoneStart;
	public GameObject ringSafeZoneEnd;
	public GameObject ringCentre;
	public GameObject ringEdge;
	public GameObject cameraTarget;

	public GameObject fingerTrail;
	private LineRenderer fingerTrailRenderer;
	/// <summary>
	/// Holds the last trail vertex; a new vertex is added only once the touch has moved more than
	/// 0.1 units from it.
	/// </summary>
	private Vector3 lastPoint;
	private int linePoint;
	
	public GameObject startMarker;
    public Texture[] startMarkerTextures;
	public int activeFinger;
	private GameObject camera1;
	private GameObject camera2;
	private ObjectTouch startZoneController;
	private ObjectTouch endZoneController;
	private ObjectTouch ringController;
	private float rotationDuration;
	private float fluctuation;
	private float fluctuationTimes;
	private float safeZoneSize;
	private float touchAccuracy;

	State state;

	void  Start()
	{
		gameName = GameInfo.GameId.Composure;
		camera1 = GameObject.Find("Main Camera");
		camera2 = GameObject.Find("Fly By Camera");
		camera2.camera.enabled = false;

		startZoneController = (ObjectTouch)ringSafeZoneStart.GetComponent(typeof(ObjectTouch));
		endZoneController = (ObjectTouch)ringSafeZoneEnd.GetComponent(typeof(ObjectTouch));
		ringController = (ObjectTouch)ring.GetComponent(typeof(ObjectTouch));

		fingerTrailRenderer = (LineRenderer) fingerTrail.GetComponent(typeof(LineRenderer));
		fingerTrailRenderer.SetWidth(0.02f, 0.12f);
		fingerTrailRenderer.useWorldSpace = false;

		if (master != null)
		{
		    master.InitialiseGame();
		}

		InitialiseGame();
	}
	
	void  Update()
	{
		switch(state)
		{
		case State.FlyBy:
			// Keeps camera2 aimed while iTween moves it; SwitchCam ends this state.
			camera2.transform.LookAt(cameraTarget.transform);
		break;
	        
		case State.EnterHold:
			startMarker.renderer.material.mainTexture = startMarkerTextures[0];
			startMarker.SetActive(true);
			state = State.Hold;
		break;
		
		case State.Hold:
		if(startZoneController.objectTouchState == ObjectTouch.TouchState.Touched)
			{
		    PlayBedLoop(sfx[2]);
		    
		    startMarker.renderer.material.mainTexture = startMarkerTextures[1];
		    state = State.InZoneStart;
		    
			}
		break;
	        
		case State.InZoneStart:
		// Sliding from the start zone onto the ring begins the run. Releasing the start zone
		// without touching the ring drops back to EnterHold.
		if(ringController.objectTouchState == ObjectTouch.TouchState.Touched && startZoneController.objectTouchState == ObjectTouch.TouchState.Untouched)
	    	{
	    	state = State.LeaveZoneStart;
	    	}
	    else if(startZoneController.objectTouchState == ObjectTouch.TouchState.Untouched)
	    	{
		    PlayBedLoop(sfx[0]);
			startMarker.SetActive(false);
	    	state = State.EnterHold;
	    	}
		break;

		// A one-frame state that starts the timer, the sounds and the ring centre's rotation, then
		// moves on so that they run only once.
		case State.LeaveZoneStart:
		StartGameTimer();
		PlayBedLoop(sfx[3]);
    	PlayHit(sfx[1]);
	    iTween.rotateBy(ringCentre, rotationDuration, 0, new Vector3(0,0,-0.7f), iTween.EasingType.linear);
		
		startMarker.SetActive(false);
		
		state = State.Moving;
		break;

		case State.Moving:

	    UpdateAnimation();

		if(fingerTrailRenderer && Vector3.Distance(ringController.touchPointWorld, lastPoint) > 0.1f)
		{
			fingerTrailRenderer.SetVertexCount(linePoint + 1);
			fingerTrailRenderer.SetPosition(linePoint, ringController.touchPointWorld + new Vector3(0.02f, 0f, 0f));
			lastPoint = ringController.touchPointWorld;
			linePoint++;
		}

		
		// check for end touch
	    if(endZoneController.objectTouchState == ObjectTouch.TouchState.Touched && Time.time - gameStartTime > rotationDuration/2)
	    	{
	    	// The end zone counts only after half of rotationDuration (15 s) since gameStartTime.
	    	// Lifting off the ring at any point fails the round.
	    	state = State.EnterZoneEnd;
	    	}
	    else if(ringController.objectTouchState == ObjectTouch.TouchState.Untouched)
	    	{
	    	state = State.LeaveRing;
	    	}
	    break;

		case State.EnterZoneEnd:
		    iTween.stop(ringCentre);
		    iTween.stop(ringEdge);

		    state = State.InZoneEnd;
		    GameSuccess();
		break;
		
		case State.InZoneEnd:
	    	// Scores one frame after GameSuccess, using the best touchAccuracy. For example, an
	    	// offset of 0.95 gives 0.05, so 0.11 and 0.06 are passed.
	    	SetAccuracy(master.ToPercent(0.11f, 0.11f - touchAccuracy));
		    state = State.GameOver;

		break;
	    
		case State.LeaveRing:
		    state = State.GameOver;
		    GameFail();
	    
		break;

		case State.GameOver:
		break;
		}
	}
	
	public void  Fluctuate()
	{

	    	// Each wobble lasts rotationDuration / fluctuationTimes (15 s at level 1, 5 s at level
	    	// 3) and calls Fluctuate again when it finishes, so it keeps repeating.
	    	iTween.rotateBy(ringEdge, rotationDuration / fluctuationTimes, 0, new Vector3(1,0,0), iTween.EasingType.easeInOutSine, "Fluctuate", null, gameObject);

	}


	public void  InitialiseGame()
	{
		state = State.FlyBy;
		
		PedestalColour("white");
		PlayBedLoop(sfx[0]);
    		
		switch(level)
		{
		case 1:
			rotationDuration = 30.0f;
			fluctuation = 0.05f;
			fluctuationTimes = 2;
			safeZoneSize = 25;
		break;
		
		case 2:
			rotationDuration = 30.0f;
			fluctuation = 0.07f;
			fluctuationTimes = 4;
			safeZoneSize = 20;
		break;
		
		case 3:
			rotationDuration = 30.0f;
		    	fluctuation = 0.1f;
		    	fluctuationTimes = 6;
			safeZoneSize = 15;
		break;
		}
		
		GameReset();

    	DoFlyBy();
	}
	
	public void  DoFlyBy()
	{
	    // Seeds the touch point with the camera target so that UpdateAnimation's first look is at
	    // the target.
	    ringController.touchPointWorld = cameraTarget.transform.position;
	    Camera.main.transform.LookAt(cameraTarget.transform);

	    camera1.camera.enabled = false;
	    camera2.camera.enabled = true;
	    
	    // Moves the fly-by camera to the main camera's position over 3 seconds, then SwitchCam
	    // switches back.
	    iTween.moveTo(camera2, 3, 0, camera1.transform.position, iTween.EasingType.easeInOutSine, "SwitchCam", null, gameObject);
	}
	
	public void  SwitchCam()
	{
	    camera2.camera.enabled = false;
	    camera1.camera.enabled = true;
	    
	    Fluctuate();
	    state = State.EnterHold;
	}
	
	void  GameReset()
	{
		startMarker.SetActive(false);
	    	// Opens the start and end zones by safeZoneSize degrees in opposite directions and
	    	// turns the centre back by twice that; level 1 uses 25 and 50.
	    	ringSafeZoneStart.transform.Rotate(Vector3.forward, -safeZoneSize);
	    	ringSafeZoneEnd.transform.Rotate(Vector3.forward, safeZoneSize);
	    	cameraTarget.transform.localPosition = new Vector3(0,0, fluctuation);
	    	ringCentre.transform.Rotate(Vector3.forward, -safeZoneSize*2);
		
	    	UpdateAnimation();
	    	
	    	startZoneController.BackLink(this, new string[] {"StartHit", "StartLeave"});
	    	endZoneController.BackLink(this, new string[] {"EndHit", "EndLeave"});
	    	ringController.BackLink(this, new string[] {"RingHit", "RingLeave"});
	}
	
	void UpdateAnimation()
	{
	    CameraLookToPoint(ringController.touchPointWorld);
	    	
	    	// Measures how far the touch offset is from 1; the largest value below 1 is kept as
	    	// touchAccuracy.
	    	float tOCFC = Mathf.Abs(1 - ringController.touchOffsetFromCentre);
	    	if(tOCFC > touchAccuracy && tOCFC < 1)
    			touchAccuracy = tOCFC;
	}
	
	void CameraLookToPoint(Vector3 point)
	{
    	// Turns deltaTime/2 of the remaining angle each frame, about 0.8% per frame at 60 fps.
    	Camera.main.transform.rotation = Quaternion.Slerp(Camera.main.transform.rotation, Quaternion.LookRotation(point - Camera.main.transform.position), Time.deltaTime / 2);
	}
	
	void  GameSuccess()
	{
		PedestalColour("green");
	    	EndGame(true, 0);
	}
	
	void  GameFail()
	{
		PedestalColour("red");
		EndGame(false, 0);
	}
}
