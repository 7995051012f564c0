/*
 * Runs a throw-at-a-target round. Start links the ball, target and slow-motion trigger back to
 * this object, and InitialiseGame scales the target by level, then allows throwing after half a
 * second. Those components call TriggerThrow, TriggerSlowMo and TriggerTarget. A throw starts
 * throwTime, which keeps the back camera on the ball, ends slow motion at 0.75 and fails the round
 * at 1. The gameFail and gameSuccess flags let only the first outcome end the game.
 */
using UnityEngine;
using System.Collections;

public class Precision : Game 
{
	// Public references
	public GameObject	ball;
	public GameObject	target;
	public GameObject	targetContainer;
	public GameObject	slowMoTrigger;
	public GameObject	backCam;
	
	// Private variables
	private BallControl 		ballController;
	private float				throwTime;
	private bool				slowMo;
	private float				targetSize;
	private SlowMoController	slowMoController;
	private bool				gameFail;
	private bool				gameSuccess;
	
	
	// Use this for initialization
	void Start () 
	{	
		gameName = GameInfo.GameId.Precision;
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
		
		// The back camera is looked up by name here, replacing whatever was assigned to backCam.
		backCam = GameObject.Find("Back camera");
		InitialiseGame();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// throwTime stays at -1 until TriggerThrow sets it to 0, so this only runs after a throw;
		// Time.deltaTime is scaled, so the count advances at the slowed rate while the time scale
		// is 0.075.
		if (doUpdate && !running && throwTime >= 0)
		{	
			UpdateAnimation();
			throwTime += Time.deltaTime;
			if (throwTime >= 1)
			{
				GameFail();
			}
		}
	}
	
	public void InitialiseGame()
	{
		PlayBed(sfx[0]);
		switch (level)
		{
			case 1:
				targetSize = 1.2f;
				break;
			case 2:
				targetSize = 1f;
				break;
			case 3:
				targetSize = 0.8f;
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
	
	private void UpdateAnimation()
	{
		// Make the back camera look at the ball
		if (throwTime >= 0)
		{
			backCam.camera.transform.LookAt(ball.transform);
		}
		
		// When the ball hits the inside camera, set the playing camera back to normal
		if (slowMo && throwTime >= 0.75f)
		{
			GoNormalCam();
		}
	}
	
	public void TriggerTarget()
	{
		PlayHit(sfx[2]);
		// Removes bounce from the ball's collider material and makes the ball heavy before
		// reporting success.
		ball.collider.material.bounciness = 0;
		ball.collider.material.bounceCombine = PhysicMaterialCombine.Minimum;
		ball.rigidbody.mass = 10f;
		GameSuccess();
	}
	
	public void TriggerThrow()
	{
		if (running)
		{
			PlayHit(sfx[1]);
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
		Time.timeScale = 1f;
		// Restores the normal 0.02 s physics step together with normal time.
		Time.fixedDeltaTime = 0.02f * Time.timeScale;
	}
	
	private void GoSlowMoCam()
	{
		slowMo = true;
		backCam.camera.enabled = true;
		Time.timeScale = 0.075f;
		// Scales the physics step with time so each step covers the same game time: 0.02 × 0.075 =
		// 0.0015 s in slow motion.
		Time.fixedDeltaTime = 0.02f * Time.timeScale;
	}
	
	private void GameReset()
	{
		gameFail = false;
		gameSuccess = false;
		// The value -1 marks "not thrown yet" for Update and UpdateAnimation.
		throwTime = -1f;
		ballController.multiplier = new Vector3(20f, 200f, 24f);
		targetContainer.transform.localScale = new Vector3(targetSize, 1f, targetSize);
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
		// WaitForSeconds uses scaled time, so if slow motion is still on, this wait lasts longer
		// in real time; normal time is restored only after it.
		yield return new WaitForSeconds(0.2f);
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
			// On failure the ball trail is removed and the back camera is turned toward the
			// target.
			Destroy(ballController.ballTrail);
			backCam.camera.transform.LookAt(target.transform);
			EndGame(false, 0);
		}	
	}
}
