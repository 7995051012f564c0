using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Mini-game where the tube is lifted off the balls, then each ball is picked up and put back in
/// the tube before the timer runs out.
/// </summary>
public class Multisphere : Game
{
	/// <summary>
	/// Read every frame by MultisphereBall and MultisphereTube: Drop while the tube is lifted off
	/// the balls, CountDown during the countdown, Collect while the balls are put back.
	/// </summary>
	public enum GamePhase
	{
		Drop,
		CountDown,
		Collect
	};
	public GamePhase gamePhase;

	public GameObject[] balls;
	public GameObject tube;
	public GameObject timerObject;
	// How far the tube must be lifted above its start before the balls are clear of it.
	public float clearHeight = 1.0f;
	// Height above the tube that a collected ball is dropped in from.
	public float dropHeight = 1.0f;

	private TimerBarController timerController;
	private List<MultisphereBall> ballControllers = new List<MultisphereBall>();
	private MultisphereTube tubeController;
	private MultisphereBall heldBall;
	private float tubeStartHeight;
	private int ballCount;
	private int collected;
	private float animTime;
	private float duration;

	/// <summary>
	/// Start waits in Drop until the tube is clear, Countdown waits for CountdownComplete,
	/// CountdownComplete starts play for one frame, Collect runs against the clock, End idles.
	/// </summary>
	enum State
	{
		Start,
		Drop,
		Countdown,
		CountdownComplete,
		Collect,
		End
	};
	State state;

	void Start()
	{
		gameName = GameInfo.GameId.Multisphere;
		if (master != null)
		{
			master.InitialiseGame();
		}

		timerController = (TimerBarController)timerObject.GetComponent(typeof(TimerBarController));

		tubeController = (MultisphereTube)tube.GetComponent(typeof(MultisphereTube));
		tubeController.gameController = this;

		foreach (GameObject go in balls)
		{
			MultisphereBall ball = (MultisphereBall)go.GetComponent(typeof(MultisphereBall));
			ball.gameController = this;
			ballControllers.Add(ball);
		}

		InitialiseGame();
	}

	void Update()
	{
		switch (state)
		{
			case State.Start:
				gamePhase = GamePhase.Drop;
				state = State.Drop;
				break;

			case State.Drop:
				// The tube counts as clear of the balls once it is clearHeight above where it
				// started; the countdown then begins and the balls' hit areas grow.
				if (tube.transform.localPosition.y - tubeStartHeight >= clearHeight)
				{
					gamePhase = GamePhase.CountDown;
					if (master != null)
						master.ShowCountdown(gameObject);
					state = State.Countdown;
				}
				break;

			case State.Countdown:
				//wait for signal to start game from master script
				break;

			case State.CountdownComplete:
				gamePhase = GamePhase.Collect;
				PlayBedLoop(sfx[0]);
				StartGameTimer();
				timerController.duration = duration;
				timerController.reverse = true;
				timerController.ResetTimer();
				timerController.StartTimer();
				state = State.Collect;
				break;

			case State.Collect:
				animTime += Time.deltaTime;
				// Success is checked before the time limit, so the last ball collected on the
				// final frame still wins.
				if (collected == ballCount)
				{
					state = State.End;
					GameSuccess();
				}
				else if (animTime >= duration)
				{
					state = State.End;
					GameFail();
				}
				break;

			case State.End:
				break;
		}
	}

	public void InitialiseGame()
	{
		state = State.Start;
		gamePhase = GamePhase.Drop;
		switch (level)
		{
			case 1:
				ballCount = 3;
				duration = 12f;
				break;
			case 2:
				ballCount = 4;
				duration = 14f;
				break;
			case 3:
				ballCount = 5;
				duration = 15f;
				break;
		}
		if (ballCount > ballControllers.Count)
			ballCount = ballControllers.Count;

		// Only the first ballCount balls are in play; the rest are hidden.
		for (int i = 0; i < ballControllers.Count; i++)
		{
			balls[i].SetActive(i < ballCount);
			ballControllers[i].holdLocation = master.screenCentre + new Vector2(0, Camera.main.pixelHeight / 4);
		}

		tubeStartHeight = tube.transform.localPosition.y;
		heldBall = null;
		collected = 0;
		animTime = 0f;
	}

	public void CountdownComplete()
	{
		state = State.CountdownComplete;
	}

	/// <summary>
	/// Holds the touched ball in front of the camera; the ball held before is dropped.
	/// </summary>
	public void TriggerBallPick(MultisphereBall ball)
	{
		if (state == State.Collect && ball != heldBall)
		{
			if (heldBall != null)
				heldBall.DropObject();
			heldBall = ball;
			heldBall.HoldObject();
			PlayHit(sfx[1]);
		}
	}

	/// <summary>
	/// Drops the held ball into the tube and counts it.
	/// </summary>
	public void TriggerCollect()
	{
		if (state == State.Collect && heldBall != null)
		{
			heldBall.CollectObject();
			heldBall.transform.position = tube.transform.position + Vector3.up * dropHeight;
			heldBall = null;
			collected++;
			PlayHit(sfx[2]);
		}
	}

	void EndInteraction()
	{
		tubeController.canInteract = false;
		foreach (MultisphereBall ball in ballControllers)
		{
			ball.canInteract = false;
		}
		timerController.renderer.enabled = false;
	}

	void GameSuccess()
	{
		EndInteraction();
		SetAccuracy(master.ToPercent(ballCount, collected));
		PedestalColour("green");
		EndGame(true, 0.5f);
	}

	void GameFail()
	{
		EndInteraction();
		// Accuracy is the share of the balls collected, e.g. 3 of 4 gives 75.
		SetAccuracy(master.ToPercent(ballCount, collected));
		PedestalColour("red");
		EndGame(false, 1f);
	}
}
