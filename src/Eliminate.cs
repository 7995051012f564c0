/*
 * Runs a timed round in which the player must press all 45 buttons. InitialiseGame sets the time
 * limit by level, clears all buttons and asks the master for a countdown. CountdownComplete starts
 * three reversed timer bars and the clock. Each ButtonPressed call lowers buttonsLeft, and Update
 * ends the round: success when none are left, failure when time runs out.
 */
using UnityEngine;

public class Eliminate : Game {
	private int buttonsLeft;
	private float timeAllowed;
	private float animTimer;
	
	public Material[] buttonMat;
	public Color[] lightCol;
	public GameObject buttons;
	public GameObject[] timerObject;
	
	//simplify controls for this level, preventing the player moving or rotating
	//makes it easier to press all the buttons, plus you can't look away from the buttons!
	
	private bool simplifyControls = true;
	
	TimerBarController[] timerController = new TimerBarController[3];
	

	void Start() {
		gameName = GameInfo.GameId.Eliminate;
		if (master != null) master.InitialiseGame();
		for (int i = 0; i < 3; i++) {
			timerController[i] = (TimerBarController)timerObject[i].GetComponent(typeof(TimerBarController));
		}
		if (simplifyControls) {
			master.playerController.disableTilt = true;
			master.playerController.disableTurn = true;
		}
		InitialiseGame();
	}
	void Update() {
		// Turns the player toward the world origin at its own height every frame, so with tilt and
		// turn disabled the view stays on the buttons.
		if (simplifyControls) player.transform.LookAt(new Vector3(0, player.transform.position.y, 0), Vector3.up);
		if (doUpdate && running) {
			animTimer += Time.deltaTime;
			// Checked before the time limit, so pressing the last button on the frame the time
			// expires still counts as success.
			if (buttonsLeft == 0) {
				SetAccuracy(master.ToPercent(45, 45-buttonsLeft));
				buttons.BroadcastMessage("LightGreen");
				GameSuccess();
			}
			else if (animTimer >= timeAllowed) {
				// Accuracy compares the 45 total with the number pressed: with 15 left, 30 of 45.
				SetAccuracy(master.ToPercent(45, 45-buttonsLeft));
				buttons.BroadcastMessage("UnPress");
				GameFail();
			}
		}
	}

	private void InitialiseGame() {
		switch (level) {
			case 1:
				timeAllowed = 30.0f;
				break;
			case 2:
				timeAllowed = 25.0f;
				break;
			case 3:
				timeAllowed = 20.0f;
				break;
		}
		buttonsLeft = 45;
		buttons.BroadcastMessage("UnPress");
		master.ShowCountdown(gameObject);
	}
	public void CountdownComplete() {
		for (int i = 0; i < 3; i++) {
			timerController[i].duration = timeAllowed;
			timerController[i].reverse = true;
			timerController[i].ResetTimer();
			timerController[i].StartTimer();
		}
		StartGameTimer();
		animTimer = 0.0f;
		doUpdate = true;
		running = true;
		PlayBed(sfx[1]);
	}
	
	public void ButtonPressed() {
		buttonsLeft -= 1;
		PlayHit(sfx[0]);
	}

	void HideTimers() {
		for (int i = 0; i < 3; i++) {
			timerController[i].renderer.enabled = false;
		}
	}	
	
	void GameSuccess() {
		// Clearing doUpdate stops Update from reaching this again on later frames.
		doUpdate = false;
		HideTimers();
		PedestalColour("green");
		EndGame(true);
	}
	void GameFail() {
		doUpdate = false;
		HideTimers();
		PedestalColour("red");
		EndGame(false);
	}
	
}
