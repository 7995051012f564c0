/*
 * Runs a timed throw at a target inside a revolving scene: FixedUpdate turns the rotator and the
 * player together at a level-set speed until the ball is thrown. The ball, target and
 * floor-and-walls components report back through TriggerThrow, TriggerTarget and FloorWallHit.
 * After the throw, two seconds without a target hit fail the round, and the gameFail and
 * gameSuccess flags let only the first outcome reach EndGame.
 */
using UnityEngine;

public class Revolution : Game 
{
	// Public references
	public GameObject	rotator;
	public GameObject	ball;
	public GameObject	target;
	public GameObject	tube;
	public GameObject	floorAndWalls;
	
	// Private variables
	private float 		step;
	private float		rotationDuration;
	private float		tubeSize;
	private BallControlFlick		ballController;
	private float				throwTime;
	private bool				gameFail;
	private bool				gameSuccess;
	
	
	// Use this for initialization
	void Start () 
	{	
		gameName = GameInfo.GameId.Revolution;
		if (master != null)
        {
            master.InitialiseGame();
        }
		ballController = (BallControlFlick)ball.GetComponent(typeof(BallControlFlick));
		ballController.BackLink(gameObject);
		
		TargetController targetController = (TargetController)target.GetComponent(typeof(TargetController));
		targetController.BackLink(gameObject);
		
		WallAndFloorCollider wallController = (WallAndFloorCollider)floorAndWalls.GetComponent(typeof(WallAndFloorCollider));
		wallController.BackLink(gameObject);
		
		InitialiseGame();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (doUpdate)
		{
			if (!running)
			{
				if (throwTime >= 0)
				{
					throwTime += Time.deltaTime;
					// doUpdate is never cleared in this class, so this timeout still calls
					// GameFail after a success; the flags in GameFail keep the game from ending
					// twice.
					if (throwTime >= 2)
					{
						GameFail();
					}
				}
			}
		}
	}
	
	void FixedUpdate()
	{
		if (running && doUpdate)
		{
			// Rotation runs in FixedUpdate, where Time.deltaTime is the fixed step, and it stops
			// once TriggerThrow clears running.
			UpdateAnimation();
		}
	}
	
	public void InitialiseGame()
	{
		switch (level)
		{
			case 1:
				rotationDuration = 8f;
				// tubeSize is 1 at every level, so the tube keeps a scale of (1, 1, 1).
				tubeSize = 1f;
				break;
			case 2:
				rotationDuration = 6f;
				tubeSize = 1f;
				break;
			case 3:
				rotationDuration = 5f;
				tubeSize = 1f;
				break;
		}
		
		GameReset();
		master.ShowCountdown (gameObject);
	}
	
	public void CountdownComplete()
	{
		running = true;
		ballController.canInteract = true;
		StartGameTimer();
		PlayBed(sfx[0]);
	}
	
	private void SetRotatorParams()
	{
		// Sets degrees per second for one full turn per rotationDuration: level 2 gives 360 / 6 =
		// 60.
		step = 360 / rotationDuration;
	}
	
	private void SetTubeParams()
	{
		tube.transform.localScale = new Vector3(1 * tubeSize, 1, 1 * tubeSize);
	}
	
	private void UpdateAnimation()
	{
		rotator.transform.Rotate(Vector3.up * Time.deltaTime * step);
		// Turning the player with the rotator keeps the view fixed relative to the rotating scene.
		player.transform.Rotate(Vector3.up * Time.deltaTime * step);
	}
	
	public void TriggerTarget()
	{
		GameSuccess();
	}
	
	public void TriggerThrow()
	{
		if (running)
		{
			ballController.canInteract = false;
			throwTime = 0;
			// Clearing running halts the rotation and lets Update run the throw timeout.
			running = false;
			PlayHit(sfx[1]);
		}
	}
	
	public void FloorWallHit()
	{
		GameFail();
	}
	
	
	private void GameReset()
	{
		gameFail = false;
		gameSuccess = false;
		throwTime = -1f;
		ballController.mode = BallMode.touchToThrow;
		// Holds the ball a quarter of the screen height below the centre; the division is done on
		// integers.
		ballController.holdLocation = master.screenCentre + new Vector2(0, -(Camera.main.pixelHeight / 4)); 
		ballController.holdDistance = 0.3f;
		// HoldObject is called with a default Touch before any real touch exists.
		ballController.HoldObject(new Touch());
		ballController.fixedThrow = true;
		ballController.fixedVelocity = new Vector3(0f, 200f, 180f);
		// Interaction stays off until CountdownComplete enables it.
		ballController.canInteract = false;
		SetRotatorParams();
		SetTubeParams ();
		UpdateAnimation ();
	}
	
	private void GameSuccess()
	{
		if (!gameFail && !gameSuccess)
		{
			gameSuccess = true;
			EndGame(true, 0);
		}
	}
	
	private void GameFail()
	{
		if (!gameFail && !gameSuccess)
		{
			gameFail = true;
			EndGame(false, 0);
		}	
	}
}
