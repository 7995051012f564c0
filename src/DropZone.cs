/*
 * Runs a round where the player drops a ball into a tube. Start links the ball and target to this
 * object, and InitialiseGame scales the tube by level, resets, and starts a two-second fly-in of
 * Camera2 to the main camera's position. The tween's completion leads to SwitchCam, which aligns
 * the main camera, starts play and hands the ball to the player. While running, Update wobbles the
 * player's view. TriggerThrow stops the wobble and opens a one-second window in which
 * TriggerTarget must arrive, or the round fails.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class DropZone : Game {
	public GameObject ball;
	public GameObject target;
	public GameObject tube;

	private float tubeSize;

	private BallControlFlick ballController;
	private float throwTime;

	private bool gameFail;
	private bool gameSuccess;
	
	GameObject camera1;
	GameObject camera2;
	
	private float animTime;
	private float amplitude = 1f;
	private float frequency = 2f;
	
	void Start() {
		gameName = GameInfo.GameId.DropZone;
		camera1 = GameObject.Find("Main Camera");
		camera2 = GameObject.Find("Camera2");
		camera2.camera.enabled = false;
		if (master != null) master.InitialiseGame();
	 	ballController = (BallControlFlick)ball.GetComponent(typeof(BallControlFlick));
		ballController.BackLink(gameObject);
		TargetController targetController = (TargetController)target.GetComponent(typeof(TargetController));
		targetController.BackLink(gameObject);
		InitialiseGame();
	}
	
	void Update() {
		if (doUpdate) {
			if (running) {
				animTime += Time.deltaTime;
				// Vertical wobble: the sine has a period of 2 × frequency = 4 s and is scaled by
				// 8, so the y offset swings between -8 and 8. The t2 term is multiplied by zero,
				// so z stays 0.
				float t1 = amplitude * Mathf.Sin(Mathf.PI * (animTime / frequency));
				float t2 = amplitude * Mathf.Sin(Mathf.PI * (animTime / (frequency - (frequency*0.3f))));
				master.playerController.wobble = new Vector3(0, t1*8f, t2*0);
			}
			else {
				if (throwTime >= 0) {
					throwTime += Time.deltaTime;
					if (throwTime >= 1) GameFail();
				}
				if (camera2.camera.enabled)
					camera2.transform.LookAt(target.transform, Vector3.up);
			}
		}
	}
	
	public void InitialiseGame() {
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
		DoFlyBy();
	}
	public void DoFlyBy() {
		camera1.camera.enabled = false;
		camera2.camera.enabled = true;
		// The "SwitchCam" name and this gameObject passed as callback target are what move play on
		// from the fly-by when the move ends.
		iTween.moveTo(camera2, 2.0f, 0f, camera1.transform.position, iTween.EasingType.easeInOutSine, "SwitchCam", null, gameObject);
	}
	public void SwitchCam() {
		StartCoroutine(crSwitchCam());
	}
	IEnumerator crSwitchCam() {
		//dropzone
		PlayBed(sfx[0]);
		
		//match camera1 to camera2
		iTween.rotateTo(camera1, 0.25f, 0f, camera2.transform.localEulerAngles, iTween.EasingType.easeInOutSine);
		// running goes true before the 0.25 s rotation finishes, so the wobble starts while
		// Camera2 is still the active view.
		running = true;
		yield return new WaitForSeconds(0.25f);
		//switch to camera1 and start play
		
		camera1.camera.enabled = true;
		camera2.camera.enabled = false;
		ballController.HoldObject(new Touch());
		ballController.canInteract = true;
		StartGameTimer();
	}
	
	void SetTubeParams() {
		Vector3 curTubeScale = tube.transform.localScale;
		// Scales relative to the current x/z scale, so each call multiplies again: at level 3 a
		// scale of 1 becomes 0.8, then 0.64 on a second call.
		tube.transform.localScale = new Vector3(curTubeScale.x * tubeSize, curTubeScale.y, curTubeScale.z * tubeSize);
	}
	
	public void TriggerTarget() {
		GameSuccess();
	}
	
	public void TriggerThrow() {
		// Only the first throw while running counts; it freezes the wobble, arms the one-second
		// fail timer and plays the throw sound.
		if (running){
			throwTime = 0.0f;
			running = false;
			PlayHit(sfx[1]);
		}
	}
	
	void GameReset() {
		gameFail = false;
		gameSuccess = false;
		throwTime = -1.0f;

		ballController.holdDistance = 0.1f;
		ballController.holdLocation = master.screenCentre + new Vector2(0, Camera.main.pixelHeight/4);
		ballController.fixedThrow = true;
		ballController.fixedVelocity = new Vector3(0, 0, 0);
		ballController.canInteract = false;
		// Turns the player by a random whole number of degrees; the int overload of Random.Range
		// returns -15 to 14.
		player.transform.Rotate(new Vector3(0, (Random.Range(-15, 15)), 0));
		SetTubeParams();
	}
	
	void GameSuccess() {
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
