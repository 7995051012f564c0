using System;
using UnityEngine;
using Xunit;

// Games, first half (issue 15): Balance, Cylinder, Descent, DropZone, Focus, Quantity and Revolution,
// each played from its start to the score Master receives, then the faults its rule rests on.
public class GamesATests
{
	// Master (practice, profile 1) and what every game's scene holds.
	static PlayerController Scene(Stage stage)
	{
		stage.StartMaster(Master.PlayMode.Practice);
		return stage.GameScene();
	}

	// The main camera is the player's camera pivot, so tilt and wobble turn the view.
	static void Mount(Stage stage, PlayerController player, float height)
	{
		Transform cam = stage.camera.transform;
		cam.parent = player.transform;
		cam.localPosition = new Vector3(0, height, 0);
		cam.localRotation = Quaternion.identity;
		player.cameraPivot = cam;
	}

	static GameObject Prefab(Type controller)
	{
		GameObject marker = Engine.Prefab("Marker");
		marker.AddComponent(typeof(MeshRenderer));
		marker.AddComponent(controller);
		return marker;
	}

	static GameObject Ball()
	{
		GameObject ball = Stage.Make("Ball", typeof(SphereCollider), typeof(Rigidbody), typeof(MeshRenderer), typeof(BallControlFlick));
		ball.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		return ball;
	}

	// A trigger out of the view that reports the ball to the game with the given message.
	static GameObject Trigger(string name, string message)
	{
		GameObject go = Stage.Box(name, new Vector3(0, -5, 0), Vector3.one, typeof(TargetController));
		go.collider.isTrigger = true;
		((TargetController)go.GetComponent(typeof(TargetController))).message = message;
		return go;
	}

	// Floor and walls, each piece reporting the ball as FloorWallHit.
	static GameObject Walls()
	{
		var go = new GameObject("Floor and walls");
		go.SetActive(false);
		var walls = (WallAndFloorCollider)go.AddComponent(typeof(WallAndFloorCollider));
		walls.message = "FloorWallHit";
		walls.colliders = new[] { Stage.Box("Ground", new Vector3(0, -6, 0), new Vector3(9, 1, 9), typeof(WallAndFloorComponent)),
			Stage.Box("Wall", new Vector3(0, -6, 5), new Vector3(9, 9, 1), typeof(WallAndFloorComponent)) };
		go.SetActive(true);
		return go;
	}

	// What the physics engine tells a trigger and a wall piece when the ball reaches them.
	static void Enter(GameObject trigger, GameObject ball) { trigger.SendMessage("OnTriggerEnter", ball.collider); }
	static void Hit(GameObject ball) { GameObject.Find("Wall").SendMessage("OnCollisionEnter", new Collision { collider = ball.collider }); }

	// ---- Balance

	// Tilts the phone against the drift each frame, holding the view at the pitch, until the game ends.
	static void Hold(Stage stage, PlayerController player, float pitch, float seconds = 60)
	{
		for (float t = 0; t < seconds && stage.master.currentScore == null; t += Stage.Frame)
		{
			Engine.acceleration = new Vector3(0, 0, (player.wobble.y - pitch) / 80);
			stage.Step();
		}
	}

	static Balance BalanceScene(Stage stage, out PlayerController player)
	{
		player = Scene(stage);
		Mount(stage, player, 1);
		var timers = new GameObject[4];
		for (int i = 0; i < 4; i++) timers[i] = Stage.Make("Timer", typeof(MeshRenderer), typeof(TimerBarController));
		return stage.Game<Balance>(g => g.timerObject = timers);
	}

	[Fact]
	public void BalanceHeldInRangeFor20SecondsWins()
	{
		using (var stage = new Stage())
		{
			PlayerController player;
			BalanceScene(stage, out player);
			Hold(stage, player, 40);
			Score score = stage.Result();

			Assert.Equal(GameInfo.GameId.Balance, score.gameId);
			Assert.True(score.success);
			Assert.InRange(score.time, 20.4f, 20.7f);	// 20 s, then 0.5 s
			Assert.InRange(score.accuracy, 50f, 56f);	// 100 * (90 - largest pitch) / 90
		}
	}

	[Theory]
	[InlineData(-1f)]	// looking down past 70 degrees
	[InlineData(0.3f)]	// tipped back past 35 degrees
	public void BalanceLeavingTheRangeFails(float accelerationZ)
	{
		using (var stage = new Stage())
		{
			PlayerController player;
			Balance game = BalanceScene(stage, out player);
			Hold(stage, player, 40, 10);
			float tipped = Time.time - game.gameStartTime;
			Engine.acceleration = new Vector3(0, 0, accelerationZ);
			Score score = stage.Result();

			Assert.False(score.success);
			Assert.InRange(score.time - tipped, 1f, 2f);	// the view turns past the limit, then 1 s
		}
	}

	// ---- the thrown ball

	// The scene with the game, its fields set; after the wait a touch on the held ball (TouchController's
	// ray reaches it) throws it, and half a second of flight follows. Returns the game time of the throw.
	static float Throw<T>(Stage stage, float wait, Action<T> fields, out T game) where T : Game
	{
		Scene(stage);
		game = stage.Game<T>(fields);
		stage.Run(wait);
		GameObject ball = GameObject.Find("Ball");
		stage.Tap(ball);
		Assert.False(((BallControlFlick)ball.GetComponent(typeof(BallControlFlick))).held);
		float thrown = Time.time - Stage.Frame - game.gameStartTime;
		stage.Run(0.5f);
		return thrown;
	}

	static readonly Action<Cylinder> cylinder = g => {
		g.ball = Ball(); g.tube = new GameObject("Tube");
		g.target = Trigger("Target", "TriggerTarget"); g.floor = Trigger("Floor trigger", "TriggerFloor");
	};

	[Fact]
	public void CylinderBallTouchedOntoTheFloorThenIntoTheTargetWins()
	{
		using (var stage = new Stage())
		{
			Cylinder game;
			float thrown = Throw(stage, 2.5f, cylinder, out game);
			Enter(game.floor, game.ball);
			Enter(game.target, game.ball);
			Score score = stage.Result();

			Assert.True(score.success);
			Assert.InRange(score.time - thrown, 0.5f, 0.6f);
		}
	}

	[Theory]
	[InlineData("target before floor", 0.5f)]
	[InlineData("no trigger", 2f)]
	public void CylinderTargetBeforeTheFloorOrNothingFails(string fault, float after)
	{
		using (var stage = new Stage())
		{
			Cylinder game;
			float thrown = Throw(stage, 2.5f, cylinder, out game);
			if (fault == "target before floor") { Enter(game.target, game.ball); Enter(game.floor, game.ball); }
			Score score = stage.Result();

			Assert.False(score.success);
			Assert.InRange(score.time - thrown, after - 0.05f, after + 0.1f);
		}
	}

	static readonly Action<Descent> descent = g => {
		Stage.Make("Camera2", typeof(Camera));
		g.ball = Ball(); g.tube = new GameObject("Tube"); g.floorAndWalls = Walls();
		g.target = Trigger("Target", "TriggerTarget"); g.tube1 = Trigger("Tube1", "TriggerTube1"); g.tube2 = Trigger("Tube2", "TriggerTube2");
	};

	[Fact]
	public void DescentThrowThroughBothRingsIntoTheTargetWins()
	{
		using (var stage = new Stage())
		{
			Descent game;
			float thrown = Throw(stage, 2.5f, descent, out game);
			Enter(game.tube1, game.ball);
			Enter(game.tube2, game.ball);
			Enter(game.target, game.ball);
			Score score = stage.Result();

			Assert.True(score.success);
			Assert.InRange(score.time - thrown, 0.5f, 0.6f);
		}
	}

	[Theory]
	[InlineData("one ring", 0.5f)]
	[InlineData("wall", 0.5f)]
	[InlineData("no trigger", 2.5f)]
	public void DescentMissedRingWallOrNothingFails(string fault, float after)
	{
		using (var stage = new Stage())
		{
			Descent game;
			float thrown = Throw(stage, 2.5f, descent, out game);
			Enter(game.tube1, game.ball);
			if (fault == "one ring") Enter(game.target, game.ball);
			if (fault == "wall") { Hit(game.ball); Enter(game.tube2, game.ball); Enter(game.target, game.ball); }
			Score score = stage.Result();

			Assert.False(score.success);
			Assert.InRange(score.time - thrown, after - 0.05f, after + 0.1f);
		}
	}

	// The ball drops at a touch once the 2 s fly-by of the side camera is over.
	static readonly Action<DropZone> dropZone = g => {
		Stage.Make("Camera2", typeof(Camera));
		g.ball = Ball(); g.tube = new GameObject("Tube"); g.target = Trigger("Target", "TriggerTarget");
		((BallControlFlick)g.ball.GetComponent(typeof(BallControlFlick))).mode = BallMode.touchToThrow;
	};

	[Fact]
	public void DropZoneBallTappedIntoTheTargetWins()
	{
		using (var stage = new Stage())
		{
			DropZone game;
			float thrown = Throw(stage, 3f, dropZone, out game);
			Enter(game.target, game.ball);
			Score score = stage.Result();

			Assert.True(score.success);
			Assert.InRange(score.time - thrown, 0.5f, 0.6f);
		}
	}

	[Fact]
	public void DropZoneBallMissingTheTargetFailsAfterOneSecond()
	{
		using (var stage = new Stage())
		{
			DropZone game;
			float thrown = Throw(stage, 3f, dropZone, out game);
			Score score = stage.Result();

			Assert.False(score.success);
			Assert.InRange(score.time - thrown, 0.95f, 1.1f);
		}
	}

	// Thrown after the countdown (4.5 s).
	static readonly Action<Revolution> revolution = g => {
		g.rotator = new GameObject("Rotator"); g.ball = Ball(); g.tube = new GameObject("Tube");
		g.target = Trigger("Target", "TriggerTarget"); g.floorAndWalls = Walls();
	};

	[Fact]
	public void RevolutionThrowIntoTheTargetWins()
	{
		using (var stage = new Stage())
		{
			Revolution game;
			float thrown = Throw(stage, 4.5f, revolution, out game);
			Enter(game.target, game.ball);
			Score score = stage.Result();

			Assert.True(score.success);
			Assert.InRange(score.time - thrown, 0.5f, 0.6f);
		}
	}

	[Theory]
	[InlineData("wall", 0.5f)]
	[InlineData("no trigger", 2f)]
	public void RevolutionWallHitOrNothingFails(string fault, float after)
	{
		using (var stage = new Stage())
		{
			Revolution game;
			float thrown = Throw(stage, 4.5f, revolution, out game);
			if (fault == "wall") { Hit(game.ball); Enter(game.target, game.ball); }
			Score score = stage.Result();

			Assert.False(score.success);
			Assert.InRange(score.time - thrown, after - 0.05f, after + 0.1f);
		}
	}

	// ---- Quantity

	// Timer bar and marker prefab; returns the number of markers shown, once the keyboard is open.
	static int QuantityScene(Stage stage, out Quantity game)
	{
		Scene(stage);
		GameObject marker = Prefab(typeof(MarkerController));
		GameObject timer = Stage.Make("Timer", typeof(MeshRenderer), typeof(TimerBarController));
		Quantity g = game = stage.Game<Quantity>(q => { q.markerPrefab = marker; q.timerObject = timer; });
		stage.Countdown();
		Func<int> shown = () => UnityEngine.Object.FindObjectsOfType(typeof(MarkerController)).Length;
		stage.RunUntil(() => shown() > 0);
		int count = shown();
		stage.RunUntil(() => g.keyboard != null);	// the markers hide after 12 s
		return count;
	}

	static void Type(Stage stage, string text)
	{
		TouchScreenKeyboard.last.text = text;
		TouchScreenKeyboard.last.done = true;
		stage.Step();
	}

	[Fact]
	public void QuantityCountOfMarkersTypedWins()
	{
		using (var stage = new Stage())
		{
			Quantity game;
			int shown = QuantityScene(stage, out game);
			Type(stage, shown.ToString());
			Score score = stage.Result();

			Assert.Equal(GameInfo.GameId.Quantity, score.gameId);
			Assert.InRange(shown, 16, 24);
			Assert.True(score.success);
			Assert.Equal(100f, score.accuracy);
			Assert.InRange(score.time, 12.25f, 12.4f);	// the markers' 12 s, the keyboard, the answer
		}
	}

	[Fact]
	public void QuantityOneCharacterIsAskedAgainAndAWrongCountFails()
	{
		using (var stage = new Stage())
		{
			Quantity game;
			int shown = QuantityScene(stage, out game);
			TouchScreenKeyboard first = TouchScreenKeyboard.last;
			Type(stage, "7");
			stage.Run(1);
			Assert.Null(stage.master.currentScore);
			Assert.NotSame(first, game.keyboard);

			Type(stage, (shown + 1).ToString());
			Score score = stage.Result();
			Assert.False(score.success);
			Assert.Equal(0f, score.accuracy);
		}
	}

	// ---- Focus

	// The player stands back from the markers looking down (the phone flat), walks at the speeds its
	// prefab sets, once the game lets it; the cube is held before the view.
	static Focus FocusScene(Stage stage)
	{
		PlayerController player = Scene(stage);
		Mount(stage, player, 0.5f);
		player.transform.position = new Vector3(0, 1, -3);
		player.disableWalk = true;
		player.forwardSpeed = player.backwardSpeed = player.sidestepSpeed = 4;
		GameObject marker = Prefab(typeof(FocusMarkerController));
		GameObject cube = Stage.Box("Focus cube", Vector3.zero, Vector3.one, typeof(Rigidbody), typeof(BallControlFlick));
		cube.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
		return stage.Game<Focus>(g => {
			g.markerPrefab = marker; g.focusCube = cube; g.crossHair = new GameObject("Cross hair");
			g.markerGhost = Stage.Make("Ghost", typeof(MeshRenderer)); g.hitArea = Stage.Make("Hit area", typeof(MeshRenderer));
		});
	}

	// Watches the countdown and the five markers (the first comes within 4.5 s) until the cube may be
	// placed; returns where the last one stood.
	static Vector3 Watch(Stage stage, Focus game)
	{
		Vector3 last = Vector3.zero;
		int seen = 0;
		UnityEngine.Object shown = null;
		stage.Step();
		stage.RunUntil(() => {
			var m = (FocusMarkerController)UnityEngine.Object.FindObjectOfType(typeof(FocusMarkerController));
			if (m != null && m != shown) { shown = m; seen++; last = m.transform.position; }
			return game.focusCube.renderer.enabled;
		});
		Assert.Equal(5, seen);
		return last;
	}

	// The joystick walk: a finger on the move pad pushes toward the spot until the cube is over it.
	static void Walk(Stage stage, GameObject cube, Vector3 spot)
	{
		var pad = new Vector2(70, 70);
		TouchPhase phase = TouchPhase.Began;
		for (float t = 0; t < 20; t += Stage.Frame)
		{
			Vector3 d = spot - cube.transform.position;
			if (d.x * d.x + d.z * d.z < 0.0004f) break;
			stage.Touch(pad + new Vector2(Mathf.Clamp(d.x * 3, -1, 1), Mathf.Clamp(d.z * 3, -1, 1)) * 50, phase, 1);
			phase = TouchPhase.Moved;
		}
		stage.Touch(pad, TouchPhase.Ended, 1);
	}

	// A short flick on the cube lets it go.
	static void Drop(Stage stage, GameObject cube)
	{
		Vector2 p = stage.ScreenPoint(cube.transform.position);
		stage.Touch(p, TouchPhase.Began);
		stage.Touch(p + new Vector2(0, 5), TouchPhase.Moved, 0, new Vector2(0, 5));
		stage.Touch(p + new Vector2(0, 5), TouchPhase.Ended);
	}

	[Fact]
	public void FocusCubeDroppedInsideTheLastMarkerWins()
	{
		using (var stage = new Stage())
		{
			Focus game = FocusScene(stage);
			Vector3 last = Watch(stage, game);
			Walk(stage, game.focusCube, last);
			Drop(stage, game.focusCube);
			float dropped = Time.time - game.gameStartTime;
			Score score = stage.Result();

			Assert.Equal(GameInfo.GameId.Focus, score.gameId);
			Assert.True(score.success);
			Assert.InRange(score.accuracy, 95f, 100f);	// 100 less a point per 0.01 from the marker's centre
			Assert.InRange(score.time - dropped, 7f, 7.15f);	// 2 s, the 4 s reveal, 1 s
		}
	}

	[Fact]
	public void FocusCubeDroppedWithoutWalkingToTheMarkerFails()
	{
		using (var stage = new Stage())
		{
			Focus game = FocusScene(stage);
			Watch(stage, game);
			Drop(stage, game.focusCube);
			Score score = stage.Result();

			Assert.False(score.success);
		}
	}
}
