using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Pathfinder.
/// 
/// A path of floor tiles is shown one tile after another, then hidden; the player walks it from
/// memory by touching the next tile each time.
/// </summary>
public class Pathfinder : Game {
	/// <summary>
	/// Start shows the countdown once, Countdown waits for CountdownComplete, CountdownComplete
	/// starts the showing of the path, ShowPath waits for it, Running takes the touches, End idles.
	/// </summary>
	enum State {Start, Countdown, CountdownComplete, ShowPath, Running, End};
	
	public GameObject timerObject;
	public GameObject[] tiles; // the floor grid, row after row, each tile with a PathfinderTouch
	public int gridWidth = 5; // tiles in a row
	public Color tileColour = Color.white;
	public Color pathColour = new Color(0f, 0.5f, 1f);
	public List<GameObject> path = new List<GameObject>(); // the tiles to walk, in order
	
	// set by PathfinderTouch on every frame a finger is on a tile
	public bool touched;
	public Vector3 touchPos;
	public GameObject moveHere;
	
	private TimerBarController timerController;
	private State state;
	private int pathLength;
	private float duration;
	private float showStep = 0.5f; // each tile of the path is lit this long before the next
	private int step; // the place on the path the player stands on
	
	void Start() {
		gameName = GameInfo.GameId.Pathfinder;
		if (master != null) master.InitialiseGame();
		InitialiseGame();
	}
	
	void Update() {
		// A touch counts only on the frame it arrives; touches during the countdown and the
		// showing of the path are dropped.
		bool touchedNow = touched;
		touched = false;
		
		switch (state) {
			case State.Start:
				if (master != null) master.ShowCountdown(gameObject);
				state = State.Countdown;
				break;
			case State.Countdown:
				//wait for signal to start game from master script
				break;
			case State.CountdownComplete:
				state = State.ShowPath;
				StartCoroutine(crShowPath());
				break;
			case State.ShowPath:
				break;
			case State.Running:
				if (timerController.expired) {
					GameFail();
				}
				else if (touchedNow) {
					CheckTouch();
				}
				break;
			case State.End:
				break;
		}
	}
	
	public void InitialiseGame() {
		state = State.Start;
		timerController = (TimerBarController)timerObject.GetComponent(typeof(TimerBarController));
		touched = false;
		step = 0;
		switch (level) {
			case 1:
				pathLength = 5;
				duration = 10f;
				break;
			case 2:
				pathLength = 7;
				duration = 10f;
				break;
			case 3:
				pathLength = 9;
				duration = 10f;
				break;
		}
		foreach (GameObject tile in tiles) {
			ColourTile(tile, tileColour);
		}
		MakePath();
		// The player starts on the first tile of the path.
		MovePlayer(path[0].transform.position);
	}
	
	public void CountdownComplete() {//called from the master script
		if (state == State.Countdown) {
			state = State.CountdownComplete;
		}
	}
	
	/// <summary>
	/// The path starts on a random tile of the first row and each step goes to the tile left, right
	/// or ahead that it has not yet crossed, so every tile is next to the one before. A walk that
	/// runs into a corner of the last row before it is long enough is walked again.
	/// </summary>
	void MakePath() {
		int length = Mathf.Clamp(pathLength, 1, tiles.Length);
		int rows = tiles.Length / gridWidth;
		int tries = 0;
		do {
			path.Clear();
			int column = Random.Range(0, gridWidth);
			int row = 0;
			path.Add(tiles[column]);
			while (path.Count < length) {
				List<int> moves = new List<int>();
				if (column > 0 && !path.Contains(tiles[row * gridWidth + column - 1])) moves.Add(-1);
				if (column < gridWidth - 1 && !path.Contains(tiles[row * gridWidth + column + 1])) moves.Add(1);
				if (row < rows - 1) moves.Add(0);
				if (moves.Count == 0) break;
				int move = moves[Random.Range(0, moves.Count)];
				if (move == 0) {
					row ++;
				}
				else {
					column += move;
				}
				path.Add(tiles[row * gridWidth + column]);
			}
			tries ++;
		} while (path.Count < length && tries < 50);
	}
	
	IEnumerator crShowPath() {
		foreach (GameObject tile in path) {
			ColourTile(tile, pathColour);
			yield return new WaitForSeconds(showStep);
		}
		yield return new WaitForSeconds(1.0f);
		foreach (GameObject tile in path) {
			ColourTile(tile, tileColour);
		}
		ColourTile(path[0], pathColour);
		
		StartGameTimer();
		timerController.duration = duration;
		timerController.reverse = true;
		timerController.ResetTimer();
		timerController.StartTimer();
		PlayBedLoop(sfx[0]);
		state = State.Running;
	}
	
	/// <summary>
	/// The tile the player stands on is ignored, since a held finger keeps touching it; the next
	/// tile of the path moves the player there; any other tile fails.
	/// </summary>
	void CheckTouch() {
		if (moveHere == path[step]) return;
		
		if (moveHere == path[step + 1]) {
			step ++;
			PlayHit(sfx[1]);
			ColourTile(moveHere, pathColour);
			MovePlayer(touchPos);
			if (step == path.Count - 1) {
				GameSuccess();
			}
		}
		else {
			ColourTile(moveHere, Color.red);
			GameFail();
		}
	}
	
	void MovePlayer(Vector3 position) {
		player.transform.position = new Vector3(position.x, player.transform.position.y, position.z);
	}
	
	void ColourTile(GameObject tile, Color colour) {
		if (tile.renderer != null) tile.renderer.material.color = colour;
	}
	
	void GameSuccess() {
		state = State.End;
		timerController.PauseTimer();
		StopSound();
		SetAccuracy(100);
		PedestalColour("green");
		EndGame(true, 1.0f);
	}
	
	void GameFail() {
		state = State.End;
		timerController.PauseTimer();
		StopSound();
		// The share of the path walked: the start tile counts for nothing, e.g. 3 steps of a path
		// of 7 tiles give 50.
		SetAccuracy(master.ToPercent(path.Count - 1, step));
		PedestalColour("red");
		EndGame(false, 1.0f);
	}
}
