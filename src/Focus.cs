/*
 * Runs a memory round driven by a GamePhase machine in Update, starting after the countdown. It
 * shows five markers one at a time at random spots around a fixed grid point, each destroyed after
 * markerDisplayTime. The floor then switches mode for three seconds, after which the move touch
 * pad is enabled and the focus cube shown for placing. TriggerThrow locks the cube in, the fifth
 * marker's spot is revealed by a marker scaled over four seconds, and CheckPosition succeeds if
 * the cube's centre lies in a box around that spot. Coroutines and iTween callbacks set gamePhase,
 * and the waiting phases are ones Update leaves untouched.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Focus : Game {
	enum GamePhase {Randomise, Randomising, Confuse, PlayAnim, Place, Placing, ShowPosition, ShowingPosition, CheckPosition, End};
	
	public GameObject markerGhost;
	public GameObject hitArea;
	private GamePhase gamePhase;
	public GameObject markerPrefab;
	public GameObject focusCube;
	public GameObject crossHair;
	
	
	private BallControlFlick focusCubeController;
	private GameObject marker;
	
	private float timeBarGap;
	private FocusMarkerController markerController;
	private bool placed;
	/// <summary>
	/// Counts markers created so far; the Randomise phase moves on to Confuse once this reaches 5.
	/// </summary>
	private int randomMarkersShown;
	private Vector3 lastMarkerLocation;
	
	private Vector2 gridOffset = new Vector2(0.1f, -0.1f);
	private Vector2 jitterAmount = new Vector2(0.0f, 0.0f);
	/// <summary>
	/// Half-range of the random offset: each axis is drawn from -1.15 to 1.15.
	/// </summary>
	private Vector2 jitter = new Vector2(1.15f, 1.15f);
	private float minMarkerSize;
	private float markerDisplayTime = 1f;
	private float maxMarkerSize = 2.0f;
	
	void Start() {
		gameName = GameInfo.GameId.Focus;
		master.InitialiseGame();
		focusCubeController = (BallControlFlick)focusCube.GetComponent(typeof(BallControlFlick));
		focusCubeController.BackLink(gameObject);
		// Stops the player's collider and the cube from colliding with each other.
		Physics.IgnoreCollision(((PlayerController)master.playerController).gameObject.collider, focusCube.collider);
		InitialiseGame();
	}
	
	public void InitialiseGame() {
		PlayBed(sfx[0]); //focus bed
		switch (level) {
			case 1:
				minMarkerSize = 2f;
				break;
			case 2:
				minMarkerSize = 1.7f;
				break;
			case 3:
				minMarkerSize = 1f;
				break;
		}
		Reset();
		master.ShowCountdown(gameObject);
	}
	
	void Reset() {
		randomMarkersShown = 0;
		hitArea.renderer.enabled = false;
		markerGhost.renderer.enabled = false;
		focusCube.renderer.enabled = false;
		crossHair.SetActive(false);
		focusCubeController.canInteract = false;
		focusCubeController.multiplier = new Vector3(0, 12.5f, 0);
		focusCubeController.holdLocation = master.screenCentre;
		focusCubeController.holdDistance = 0.5f;
		focusCubeController.HoldObject(new Touch());
	}
	
	public void CountdownComplete() {
		running = true;
		StartGameTimer();
	}
	
	void Update() {
		if (doUpdate && running) {
			switch (gamePhase) {
				case GamePhase.Randomise:
					//do a randomisation and display for time
					if (randomMarkersShown == 5) {
						gamePhase = GamePhase.Confuse;
					}
					else {
						gamePhase = GamePhase.Randomising;
						// The count is still 4 just before the fifth marker is created. So only
						// that last marker, whose spot is later checked, stays 3 s instead of 1 s.
						if (randomMarkersShown == 4) markerDisplayTime = 3f;
						RandomiseMarker();
					}
					break;
				case GamePhase.Randomising:
					//this state just means that the method was called
					break;
				case GamePhase.Confuse:
					
					//prepare for the final marker
					master.floorController.switchMode(1);
					// crSwitchPhase moves to Place after 3 s; PlayAnim is a waiting phase until
					// then.
					StartCoroutine(crSwitchPhase());
					gamePhase = GamePhase.PlayAnim;
					break;
				case GamePhase.Place:
					master.floorController.switchMode(0);
					master.playerController.moveTouchPad.Enable();
					//make the ghost collider visible
					markerGhost.renderer.enabled = true;
					focusCube.renderer.enabled = true;
					crossHair.SetActive(true);
					focusCubeController.canInteract = true;
					gamePhase = GamePhase.Placing;
					break;
				case GamePhase.Placing:
					//place cube
					break;
				case GamePhase.ShowPosition:
					focusCubeController.canInteract = false;
					markerGhost.renderer.enabled = false;
					crossHair.SetActive(false);
					ShowCorrectZone();
					gamePhase = GamePhase.ShowingPosition;
					break;
				case GamePhase.ShowingPosition:
					// Keeps the main camera pointed at the remembered spot while the reveal plays.
					Camera.main.transform.LookAt(lastMarkerLocation, Vector3.up);
					break;
				case GamePhase.CheckPosition:
					CheckPosition();
					break;
				case GamePhase.End:
					break;
			}
		}
	}
	
	IEnumerator crSwitchPhase() {
		yield return new WaitForSeconds(3);
		gamePhase = GamePhase.Place;
		
	}
	
	void RandomiseMarker() {
		randomMarkersShown += 1;
		jitterAmount = new Vector2(Random.Range(-jitter.x, jitter.x), Random.Range(-jitter.y, jitter.y));
		// Redraws while the offset lands in the corner with x below -0.5 and y above 0.5, so that
		// corner is never used. Example: jitter (0.3, -0.2) gives x 0.4 and z -0.3.
		while (jitterAmount.x < -0.5f && jitterAmount.y > 0.5f) {
			jitterAmount = new Vector2(Random.Range(-jitter.x, jitter.x), Random.Range(-jitter.y, jitter.y));
		}
		float x = gridOffset.x + jitterAmount.x;
		float z = gridOffset.y + jitterAmount.y;
		
		Vector3 t = new Vector3(x, 0.612f, z - timeBarGap);
		lastMarkerLocation = t;
		marker = (GameObject)Instantiate(markerPrefab, t, Quaternion.identity);
		
		markerController = (FocusMarkerController)marker.GetComponent("FocusMarkerController");
		markerController.minMarkerSize = minMarkerSize;
		markerController.maxMarkerSize = maxMarkerSize;
		
		ShowMarker();
	}
	void ShowCorrectZone() {
		StartCoroutine(crShowCorrectZone());
	}
	IEnumerator crShowCorrectZone() {
		yield return new WaitForSeconds(2);
		//focus pop
		PlayHit(sfx[3]);
		marker = (GameObject)Instantiate(markerPrefab, lastMarkerLocation, Quaternion.identity);
		
		markerController = (FocusMarkerController)marker.GetComponent("FocusMarkerController");
		markerController.minMarkerSize = minMarkerSize * 2;
		iTween.scaleDefaultTransition = iTween.EasingType.linear;
		iTween.scaleTo(marker, 4.0f, 0f, new Vector3(minMarkerSize, 1f, minMarkerSize), null, "EndShowCorrectZone", null, gameObject, iTween.LoopType.none);
	}
	void EndShowCorrectZone() {
		gamePhase = GamePhase.CheckPosition;
	}
	
	void ShowMarker() {
		PlayHit(sfx[1]);
		// Hiding is chained directly. MarkerAnimEndIn waits markerDisplayTime, then
		// MarkerAnimEndOut destroys the marker and returns to Randomise, which creates the next
		// one.
		MarkerAnimEndIn();
	}
	void HideMarker() {
		MarkerAnimEndOut();
	}
	IEnumerator crDelayHideMarker() {
		yield return new WaitForSeconds(markerDisplayTime);
		HideMarker();
	}
	
	public void MarkerAnimEndIn() {
		StartCoroutine(crDelayHideMarker());
	}
	public void MarkerAnimEndOut() {
		Destroy(marker);
		gamePhase = GamePhase.Randomise;
	}
	
	public void TriggerThrow() {
		if (!placed){
			PlayHit(sfx[2]);
			placed = true;
			gamePhase = GamePhase.ShowPosition;
			focusCubeController.canInteract = false;
		}
	}
	void CheckPosition() {
		StartCoroutine(crCheckPosition());
	}
	IEnumerator crCheckPosition() {
		// Set before the wait so that Update, which would otherwise see CheckPosition on every
		// frame, does not start this coroutine again.
		gamePhase = GamePhase.End;
		yield return new WaitForSeconds(1);
		float errorMargin = 0.8f;
		// The target box is the marker's width less 80% of the cube's width; for example, marker 2
		// and cube 0.5 give 1.6. The box is raised by half its size so its base sits at the
		// marker's height.
		float boundsSize = marker.renderer.bounds.size.x - (focusCube.renderer.bounds.size.x * errorMargin);
		Bounds target = new Bounds(lastMarkerLocation + (Vector3.up * (boundsSize / 2)), new Vector3(boundsSize, boundsSize, boundsSize));
		if (target.Contains(focusCube.renderer.bounds.center)) {
			//success
			//calc accuracy
			Vector3 targetFlat = Vector3.Scale(target.center, new Vector3(1, 0, 1));
			Vector3 itemFlat = Vector3.Scale(focusCube.transform.position, new Vector3(1, 0, 1));
			float distance = Vector3.Distance(targetFlat, itemFlat);
			
			// Only horizontal distance counts, since both points have y zeroed: 0.25 units off
			// gives an accuracy of 75.
			SetAccuracy((1f - distance) * 100f);
			GameSuccess();
		}
		else {
			GameFail();
		}
	}
	void GameSuccess() {
		doUpdate = false;
		// marker here is the reveal marker created in crShowCorrectZone, since each earlier marker
		// was destroyed after display.
		marker.renderer.enabled = false;
		EndGame(true);
	}
	void GameFail() {
		doUpdate = false;
		marker.renderer.enabled = false;
		EndGame(false);
	}
}
