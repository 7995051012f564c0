/*
 * Runs a throw-into-the-tube round. The ball is held at screen centre, thrown with a fixed
 * velocity, and scores only if it touches the floor before the target. Start back-links the ball,
 * target and floor controllers so that their events can reach this object's Trigger methods. The
 * gameFail and gameSuccess flags let EndGame run only once.
 */
using UnityEngine;
using System.Collections;

public class Cylinder : Game
{

	public GameObject ball;
	public GameObject target;
	public GameObject tube;
	public GameObject floor;

	private float tubeSize;
	
	BallControlFlick ballController;
	
	private float throwTime;
	private bool ballHasHitFloor;
	
	private bool gameFail;
	private bool gameSuccess;


	void  Start()
	{
		gameName = GameInfo.GameId.Cylinder;
		
		if (master != null)
		{
			master.InitialiseGame();
		}

		ballController = (BallControlFlick)ball.GetComponent(typeof(BallControlFlick));
		ballController.BackLink(this.gameObject);

		TargetController targetController = (TargetController)target.GetComponent(typeof(TargetController));
		targetController.BackLink(this.gameObject);

		TargetController floorController = (TargetController)floor.GetComponent(typeof(TargetController));
		floorController.BackLink(this.gameObject);
		
		InitialiseGame();
	}
	
	void  Update()
	{
		if(doUpdate)
			{
			if(running)
				UpdateAnimation();
			else
				{
				// throwTime stays -1 until a throw. After a throw, two seconds without a target
				// hit count as failure.
				if(throwTime >= 0)
					{
					throwTime += Time.deltaTime;
					if(throwTime >= 2)
						GameFail();
					}
				}
			}
	}
	
	public void  InitialiseGame()
	{
		PlayBed(sfx[0]);
		
		switch (level)
		{
			case 1:
				tubeSize = 1.0f;
			break;
			
			case 2:
				tubeSize = 0.9f;
			break;
			
			case 3:
				tubeSize = 0.8f;
			break;
		}
		
		GameReset();
		StartCoroutine(crInitialiseGame());
	}
	
	IEnumerator  crInitialiseGame()
	{
		// Interaction and the game timer start only after a two-second pause.
		yield return new WaitForSeconds (2f);
		running = true;
		ballController.canInteract = true;
		StartGameTimer();
	}

	void  SetTubeParams()
	{
		// Only width and depth shrink with level: 1.0, 0.9 or 0.8.
		tube.transform.localScale = new Vector3(1.0f * tubeSize, 1.0f, 1.0f * tubeSize);
	}

	void  UpdateAnimation()
	{
	}
	
	public void  TriggerTarget()
	{

			// Zeroing bounce and velocity stops the ball where it meets the target.
			ballController.collider.material.bounciness = 0f;
			ballController.collider.material.bounceCombine = PhysicMaterialCombine.Minimum;
			ballController.rigidbody.velocity = Vector3.zero;
	    
	    	// A target hit before any floor contact fails the round.
	    	if(ballHasHitFloor)
	    		GameSuccess();
	    	else
	    		GameFail();
	}
	
	public void TriggerFloor()
	{
		// The hit sound plays only on the first floor contact.
		if(!ballHasHitFloor)
		{
			PlayHit(sfx[1]);
		}
		
		ballHasHitFloor = true;
	}
	
	public void  TriggerThrow()
	{
		if(running)
		{
			ballController.canInteract = false;
			throwTime = 0;
			running = false;
			PlayHit(sfx[2]);
		}
	}
	
	void  GameReset()
	{
		gameFail = false;
		gameSuccess = false;
		
		throwTime = -1;
		ballController.canInteract = false;
		ballController.holdLocation = master.screenCentre;
		ballController.holdDistance = 0.75f;
		ballController.HoldObject(new Touch());
		ballController.mode = BallMode.touchToThrow;
		ballController.fixedThrow = true;
		// With fixedThrow set, every throw uses this velocity.
		ballController.fixedVelocity = new Vector3(0, -300 , 200);
		ballController.canInteract = false;
		ballHasHitFloor = false;
		SetTubeParams();
		UpdateAnimation();
		
	}

	void  GameSuccess()
	{
		if(!gameFail && !gameSuccess)
		{
			gameSuccess = true;
			doUpdate = false;
			EndGame(true, 0);
		}
	}
	
	void  GameFail()
	{
		if(!gameFail && !gameSuccess)
		{
			gameFail = true;
			doUpdate = false;
	    		EndGame(false, 0);
		}
	}
}
