/*
 * Runs a round where the player must press a button exactly pressTarget times, driven by a State
 * machine that Update advances. In Start state it asks the master for a countdown, then waits in
 * Countdown until CountdownComplete is called. The next frame flashes the floor, starts the
 * reversed timer bar and enables the button. HitButton counts presses only while Running. When
 * duration elapses the button is disabled and the display shows "??" for two seconds. It then
 * reveals the count, and CheckTarget picks the result, with EndGame following 2.5 seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Exact : Game {
	enum State {Start, Countdown, CountdownComplete, Running, End};
	
	public GameObject timerObject;
	public GameObject display;
	public GameObject floorColourChanger;
	private TimerBarController timerController;
	private float animTime;
	private float duration;
	private int pressTarget;
	private int pressActual;
	private TextMesh displayText;
	
	private PedestalButtonController button;
	private State state;
	
	void Start() {
		gameName = GameInfo.GameId.Exact;
		if (master != null) master.InitialiseGame();
		InitialiseGame();
	}
	
	void Update() {
		switch (state) {
			case State.Start:
				// Runs once, because moving to Countdown straight away keeps ShowCountdown from
				// being called again on later frames.
				if (master != null) master.ShowCountdown(gameObject);
				state = State.Countdown;
				break;
			case State.Countdown:
				//wait for signal to start game from master script
				break;
			// CountdownComplete only sets the state, so timer and button start-up happen on the
			// next Update, not inside the master's call.
			case State.CountdownComplete:
				FlashFloor();
				StartGameTimer();
				timerController.duration = duration;
				timerController.reverse = true;
				timerController.ResetTimer();
				timerController.StartTimer();
				state = State.Running;
				PlayBed(sfx[0]);
				button.canInteract = true;
				break;
			case State.Running:
				animTime += Time.deltaTime;
				if (animTime >= duration) {
					button.canInteract = false;
					state = State.End;
					TensionDelay();
				}
				break;
			case State.End:
				break;
		}
	}
	
	public void InitialiseGame() {
		state = State.Start;
		// Takes the first PedestalButtonController found in the scene and registers HitButton as
		// its callback name.
		button = (PedestalButtonController)FindObjectOfType(typeof(PedestalButtonController));
		button.BackLink(this, "HitButton");
		button.quickPressMode = true;
		button.canInteract = false;
		button.initialiseButton();
		timerController = (TimerBarController)timerObject.GetComponent(typeof(TimerBarController));
		displayText = (TextMesh)display.GetComponent(typeof(TextMesh));
		displayText.text = string.Empty;
		animTime = 0.0f;
		pressActual = 0;
		floorColourChanger.renderer.enabled = false;
		// pressTarget is 20 at every level; only the time shrinks, to 6, 5 and 4.5 seconds.
		switch (level) {
			case 1:
				duration = 6f;
				pressTarget = 20;
				break;
			case 2:
				duration = 5f;
				pressTarget = 20;
				break;
			case 3:
				duration = 4.5f;
				pressTarget = 20;
				break;
		}
	}
	public void CountdownComplete() {//called from the master script
		state = State.CountdownComplete;
	}
	void FlashFloor() {
		ChangeFloorColour("red");
		floorColourChanger.renderer.enabled = true;
		PedestalColour("red");
		StartCoroutine(crFlashFloor());
	}
	IEnumerator crFlashFloor() {
		yield return new WaitForSeconds(0.2f);
		floorColourChanger.renderer.enabled = false;
		PedestalColour("white");
	}
	public void HitButton() {
		if (state == State.Running) {
			PlayHit(sfx[1]);
			pressActual += 1;
		}
	}
	void ChangeFloorColour(string color) {
				// An unknown name falls through with opaque white, while every named colour
				// carries zero alpha.
				Color col = new Color(1, 1, 1, 1);
		switch (color) {
			case "white":
				col = new Color(1.0f, 1.0f, 1.0f, 0.0f);
				break;
			case "blue":
				col = new Color(0.0f, 0.5f, 1.0f, 0.0f);
				break;
			case "green":
				col = new Color(0.0f, 1.0f, 0.0f, 0.0f);
				break;
			case "red":
				col = new Color(1.0f, 0.0f, 0.0f, 0.0f);
				break;
		}
		floorColourChanger.renderer.material.SetColor("_Emission", col);
		pedestalLight.color = col;
	}
	void HideFloorItems(bool on) {
		// Passing true hides the display, timer bar and floor overlay; false shows them.
		display.renderer.enabled = !on;
		timerController.renderer.enabled = !on;
		floorColourChanger.renderer.enabled = !on;
	}
	void CheckTarget() {
		// Accuracy treats each press away from the target as a miss in either direction. Target 20
		// with 17 or with 23 presses both give 20 - 3 = 17 of 20.
		SetAccuracy(master.ToPercent(pressTarget, pressTarget - Mathf.Abs(pressTarget - pressActual)));
		if (pressActual == pressTarget) {
			GameSuccess();
		}
		else {
			GameFail();
		}
	}
	void TensionDelay() {
		StartCoroutine(crTensionDelay());
	}
	IEnumerator crTensionDelay() {
		displayText.text = "??";
		yield return new WaitForSeconds(2.0f);
		displayText.text = pressActual.ToString();
		StopSound();
		PlayHit(sfx[3]);
		CheckTarget();
	}
	void GameSuccess() {
		StartCoroutine(crGameSuccess());
	}
	void GameFail() {
		StartCoroutine(crGameFail());
	}
	IEnumerator crGameSuccess() {
		yield return new WaitForSeconds(2.5f);
		HideFloorItems(true);
		PedestalColour("green");
		EndGame(true);
	}
	IEnumerator crGameFail() {
		yield return new WaitForSeconds(2.5f);
		HideFloorItems(true);
		PedestalColour("red");
		EndGame(false);
	}
}
