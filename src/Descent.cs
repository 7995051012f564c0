/*
 * Runs a round where the player throws a ball down a tube. Start links the ball, the target, both
 * tube sensors and the floor/walls back to this game object. InitialiseGame then sizes the tube by
 * level, resets the ball, and lets the player interact after two seconds. Once TriggerThrow fires,
 * a side camera follows the ball and throwTime starts counting. TriggerTube1 and TriggerTube2
 * record hits, and TriggerTarget ends the round: it succeeds only if both tubes were hit first.
 * Touching the floor or walls fails the round, and so does letting 2.5 seconds pass after the
 * throw.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Descent : Game {
	public GameObject ball;
	public GameObject target;
	public GameObject tube;
	public GameObject tube1;
	public GameObject tube2;
	public GameObject floorAndWalls;
	
	private float tubeSize;

	private BallControlFlick ballController;
	/// <summary>
	/// Seconds since the throw; -1 means no throw yet, which keeps the timeout in Update idle.
	/// </summary>
	private float throwTime;
	
	private bool ballHasHitTube1;
	private bool ballHasHitTube2;
	
	private bool gameFail;
	private bool gameSuccess;
	
	GameObject camera2;
	
	void Start () {
		gameName = GameInfo.GameId.Descent;
		camera2 = GameObject.Find("Camera2");
		camera2.camera.enabled = false;
		if (master != null) master.InitialiseGame();
	 	ballController = (BallControlFlick)ball.GetComponent(typeof(BallControlFlick));
		ballController.BackLink(gameObject);
		ballController.canInteract = false;
		TargetController targetController = (TargetController)target.GetComponent(typeof(TargetController));
		targetController.BackLink(gameObject);
		TargetController t1 = (TargetController)tube1.GetComponent(typeof(TargetController));
		t1.BackLink(gameObject);
		TargetController t2 = (TargetController)tube2.GetComponent(typeof(TargetController));
		t2.BackLink(gameObject);
		WallAndFloorCollider floor = (WallAndFloorCollider)floorAndWalls.GetComponent(typeof(WallAndFloorCollider));
		floor.BackLink(gameObject);
		InitialiseGame();
	}
	
	void Update () {
		if (doUpdate) {
			if (running) {
				UpdateAnimation();
			} else {
				if (throwTime >= 0) {
					throwTime += Time.deltaTime;
					// Example: thrown at t=0 and no target reached by t=2.5 s gives GameFail. If
					// the round has already ended, the guard in GameFail ignores this call.
					if (throwTime >= 2.5f) GameFail();
				}
				//don't need to look at ball, it's already
				//facing down the camera axis
			}
		}
		// The side camera tracks the ball every frame once enabled, even after doUpdate goes false
		// at the end of the round.
		if (camera2.camera.enabled)
			camera2.transform.LookAt(ball.transform);
	}
	
	public void InitialiseGame() {
		PlayBed(sfx[2]); //descent beg
		// Higher levels shrink the tube's width and depth to 1.0, 0.9 or 0.8 of its base size.
		switch (level) {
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
	IEnumerator crInitialiseGame() {
		yield return new WaitForSeconds(2.0f);
		running = true;
		ballController.canInteract = true;
		StartGameTimer();
	}
	
	void SetTubeParams() {
		tube.transform.localScale = new Vector3(1.0f * tubeSize, 1.0f, 1.0f * tubeSize);
	}
	
	void UpdateAnimation() {
	}
	
	/// <summary>
	/// Zeroing bounciness and velocity keeps the ball resting in the target. The next reset sets
	/// bounciness back to 0.8 in SetBallParams.
	/// </summary>
	public void TriggerTarget() {
		//stop ball bouncing
		ballController.collider.material.bounciness = 0.0f;
		ballController.collider.material.bounceCombine = PhysicMaterialCombine.Minimum;
		ballController.rigidbody.velocity = Vector3.zero;
		if (ballHasHitTube1 && ballHasHitTube2) GameSuccess();
		else GameFail();
	}
	public void TriggerTube1() {
		ballHasHitTube1 = true;
		PlayHit(sfx[0]); //descent hit1
	}
	public void TriggerTube2() {
		ballHasHitTube2 = true;
		PlayHit(sfx[1]); //descent hit2
	}
	public void FloorWallHit() {
		GameFail();
	}
	public void TriggerThrow() {
		// Ignored while the controller reports the ball as held, so only a released ball starts
		// the timeout.
		if (!ballController.held) {
			ballController.canInteract = false;
			throwTime = 0.0f;
		    running = false;
			GoSideCam();
		}
	}
	void GoSideCam() {
		camera2.camera.enabled = true;
		camera2.transform.LookAt(ball.transform);
	}
	void GameReset() {
		gameFail = false;
		gameSuccess = false;
		throwTime = -1.0f;
		SetBallParams();
		ballHasHitTube1 = false;
		ballHasHitTube2 = false;
		SetTubeParams();
		UpdateAnimation();
	}
	void SetBallParams() {
		ballController.mode = BallMode.touchToThrow;
		ballController.fixedThrow = true;
		ballController.fixedVelocity = new Vector3(0, 0, 200);
		ballController.canInteract = false;
		ballController.holdLocation = master.screenCentre;
		ballController.holdDistance = 0.5f;
		ballController.HoldObject(new Touch());
		ballController.throwForwardOnly = true;
		ballController.multiplier = new Vector3(12, -30, 12);
		ballController.collider.material.bounciness = 0.8f;
	}
	void GameSuccess() {
		// The first outcome wins: once either flag is set, later success or fail calls do nothing,
		// so EndGame runs once per round.
		if (!gameFail && !gameSuccess) {
			gameSuccess = true;
			doUpdate = false;
			EndGame(true);
		}
	}
	void GameFail() {
		if (!gameFail && !gameSuccess) {
			gameFail = true;
			doUpdate = false;
			EndGame(false);
		}
	}
}
