/*
 * Runs a timed game in which the player stands around a ring of 15 cylinders and flips each one in
 * turn, then moves on to the next. Update's state machine shows the countdown, waits for
 * CountdownComplete, starts four reversed timer bars, and while running counts time and launches
 * animations requested by the move flags. Swipes alternate with nextMove: an upward swipe lifts,
 * flips and lowers the current cylinder through the iTween callback chain
 * LiftCylinder→FlipCylinder→LowerCylinder→PutCylinder. A rightward swipe moves the player, and
 * FinishMoving re-arms the next swipe. The game succeeds once cylinder 14 is put down, and fails
 * on a skewed swipe or when time runs out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Invert : Game
{
	// The list of cylinders and a new cylinder are included 
	public GameObject cylinder;
	public List<GameObject> cylinderList = new List<GameObject>();

	// Swipecontroller and Timers are included
	public GameObject swipeController;
	public GameObject[] timerObject;
	/// <summary>
	/// Four bars, filled in Initialise from timerObject, which must therefore hold at least four
	/// entries.
	/// </summary>
	private TimerBarController[] timerController = new TimerBarController [4];

	// GUIReferences are included
	public GameObject swipeArrow;
	public GameObject swipeArrowUp;

	// Player Positioning
	public int  cylinderNumber;
	public float[] cylinderX;
	public float[] cylinderZ;
	public float cylinderY;
	public float playerDistance;
	public float playerHeight;
	public float lookHeight;

	/// <summary>
	/// Rotation amount passed to rotateBy, set in MeasureSwipe: 0.5 for a straight swipe and 0.49
	/// for a skewed one.
	/// </summary>
	public float cylinderAngle;
	public Vector3 newPlayerPos;
	public Vector2   startPos;
	public Vector2   endPos;

	// Various movement triggering booleans	
	public bool moving;
	public bool move;
	public bool movingCylinder;
	public bool moveCylinder;
	public bool waitForSwipe;
	/// <summary>
	/// False while an upward flip swipe is expected, true while a rightward move swipe is expected.
	/// </summary>
	public bool nextMove;
	/// <summary>
	/// Set by a skewed upward swipe, and acted on only once the flip chain reaches PutCylinder.
	/// </summary>
	public bool fail;
	private SwipeControl getSwipe;

	private float animTime;
	private float duration;

	private Vector3 playerLightOffset;

	private State state;
	private enum State
	{
		Start,
		Countdown,
		CountdownComplete,
		Running,
		Keyboard,
		End
	}

	// Use this for initialization
	void Start () 
	{
		gameName = GameInfo.GameId.Invert;

		if(master != null)
		{
			master.InitialiseGame();
		}

		Initialise ();		
	}

	void Update()
	{
		switch(state)
		{
		case State.Start:
			// Activate the countdown but don't start
			if (master != null)
			{
				master.ShowCountdown(gameObject);
			}

			// The swipe hint stays hidden during the countdown.
			ShowArrowUp(false);
			state = State.Countdown;
			break;
		case State.Countdown:
			// Should call CountdownComplete() when done
			break;
		case State.CountdownComplete:
			// The game begins
			for (int t = 0; t < 4; t++)
			{
				// Each bar runs reversed from full over the level's duration, set in Initialise.
				timerController[t].duration = duration;
				timerController[t].reverse = true;
				timerController[t].ResetTimer();
				timerController[t].StartTimer();
			}

			// Set up the swipe
			waitForSwipe = true;

			StartGameTimer();

			PlayBedLoop(sfx[0]);
			ShowArrowUp(true);
			state = State.Running;
			break;
		case State.Running:
			animTime += Time.deltaTime;

			if(!moving)
			{
				// The increment happens before MovePosition, so GetPlayerPosition targets the next
				// cylinder.
				if(move)
				{
					move = false;
					moving = true;
					cylinderNumber += 1;
					MovePosition ();
				}
			}
			else
			{
				// During the 0.4 second move, the player keeps facing the ring centre and the
				// light follows the camera every frame.
				player.transform.LookAt(new Vector3(0,lookHeight, 0));
				MovePlayerLight();
			}

			if(!movingCylinder)
			{
				if(moveCylinder)
				{
					moveCylinder = false;
					movingCylinder = true;
					LiftCylinder ();
				}
			}

			// For example, on level 2 the game fails 35 seconds after the countdown. State is set
			// to End first so that a later PutCylinder callback returns early.
			if (animTime >= duration)
			{
				state = State.End;
				GameFail();
			}
			break;
		case State.End:
			break;
		}
	}

	void HideTimers()
	{
		for (int t = 0; t < 4; t++)
		{
			timerController[t].renderer.enabled = false;
		}
	}

	public void CountdownComplete()
	{
		state = State.CountdownComplete;
	}

	private void GameSuccess()
	{
		state = State.End;
		HideTimers();
		// Success always records 100% accuracy.
		SetAccuracy(100);
		PedestalColour("green");
		EndGame(true, 0);
	}

	private void GameFail()
	{
		HideTimers();
		PedestalColour("red");
		EndGame(false, 0);
	}

	public void StartSwipe(Vector2 swipeStart)
	{
		// Swipes are ignored while waitForSwipe is false, that is, while an animation is running
		// or a swipe is being handled.
		if(waitForSwipe)
		{
			startPos = swipeStart;
		}
	}

	public void EndSwipe(Vector2 swipeEnd)
	{
		if (waitForSwipe)
		{
			endPos = swipeEnd;
			// Only one swipe is taken per step. waitForSwipe is re-armed when a swipe is rejected
			// or when the animations finish.
			waitForSwipe = false;
			MeasureSwipe();
		}
	}

	public void MeasureSwipe()
	{
		float swipeX = endPos.x - startPos.x;
		float swipeY = endPos.y - startPos.y;

		if(!nextMove)
		{
			// Example: a swipe from (100,100) to (160,300) has swipeY 200 and |swipeX| 60, which
			// is over 50, so it counts as skewed and will fail. Ending at (130,300) instead gives
			// 30, a straight flip.
			if(swipeY > 150)
			{
				if(swipeX < 0)
				{
					swipeX = 0f - swipeX;
				}
				if(swipeX > 50)
				{
					fail = true;
					cylinderAngle = 0.49f;
				}
				else
				{
					cylinderAngle = 0.5f;
				}
				moveCylinder = true;
			}
			else
			{
				waitForSwipe = true;
			}
		}
		else
		{
			// Only rightward swipes of more than 150 move the player. Leftward or short swipes
			// just re-arm the input.
			if(swipeX > 150)
			{
				move = true;
			}
			else
			{
				waitForSwipe = true;
			}
		}
	}

	public void Initialise()
	{
		// The time limit shortens with level: 40, 35 and then 30 seconds.
		switch(level)
		{
			case 1 :
				duration = 40;
				break;
			case 2 :
				duration = 35;
				break;
			case 3 :
				duration = 30;
				break;
		}

		animTime = 0f;

		// Initialise timers to get duration value.
		for (int t = 0; t < 4; t++)
		{
			timerController[t] = (TimerBarController) timerObject[t].GetComponent(typeof(TimerBarController));
		}

		playerLightOffset = new Vector3(-0.7f, 0.1f, 0f);

		// Link the Swipe Controller
		getSwipe = (SwipeControl) swipeController.GetComponent(typeof(SwipeControl));
		getSwipe.BackLink(this, new string[] {"StartSwipe", "EndSwipe"});

		// Set the array positions of the cylinders
		CylinderPositions();

		// Create the cylinders from the array positions.
		for(int i = 0; i < 15; i += 1)
		{
			cylinderList.Add((GameObject)
				Instantiate(cylinder, new Vector3(cylinderX[i],cylinderY, cylinderZ[i]), Quaternion.identity));
		}

		// Place the player at the zero cylinder, point at the next cylinder.
		cylinderNumber = 0;
		playerDistance = 6;
		playerHeight = 1.68f;
		lookHeight = 0.5f;
	
		// This needs cylinderList to be filled, so it must come after the loop above.
		GetPlayerPosition();
		player.transform.position = newPlayerPos;
		player.transform.LookAt(new Vector3(0,lookHeight, 0));
		MovePlayerLight();

		// set Bool Values
		moving = false;
		move = false;
		movingCylinder = false;
		moveCylinder = false;
		nextMove = false;
		fail = false;
		ShowArrow(false);
	}

	private void ShowArrow(bool yes)
	{
		swipeArrow.renderer.enabled = yes;
	}

	private void ShowArrowUp(bool yes)
	{
		swipeArrowUp.renderer.enabled = yes;
	}

	public void MovePosition()
	{
		GetPlayerPosition();

		// After 0.4 seconds, iTween calls FinishMoving on this object.
		iTween.moveTo(player,
			0.4f /* duration of the movement*/,
			0 /* duration before start*/,
			newPlayerPos,
			iTween.EasingType.easeInSine,
			"FinishMoving",
			null,
			gameObject);

		ShowArrow(false);
		PlayHit(sfx[2]);
	}

	public void FinishMoving()
	{
		player.transform.LookAt(new Vector3(0,lookHeight, 0));
		moving = false;
		nextMove = false;
		waitForSwipe = true;
		ShowArrowUp(true);
	}

	public void LiftCylinder()
	{
		ShowArrowUp(false);
		PlayHit(sfx[1]);

		// Raises the current cylinder 0.5 above its resting height over 0.2 seconds, then
		// FlipCylinder runs.
		Vector3 cylinderPosition = cylinderList[cylinderNumber].transform.position;
		cylinderPosition.y = cylinderY + 0.5f;

		iTween.moveTo(cylinderList[cylinderNumber],
			0.2f /* duration of the movement*/,
			0 /* duration before start*/,
			cylinderPosition,
			iTween.EasingType.easeInSine,
			"FlipCylinder",
			null,
			gameObject);
	}

	public void FlipCylinder()
	{
		Vector3 cylinderRotation = new Vector3(cylinderAngle, 0.0f, 0.0f);

		iTween.rotateBy (cylinderList[cylinderNumber], /* this game object */
		                 0.2f /* duration */,
		                 0 /* duration before start*/,
		                 cylinderRotation /* rotation amount */,
		                 iTween.EasingType.easeInSine,
						 "LowerCylinder",
						 null,
						 gameObject);
	}

	public void LowerCylinder()
	{
		Vector3 cylinderPosition = cylinderList[cylinderNumber].transform.position;
		// Lowers the cylinder back to its resting height while keeping its x and z, then
		// PutCylinder runs.
		cylinderPosition.y = cylinderY;

		iTween.moveTo(cylinderList[cylinderNumber],
			0.2f /* duration of the movement*/,
			0 /* duration before start*/,
			cylinderPosition,
			iTween.EasingType.easeInSine,
			"PutCylinder",
			null,
			gameObject);
	}

	private void MovePlayerLight()
	{
		pedestalLight.transform.position = Camera.main.transform.position + playerLightOffset;
	}

	public void PutCylinder()
	{
		// The timer may have ended the game while the cylinder was turning.
		if(state == State.End)
		{
			return;
		}

		if(fail)
		{
			PlayHit(sfx[3]);
			// After the fail sound, crFail waits one second before ending the game.
			StartCoroutine(crFail());
		}
		else
		{
			// Index 14 is the last of the 15 cylinders.
			if(cylinderNumber == 14)
			{
				GameSuccess();
			}
			else
			{
				PlayHit(sfx[4]);
				movingCylinder = false;
				nextMove = true;
				waitForSwipe = true;
				ShowArrow(true);
			}
		}
	}

	public IEnumerator crFail()
	{
		// State is set to End before the wait so that the timer check in Update cannot also call
		// GameFail during that second.
		state = State.End;
		yield return new WaitForSeconds(1);
		GameFail();
	}

	public void GetPlayerPosition()
	{
    	Vector3 point = new Vector3(0, cylinderY, 0);
    	// Example: cylinder 0 sits at x -0.505, z 0. The ray points along -x, so GetPoint(6) gives
    	// (-6, cylinderY, 0), and the height is then set to 1.68.
    	Vector3 direction = cylinderList[cylinderNumber].transform.position - point;
    	// The ray runs from the ring centre at cylinder height towards the cylinder, so the player
    	// stands playerDistance out on that line.
    	Ray ray = new Ray(point, direction);
    	newPlayerPos = ray.GetPoint(playerDistance);
    	newPlayerPos.y = playerHeight;
	}

	public void CylinderPositions()
	{
		// Index order is the order in which the player visits the cylinders. X and Z pair up by
		// index.
		cylinderX = new float[] {-0.505f, -0.48f, -0.376f, -0.176f, 0.065f, 0.279f, 0.438f,  0.53f, 0.539f, 
			0.465f, 0.352f, 0.138f, -0.108f, -0.331f, -0.474f};
		cylinderZ = new float[] {0f, 0.221f, 0.406f, 0.509f, 0.562f, 0.473f, 0.341f, 0.135f, -0.065f, -0.257f, 
			-0.405f, -0.519f, -0.526f, -0.441f, -0.234f};
		cylinderY = 1.859334f;
	}
}
