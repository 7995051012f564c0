using System;
using UnityEngine;
using Xunit;

// Games, first half (issue 15): Balance, Cylinder, Descent, DropZone, Focus, Quantity and Revolution,
// each played from its start to the score Master receives, then the faults its rule rests on.
public class GamesATests
{
	// The main camera is the player's camera pivot, so tilt and wobble turn the view.
	static void Mount(Stage stage, PlayerController player, float height)
	{
		Transform cam = stage.camera.transform;
		cam.parent = player.transform;
		cam.localPosition = new Vector3(0, height, 0);
		cam.localRotation = Quaternion.identity;
		player.cameraPivot = cam;
	}

	static GameObject Ball()
	{
		var ball = new GameObject("Ball");
		ball.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		ball.AddComponent(typeof(SphereCollider));
		ball.AddComponent(typeof(Rigidbody));
		ball.AddComponent(typeof(MeshRenderer));
		ball.AddComponent(typeof(BallControlFlick));
		return ball;
	}

	// A trigger below the play area that reports the ball to the game with the given message.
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
		walls.colliders = new[] {
			Stage.Box("Floor piece", new Vector3(0, -6, 0), new Vector3(10, 0.1f, 10), typeof(WallAndFloorComponent)),
			Stage.Box("Wall", new Vector3(0, -6, 5), new Vector3(10, 10, 0.1f), typeof(WallAndFloorComponent)) };
		go.SetActive(true);
		return go;
	}

	static GameObject Renders(string name, params Type[] components)
	{
		var go = new GameObject(name);
		go.AddComponent(typeof(MeshRenderer));
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	// What the physics engine tells a trigger and a wall when the ball reaches them.
	static void Enter(GameObject trigger, GameObject ball) { trigger.SendMessage("OnTriggerEnter", ball.collider); }
	static void Hit(GameObject wall, GameObject ball) { wall.SendMessage("OnCollisionEnter", new Collision { collider = ball.collider }); }

	// ---------------------------------------------------------------- Balance

	// Tilts the phone against the drift each frame, holding the view at the given pitch, until the game ends.
	static Score Hold(Stage stage, PlayerController player, float pitch, float seconds = 60)
	{
		for (float t = 0; t < seconds && stage.master.currentScore == null; t += Stage.Frame)
		{
			Engine.acceleration = new Vector3(0, 0, (player.wobble.y - pitch) / 80);
			stage.Step();
		}
		return stage.master.currentScore;
	}

	static PlayerController BalanceScene(Stage stage)
	{
		stage.StartMaster(Master.PlayMode.Practice);
		PlayerController player = stage.GameScene();
		Mount(stage, player, 1);
		var timers = new GameObject[4];
		for (int i = 0; i < 4; i++) timers[i] = Renders("Timer" + i, typeof(TimerBarController));
		stage.Game<Balance>(g => g.timerObject = timers);
		return player;
	}

	[Fact]
	public void BalanceHeldInRangeFor20SecondsWins()
	{
		using (var stage = new Stage())
		{
			PlayerController player = BalanceScene(stage);
			Score score = Hold(stage, player, 40);

			Assert.Equal(GameInfo.GameId.Balance, score.gameId);
			Assert.True(score.success);
			Assert.InRange(score.time, 20.4f, 20.7f);
			Assert.InRange(score.accuracy, 50f, 56f);	// 100 * (90 - largest pitch) / 90
		}
	}

	[Theory]
	[InlineData(-1f)]	// looked down past 70 degrees
	[InlineData(0.3f)]	// tipped back past 35 degrees
	public void BalanceLeavingTheRangeFails(float accelerationZ)
	{
		using (var stage = new Stage())
		{
			PlayerController player = BalanceScene(stage);
			Hold(stage, player, 40, 4.5f + 5);
			Engine.acceleration = new Vector3(0, 0, accelerationZ);
			Score score = stage.Result();

			Assert.False(score.success);
			Assert.InRange(score.time, 7f, 9f);
		}
	}

	// ---------------------------------------------------------------- the thrown ball

	// A touch on the held ball (TouchController's ray reaches it) throws it; half a second of flight
	// follows. Returns the game time of the throw.
	static float Throw(Stage stage, Game game, GameObject ball)
	{
		stage.Tap(ball);
		Assert.False(((BallControlFlick)ball.GetComponent(typeof(BallControlFlick))).held);
		float thrown = Time.time - Stage.Frame - game.gameStartTime;
		stage.Run(0.5f);
		return thrown;
	}

	// Ball, target, floor trigger; the ball is thrown once the game lets it go (2 s).
	static Cylinder CylinderScene(Stage stage, out float thrown)
	{
		stage.StartMaster(Master.PlayMode.Practice);
		stage.GameScene();
		GameObject ball = Ball(), target = Trigger("Target", "TriggerTarget"), floor = Trigger("Floor trigger", "TriggerFloor");
		var game = stage.Game<Cylinder>(g => { g.ball = ball; g.target = target; g.floor = floor; g.tube = new GameObject("Tube"); });
		stage.Run(2.5f);
		thrown = Throw(stage, game, ball);
		return game;
	}

	[Fact]
	public void CylinderBallTouchedOntoTheFloorThenIntoTheTargetWins()
	{
		using (var stage = new Stage())
		{
			float thrown;
			Cylinder game = CylinderScene(stage, out thrown);
			Enter(game.floor, game.ball);
			Enter(game.target, game.ball);
			Score score = stage.Result();

			Assert.Equal(GameInfo.GameId.Cylinder, score.gameId);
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
			float thrown;
			Cylinder game = CylinderScene(stage, out thrown);
			if (fault == "target before floor") { Enter(game.target, game.ball); Enter(game.floor, game.ball); }
			Score score = stage.Result();

			Assert.False(score.success);
			Assert.InRange(score.time - thrown, after - 0.05f, after + 0.1f);
		}
	}

	// ---------------------------------------------------------------- Descent

	// Side camera, ball, two rings, target, floor and walls; thrown once the game lets it go (2 s).
	static Descent DescentScene(Stage stage, out float thrown)
	{
		stage.StartMaster(Master.PlayMode.Practice);
		stage.GameScene();
		new GameObject("Camera2").AddComponent(typeof(Camera));
		GameObject ball = Ball(), target = Trigger("Target", "TriggerTarget"), walls = Walls();
		GameObject tube1 = Trigger("Tube1", "TriggerTube1"), tube2 = Trigger("Tube2", "TriggerTube2");
		var game = stage.Game<Descent>(g => { g.ball = ball; g.target = target; g.tube = new GameObject("Tube"); g.tube1 = tube1; g.tube2 = tube2; g.floorAndWalls = walls; });
		stage.Run(2.5f);
		thrown = Throw(stage, game, ball);
		return game;
	}

	static GameObject Wall(GameObject floorAndWalls) { return ((WallAndFloorCollider)floorAndWalls.GetComponent(typeof(WallAndFloorCollider))).colliders[1]; }

	[Fact]
	public void DescentThrowThroughBothRingsIntoTheTargetWins()
	{
		using (var stage = new Stage())
		{
			float thrown;
			Descent game = DescentScene(stage, out thrown);
			Enter(game.tube1, game.ball);
			Enter(game.tube2, game.ball);
			Enter(game.target, game.ball);
			Score score = stage.Result();

			Assert.Equal(GameInfo.GameId.Descent, score.gameId);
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
			float thrown;
			Descent game = DescentScene(stage, out thrown);
			Enter(game.tube1, game.ball);
			if (fault == "one ring") Enter(game.target, game.ball);
			if (fault == "wall") { Hit(Wall(game.floorAndWalls), game.ball); Enter(game.tube2, game.ball); Enter(game.target, game.ball); }
			Score score = stage.Result();

			Assert.False(score.success);
			Assert.InRange(score.time - thrown, after - 0.05f, after + 0.1f);
		}
	}

	// ---------------------------------------------------------------- DropZone

	// Side camera for the fly-by, ball (set to drop at a touch), target; dropped after the fly-by (2.25 s).
	static DropZone DropZoneScene(Stage stage, out float thrown)
	{
		stage.StartMaster(Master.PlayMode.Practice);
		stage.GameScene();
		new GameObject("Camera2").AddComponent(typeof(Camera));
		GameObject ball = Ball(), target = Trigger("Target", "TriggerTarget");
		((BallControlFlick)ball.GetComponent(typeof(BallControlFlick))).mode = BallMode.touchToThrow;
		var game = stage.Game<DropZone>(g => { g.ball = ball; g.target = target; g.tube = new GameObject("Tube"); });
		stage.Run(3f);
		thrown = Throw(stage, game, ball);
		return game;
	}

	[Fact]
	public void DropZoneBallTappedIntoTheTargetWins()
	{
		using (var stage = new Stage())
		{
			float thrown;
			DropZone game = DropZoneScene(stage, out thrown);
			Enter(game.target, game.ball);
			Score score = stage.Result();

			Assert.Equal(GameInfo.GameId.DropZone, score.gameId);
			Assert.True(score.success);
			Assert.InRange(score.time - thrown, 0.5f, 0.6f);
		}
	}

	[Fact]
	public void DropZoneBallMissingTheTargetFailsAfterOneSecond()
	{
		using (var stage = new Stage())
		{
			float thrown;
			DropZoneScene(stage, out thrown);
			Score score = stage.Result();

			Assert.False(score.success);
			Assert.InRange(score.time - thrown, 0.95f, 1.1f);
		}
	}

	// ---------------------------------------------------------------- Revolution

	// Rotator, ball, target, floor and walls; thrown after the countdown.
	static Revolution RevolutionScene(Stage stage, out float thrown)
	{
		stage.StartMaster(Master.PlayMode.Practice);
		stage.GameScene();
		GameObject ball = Ball(), target = Trigger("Target", "TriggerTarget"), walls = Walls();
		var game = stage.Game<Revolution>(g => { g.rotator = new GameObject("Rotator"); g.ball = ball; g.target = target; g.tube = new GameObject("Tube"); g.floorAndWalls = walls; });
		stage.Countdown();
		thrown = Throw(stage, game, ball);
		return game;
	}

	[Fact]
	public void RevolutionThrowIntoTheTargetWins()
	{
		using (var stage = new Stage())
		{
			float thrown;
			Revolution game = RevolutionScene(stage, out thrown);
			Enter(game.target, game.ball);
			Score score = stage.Result();

			Assert.Equal(GameInfo.GameId.Revolution, score.gameId);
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
			float thrown;
			Revolution game = RevolutionScene(stage, out thrown);
			if (fault == "wall") { Hit(Wall(game.floorAndWalls), game.ball); Enter(game.target, game.ball); }
			Score score = stage.Result();

			Assert.False(score.success);
			Assert.InRange(score.time - thrown, after - 0.05f, after + 0.1f);
		}
	}
}
