/*
 * Runs a throw through a hole in a glass pane. Start links the ball, target and slow-motion
 * trigger to this object, and InitialiseGame sizes the hole by level, then allows throwing after
 * half a second. A throw starts throwTime. While it runs, the main camera follows the ball, slow
 * motion moves the player to a fixed viewpoint until throwTime reaches 0.4, and two seconds
 * without a target hit fail the round. A hit shatters a glass prefab and switches to the back
 * camera; gameFail and gameSuccess let only the first outcome end the game.
 */
using UnityEngine;
using System.Collections;

public class Shatter : Game 
{
	// Public references
	public GameObject	ball;
	public GameObject	target;
	public GameObject	hole;
	public GameObject	holeMesh;
	public GameObject	slowMoTrigger;
	public GameObject	glass;
	
	// Private variables
	private BallControl 		ballController;
	private float				throwTime;
	private Vector3				originalCameraPosition;
	private bool				slowMo;
	private float				holeSize;
	private SlowMoController	slowMoController;
	private bool				gameFail;
	private bool				gameSuccess;
	
	
	// Use this for initialization
	void Start () 
	{	
		gameName = GameInfo.GameId.Shatter;
		if (master != null)
        {
            master.InitialiseGame();
        }
		ballController = (BallControl)ball.GetComponent(typeof(BallControl));
		ballController.BackLink(gameObject);
		
		TargetController targetController = (TargetController)target.GetComponent(typeof(TargetController));
		targetController.BackLink(gameObject);
	
		slowMoController = (SlowMoController)slowMoTrigger.GetComponent(typeof(SlowMoController));
		slowMoController.BackLink(gameObject);
		
		InitialiseGame();		
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (doUpdate) 
		{
			if (!running)
			{
				// throwTime stays at -1 until TriggerThrow, so nothing here runs before a throw;
				// it advances in scaled time, so it moves more slowly during slow motion.
				if (throwTime >= 0)
				{
					UpdateAnimation();
					throwTime += Time.deltaTime;
					if (throwTime >= 2)
					{
						GameFail();
					}
				}
			}
		}
	}
	
	public void InitialiseGame()
	{
		PlayBed(sfx[1]);
		switch (level)
		{
			case 1:
				holeSize = 1f;
				break;
			case 2:
				holeSize = 0.75f;
				break;
			case 3:
				holeSize = 0.5f;
				break;
		}
		
		GameReset();
		StartCoroutine(crInitialiseGame());
	}
	
	private IEnumerator crInitialiseGame()
	{
		yield return new WaitForSeconds(0.5f);
		running = true;
		ballController.canInteract = true;
		StartGameTimer();
	}
	
	private void SetTargetParams()
	{
		// The hole object is 0.1 deep while its mesh keeps a depth of 1; both share the level's
		// width and height, for example 0.5 at level 3.
		hole.transform.localScale = new Vector3(holeSize, holeSize, 0.1f);
		holeMesh.transform.localScale = new Vector3(holeSize, holeSize, 1f);
	}
	
	private void UpdateAnimation()
	{
		// Make the camera look at the ball
		if (throwTime >= 0)
		{
			Camera.mainCamera.transform.LookAt(ball.transform);
		}
		
		// When the ball hits the inside camera, set the playing camera back to normal
		if (slowMo && throwTime >= 0.4f)
		{
			GoNormalCam();
		}
	}
	
	public void TriggerTarget()
	{
		PlayHit(sfx[0]);
		// Create broken glass
		GameObject glassObject = (GameObject)Instantiate(glass, new Vector3(0, 3.5f, 1.8f), Quaternion.identity);
		// Shatter the glass
		foreach(Transform t in glassObject.transform)
		{
			// Each direct child of the glass gets an explosion force of 500 centred on the ball,
			// with radius 5.
			t.rigidbody.AddExplosionForce(500, ball.transform.position, 5);
		}
		// The back camera is found by name at hit time, then enabled and aimed at the ball.
		GameObject target2 = GameObject.Find("Back camera");
		target2.camera.enabled = true;
		target2.camera.transform.LookAt(ball.transform);
		GameSuccess();
	}
	
	public void TriggerThrow()
	{
		if (running)
		{
			PlayHit(sfx[2]);
			throwTime = 0;
			running = false;
		}
	}
	
	public void TriggerSlowMo()
	{
		GoSlowMoCam();
	}
	
	private void GoNormalCam()
	{
		slowMo = false;
		// Returns the player to the position saved at the end of GameReset.
		player.transform.position = originalCameraPosition;
		Time.timeScale = 1f;
		Time.fixedDeltaTime = 0.02f * Time.timeScale;
	}
	
	private void GoSlowMoCam()
	{
		slowMo = true;
		player.transform.position = new Vector3(1.35f, 1.7f, 1.25f);
		Time.timeScale = 0.075f;
		// Scales the physics step with time: 0.02 × 0.075 = 0.0015 s.
		Time.fixedDeltaTime = 0.02f * Time.timeScale;
	} 
	
	private void GameReset()
	{
		gameFail = false;
		gameSuccess = false;
		throwTime = -1f;
		ballController.multiplier = new Vector3(100f, 20f, 100f);
		ballController.arcRadius = 3;
		ballController.SetPitch(-15);
		// Holds the ball a third of the screen height below the centre, using integer division.
		ballController.holdLocation = master.screenCentre + new Vector2(0, -(Camera.main.pixelHeight / 3));
		ballController.holdDistance = 0.3f;
		ballController.HoldObject(new Touch());	
		ballController.GrowHitArea();
		SetTargetParams();
		// Captured after the ball setup and before any slow motion, so GoNormalCam restores the
		// starting view.
		originalCameraPosition = player.transform.position;
	}
	
	private void GameSuccess()
	{
		if (!gameFail && !gameSuccess)
		{
			gameSuccess = true;
			doUpdate = false;
			StartCoroutine(crGameSuccess());
		}
	}
	
	private IEnumerator crGameSuccess()
	{
		// The wait runs in scaled time, so it stretches if slow motion is still on; normal time is
		// restored only after it.
		yield return new WaitForSeconds(0.4f);
		Time.timeScale = 1f;
		Time.fixedDeltaTime = 0.02f * Time.timeScale;
		EndGame(true, 0);
	}
	
	private void GameFail()
	{
		if (!gameFail && !gameSuccess)
		{
			gameFail = true;
			doUpdate = false;
			EndGame(false, 0);
		}	
	}
}
