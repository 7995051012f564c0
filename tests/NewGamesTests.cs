/*
 * Each test builds a scene for one of three games, plays it from the start with simulated touches,
 * joystick pushes or trigger messages, and checks the Score or the state of the game's objects. A
 * Play helper for each game sets up the scene in practice mode, steps through the opening phases
 * and asserts each one, and returns the game ready for its win or fail test. Where no physics
 * moves a body, the helper or test places it where it would end up.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The three games written anew (Multisphere, Pathfinder, Navigate), played from their start.</summary>
public class NewGamesTests
{
	// A ball as the editor builds it: sphere, body and a "Hit area" child with a box.
	static GameObject Ball(int i, Vector3 position)
	{
		var ball = new GameObject("Ball " + i);
		// While inactive, added components don't start, so the MultisphereBall starts only once
		// its hit area child, collider and body exist.
		ball.SetActive(false);
		ball.transform.position = position;
		ball.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
		var area = new GameObject("Hit area");
		area.transform.parent = ball.transform;
		area.transform.localPosition = Vector3.zero;
		((BoxCollider)area.AddComponent(typeof(BoxCollider))).size = new Vector3(2, 2, 2);
		ball.AddComponent(typeof(SphereCollider));
		ball.AddComponent(typeof(Rigidbody));
		ball.AddComponent(typeof(MultisphereBall));
		ball.SetActive(true);
		return ball;
	}

	// Practice (level 2: four balls, 14 s): five balls lie in the tube, a finger drags the tube up
	// off them, the countdown runs, and the balls lie where they rolled out (no physics here).
	static Multisphere PlayMultisphere(Stage stage, out GameObject tube, out GameObject[] balls)
	{
		stage.StartMaster(Master.PlayMode.Practice);
		stage.GameScene();
		GameObject t = tube = Stage.Box("Tube", new Vector3(0, 0.5f, 0), new Vector3(1, 1, 1), typeof(MultisphereTube));
		var b = balls = new GameObject[5];
		// The five balls sit 0.15 apart, from x -0.3 to 0.3, inside the tube.
		for (int i = 0; i < 5; i++) b[i] = Ball(i, new Vector3(-0.3f + 0.15f * i, 0.3f, 0));
		Multisphere game = stage.Game<Multisphere>(g => { g.tube = t; g.balls = b; g.timerObject = Stage.Shape("Timer bar", typeof(TimerBarController)); });

		Vector2 p = stage.ScreenPoint(tube.transform.position);
		stage.Touch(p, TouchPhase.Began);
		// The first touch on the tube starts the drop phase.
		Assert.Equal(Multisphere.GamePhase.Drop, game.gamePhase);
		for (int i = 0; i < 3; i++)
		{
			p.y += 100;
			// Three moves of 100 pixels each drag the tube up by 300 pixels in total.
			stage.Touch(p, TouchPhase.Moved, 0, new Vector2(0, 100));
		}
		stage.Touch(p, TouchPhase.Ended);
		// Lifting the finger starts the countdown, and the fifth ball is hidden because level 2
		// uses four balls.
		Assert.Equal(Multisphere.GamePhase.CountDown, game.gamePhase);
		Assert.False(balls[4].activeSelf);
		stage.Countdown();
		Assert.Equal(Multisphere.GamePhase.Collect, game.gamePhase);
		// After the countdown the tube is back at its first height of 0.5.
		Assert.Equal(0.5f, tube.transform.position.y, 3);
		float[] xs = { -2.1f, -1.3f, 1.3f, 2.1f };
		// The four balls in play are set out at x ±1.3 and ±2.1.
		for (int i = 0; i < 4; i++) balls[i].transform.position = new Vector3(xs[i], 0.7f, 0);
		return game;
	}

	static void Collect(Stage stage, GameObject ball, GameObject tube)
	{
		stage.Tap(ball);
		// A tap on the ball picks it up and a tap on the tube puts it in; each step is checked
		// through the held flag.
		Assert.True(((MultisphereBall)ball.GetComponent(typeof(MultisphereBall))).held);
		stage.Tap(tube);
		Assert.False(((MultisphereBall)ball.GetComponent(typeof(MultisphereBall))).held);
	}

	[Fact]
	public void MultisphereTubeLiftedThenEveryBallPickedAndCollectedWins()
	{
		using (var stage = new Stage())
		{
			GameObject tube;
			GameObject[] balls;
			PlayMultisphere(stage, out tube, out balls);
			// Picking another ball drops the one held; it falls back to the floor (put there: the stand-in has no gravity).
			Vector3 floor = balls[0].transform.position;
			stage.Tap(balls[0]);
			stage.Tap(balls[1]);
			Assert.False(((MultisphereBall)balls[0].GetComponent(typeof(MultisphereBall))).held);
			balls[0].transform.position = floor;
			stage.Tap(tube);
			Assert.False(((MultisphereBall)balls[1].GetComponent(typeof(MultisphereBall))).held);
			// Ball 1 is already in the tube, so collecting 0, 2 and 3 completes all four.
			foreach (int i in new[] { 0, 2, 3 }) Collect(stage, balls[i], tube);

			Score score = stage.Result();
			Assert.True(score.success);
			Assert.Equal(GameInfo.GameId.Multisphere, score.gameId);
			Assert.Equal(100f, score.accuracy);
			Assert.Equal(2, score.level);
		}
	}

	[Fact]
	public void MultisphereTimeRunningOutFailsWithTheShareCollected()
	{
		using (var stage = new Stage())
		{
			GameObject tube;
			GameObject[] balls;
			PlayMultisphere(stage, out tube, out balls);
			Collect(stage, balls[2], tube);
			// 13 s plus the time already spent stays under the 14 s limit, so no score is set yet.
			stage.Run(13);
			Assert.Null(stage.master.currentScore);

			Score score = stage.Result();
			Assert.False(score.success);
			// One ball of four gives 25%.
			Assert.Equal(25f, score.accuracy, 3);
			Assert.InRange(score.time, 13.5f, 15f);
		}
	}

	// Practice (level 2: a path of 7 tiles): a 5 x 5 floor of tiles, countdown, the path shown.
	static Pathfinder PlayPathfinder(Stage stage, out GameObject[] tiles)
	{
		stage.StartMaster(Master.PlayMode.Practice);
		stage.GameScene();
		var t = tiles = new GameObject[25];
		for (int i = 0; i < 25; i++)
			t[i] = Stage.Box("Tile " + i, new Vector3((i % 5 - 2) * 1.1f, 0, 1 + i / 5 * 1.1f), new Vector3(1, 0.02f, 1), typeof(PathfinderTouch));
		Pathfinder game = stage.Game<Pathfinder>(g => { g.tiles = t; g.timerObject = Stage.Shape("Timer bar", typeof(TimerBarController)); });
		stage.Countdown();
		// The run lasts 7 × 0.5 + 1.1 = 4.6 s, after which the full path must be known.
		stage.Run(7 * 0.5f + 1.1f);
		Assert.Equal(7, game.path.Count);
		for (int i = 1; i < 7; i++)
		{
			Vector3 a = game.path[i - 1].transform.position, b = game.path[i].transform.position;
			// Neighbouring path tiles must be exactly 1.1 apart, so each step is to a tile beside
			// it, never diagonal.
			Assert.Equal(1.1f, Vector3.Distance(a, b), 3);
		}
		// The last tile of the path is white once the path has been shown.
		Assert.Equal(Color.white, game.path[6].renderer.material.color);
		return game;
	}

	[Fact]
	public void PathfinderPathWalkedByTouchesInOrderWins()
	{
		using (var stage = new Stage())
		{
			GameObject[] tiles;
			Pathfinder game = PlayPathfinder(stage, out tiles);
			GameObject player = GameObject.Find("Player");
			// The walk starts at path index 1; after each tap the player must stand on that tile
			// in x and z.
			for (int i = 1; i < 7; i++)
			{
				stage.Tap(game.path[i]);
				Vector3 at = player.transform.position, tile = game.path[i].transform.position;
				Assert.Equal(tile.x, at.x, 3);
				Assert.Equal(tile.z, at.z, 3);
			}

			Score score = stage.Result();
			Assert.True(score.success);
			Assert.Equal(GameInfo.GameId.Pathfinder, score.gameId);
			Assert.Equal(100f, score.accuracy);
		}
	}

	[Fact]
	public void PathfinderTileOffThePathFails()
	{
		using (var stage = new Stage())
		{
			GameObject[] tiles;
			Pathfinder game = PlayPathfinder(stage, out tiles);
			stage.Tap(game.path[1]);
			// The first tile that is not on the path is taken as the wrong step.
			GameObject off = new List<GameObject>(tiles).Find(x => !game.path.Contains(x));
			stage.Tap(off);
			Assert.Equal(Color.red, off.renderer.material.color);

			Score score = stage.Result();
			Assert.False(score.success);
			// One correct step of six gives about 16.67%.
			Assert.Equal(100f / 6, score.accuracy, 3);
		}
	}

	// Practice: a rod on its hinge with its shadow, and the finish that reports the player.
	static Navigate PlayNavigate(Stage stage, out NavigateRod rod, out GameObject finish)
	{
		stage.StartMaster(Master.PlayMode.Practice);
		// Walking is turned off for the scene, so only the game decides when the player may move.
		stage.GameScene().disableWalk = true;
		var holder = new GameObject("Rod holder");
		// The holder stays inactive until hinge and rod are set, so NavigateRod starts only with
		// both fields assigned.
		holder.SetActive(false);
		var r = rod = (NavigateRod)holder.AddComponent(typeof(NavigateRod));
		rod.hinge = new GameObject("Hinge");
		rod.rod = new GameObject("Rod");
		var shadow = new GameObject("Rod shadow");
		shadow.transform.parent = rod.rod.transform;
		shadow.SetActive(false);
		holder.SetActive(true);
		GameObject f = finish = Stage.Box("Finish", new Vector3(0, 0, 20), new Vector3(4, 2, 1), typeof(TargetController));
		finish.collider.isTrigger = true;
		((TargetController)finish.GetComponent(typeof(TargetController))).otherName = "Player";
		Navigate game = stage.Game<Navigate>(g => { g.rod = r; g.target = f; g.timerObject = Stage.Shape("Timer bar", typeof(TimerBarController)); });
		// the joystick pushed through the countdown does not walk
		stage.Push(4.5f);
		// After the countdown the rod's shadow is shown and the player is still at the origin.
		Assert.True(shadow.activeSelf);
		Assert.Equal(Vector3.zero, GameObject.Find("Player").transform.position);
		return game;
	}

	[Fact]
	public void NavigateFinishReachedAfterTheCountdownWins()
	{
		using (var stage = new Stage())
		{
			NavigateRod rod;
			GameObject finish;
			PlayNavigate(stage, out rod, out finish);
			stage.Push(2);
			// Two seconds of pushing after the countdown must move the player forward in z.
			Assert.True(GameObject.Find("Player").transform.position.z > 0.1f);
			// The finish is sent the player's collider as if the player had entered it.
			finish.SendMessage("OnTriggerEnter", GameObject.Find("Player").collider);

			Score score = stage.Result();
			Assert.True(score.success);
			Assert.Equal(GameInfo.GameId.Navigate, score.gameId);
			Assert.InRange(score.time, 1.9f, 3.5f);
		}
	}

	[Fact]
	public void NavigateRodTiltedPastTenDegreesFailsButFiveToTheNegativeSideDoesNot()
	{
		using (var stage = new Stage())
		{
			NavigateRod rod;
			GameObject finish;
			PlayNavigate(stage, out rod, out finish);
			// A tilt of 5° to the negative side on two axes must not end the game within a second.
			rod.rod.transform.localRotation = Quaternion.Euler(-5, 0, -5);
			stage.Run(1);
			Assert.True(rod.hinge.activeSelf);
			Assert.Null(stage.master.currentScore);

			// A 15° tilt around z drops the rod: the hinge and the shadow are hidden, and the game
			// fails.
			rod.rod.transform.localRotation = Quaternion.Euler(0, 0, -15);
			stage.Step();
			Assert.False(rod.hinge.activeSelf);
			Assert.False(rod.rod.transform.FindChild("Rod shadow").gameObject.activeSelf);
			Score score = stage.Result();
			Assert.False(score.success);
			Assert.Equal(GameInfo.GameId.Navigate, score.gameId);
		}
	}
}
