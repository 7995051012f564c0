using UnityEngine;
using System.Collections;

/// <summary>
/// Navigate.
/// 
/// Walk with the joystick through the course to the finish, carrying a rod balanced on a hinge;
/// the rod falling or the time running out fails. As in Focus, the scene's PlayerController has
/// disableWalk set, and the joystick is enabled when the countdown completes.
/// </summary>
public class Navigate : Game {
	/// <summary>
	/// Start shows the countdown once, Countdown waits for CountdownComplete, CountdownComplete
	/// starts play for one frame, Running waits for the finish, the rod or the timer, End idles.
	/// </summary>
	enum State {Start, Countdown, CountdownComplete, Running, End};
	
	public NavigateRod rod;
	public GameObject timerObject;
	public GameObject target; // the finish, with a TargetController that reports the player
	
	private TimerBarController timerController;
	private State state;
	private float duration;
	
	void Start() {
		gameName = GameInfo.GameId.Navigate;
		if (master != null) master.InitialiseGame();
		
		rod.BackLink(gameObject);
		
		TargetController t = (TargetController)target.GetComponent(typeof(TargetController));
		t.BackLink(gameObject);
		
		InitialiseGame();
	}
	
	void Update() {
		switch (state) {
			case State.Start:
				if (master != null) master.ShowCountdown(gameObject);
				state = State.Countdown;
				break;
			case State.Countdown:
				//wait for signal to start game from master script
				break;
			case State.CountdownComplete:
				master.playerController.moveTouchPad.Enable();
				rod.ShowShadow(true);
				StartGameTimer();
				timerController.duration = duration;
				timerController.reverse = true;
				timerController.ResetTimer();
				timerController.StartTimer();
				PlayBedLoop(sfx[0]);
				running = true;
				state = State.Running;
				break;
			case State.Running:
				if (timerController.expired) {
					GameFail();
				}
				break;
			case State.End:
				break;
		}
	}
	
	public void InitialiseGame() {
		state = State.Start;
		timerController = (TimerBarController)timerObject.GetComponent(typeof(TimerBarController));
		switch (level) {
			case 1:
				duration = 30f;
				break;
			case 2:
				duration = 25f;
				break;
			case 3:
				duration = 20f;
				break;
		}
	}
	
	public void CountdownComplete() {//called from the master script
		if (state == State.Countdown) {
			state = State.CountdownComplete;
		}
	}
	
	/// <summary>
	/// Sent by the rod once, when it tips past its limit; a fall during the countdown fails too,
	/// since the rod does not report it again.
	/// </summary>
	public void RodFallen() {
		if (state != State.End) {
			GameFail();
		}
	}
	
	public void TriggerTarget() {
		if (state == State.Running) {
			GameSuccess();
		}
	}
	
	void GameSuccess() {
		state = State.End;
		timerController.PauseTimer();
		StopSound();
		PedestalColour("green");
		EndGame(true, 0);
	}
	
	void GameFail() {
		state = State.End;
		timerController.PauseTimer();
		StopSound();
		PedestalColour("red");
		EndGame(false, 2);
	}
}
