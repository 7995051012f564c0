/*
 * Drives Shatter, Precision, Stabilise, StopZone, TimeFreeze and Reaction through scripted input
 * in practice mode and checks the Score the master ends up with. Each group builds its scene with
 * helpers (Build, Stabilise, Timed) and passes the objects to the game through stage.Game's setup
 * lambda. The tests then feed touches, clicks or taps and advance the stage frame by frame. Throw
 * and Steps keep the objects a test still needs after setup. Every setup starts the master before
 * it builds the game scene.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Shatter, Precision, Stabilise, StopZone, TimeFreeze and Reaction from their start to the score
/// Master receives, practice mode (level 2).
/// </summary>
public class GamesBTests
{
	// --- Throws: the ball flicked by a drag (BallControl), slow motion on the way, into the target.

	class Throw { public Game game; public GameObject ball, slowMo, target; }

	/// <summary>
	/// Builds a small physics ball in flick mode and gives BallControl line renderers for the
	/// finger and ball trails. Shatter starts it at the origin; Precision starts it 0.6 up and 4.4
	/// behind.
	/// </summary>
	static GameObject Ball(Vector3 position)
	{
		var ball = new GameObject("Ball");
		ball.transform.position = position;
		ball.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		ball.AddComponent(typeof(SphereCollider));
		ball.AddComponent(typeof(Rigidbody));
		var control = (BallControl)ball.AddComponent(typeof(BallControl));
		control.mode = BallMode.flick;
		control.fingerTrail = Stage.Make("Finger trail", typeof(LineRenderer));
		control.ballTrail = Stage.Make("Ball trail", typeof(LineRenderer));
		return ball;
	}

	/// <summary>
	/// A box whose collider is a trigger, so it reports overlaps instead of blocking. The tests
	/// deliver OnTriggerEnter by hand through Arrive rather than waiting for real contact.
	/// </summary>
	static GameObject Trigger(string name, Vector3 position, Vector3 size, Type controller)
	{
		GameObject go = Stage.Box(name, position, size, controller);
		go.collider.isTrigger = true;
		return go;
	}

	/// <summary>
	/// Shatter's target stands 3.5 up and 1.8 forward, with the slow-motion zone at height 3
	/// between the ball and the target. The glass gets three shards with rigidbodies at local x -1,
	/// 0 and 1 (i - 1 for i = 0, 1, 2).
	/// </summary>
	static Throw Shatter(Stage stage)
	{
		var t = new Throw();
		t.ball = Ball(Vector3.zero);
		t.target = Trigger("Target", new Vector3(0, 3.5f, 1.8f), new Vector3(1, 1, 0.1f), typeof(TargetController));
		t.slowMo = Trigger("Slow motion", new Vector3(0, 3, 0), new Vector3(3, 3, 0.5f), typeof(SlowMoController));
		GameObject glass = Engine.Prefab("Glass");
		for (int i = 0; i < 3; i++)
		{
			var shard = new GameObject("Shard");
			shard.transform.parent = glass.transform;
			shard.transform.localPosition = new Vector3(i - 1, 0, 0);
			shard.AddComponent(typeof(Rigidbody));
		}
		Stage.Make("Back camera", typeof(Camera)).camera.enabled = false;
		var hole = new GameObject("Hole");
		var holeMesh = Stage.Make("Hole mesh", typeof(MeshRenderer));
		// The game's fields are filled in the setup lambda, and Throw keeps the same objects so
		// the tests can move them later.
		t.game = stage.Game<Shatter>(g => { g.ball = t.ball; g.target = t.target; g.hole = hole; g.holeMesh = holeMesh; g.slowMoTrigger = t.slowMo; g.glass = glass; });
		return t;
	}

	/// <summary>
	/// Precision's target is a flat pad 2 units ahead on the floor, and its slow-motion zone stands
	/// at z 0, between the ball's start at z -4.4 and the target.
	/// </summary>
	static Throw Precision(Stage stage)
	{
		var t = new Throw();
		t.ball = Ball(new Vector3(0, 0.6f, -4.4f));
		t.target = Trigger("Target", new Vector3(0, 0, 2), new Vector3(1, 0.1f, 1), typeof(TargetController));
		t.slowMo = Trigger("Slow motion", new Vector3(0, 1, 0), new Vector3(3, 3, 0.5f), typeof(SlowMoController));
		var container = new GameObject("Target container");
		Stage.Make("Back camera", typeof(Camera)).camera.enabled = false;
		t.game = stage.Game<Precision>(g => { g.ball = t.ball; g.target = t.target; g.targetContainer = container; g.slowMoTrigger = t.slowMo; });
		return t;
	}

	/// <summary>
	/// Both throw games use the same order: master in practice mode, then the game scene, then the
	/// game. The 0.6 s run must leave the game running before any flick is sent.
	/// </summary>
	static Throw Build(Stage stage, string name)
	{
		stage.StartMaster(Master.PlayMode.Practice);
		stage.GameScene();
		// Any name other than Shatter builds Precision.
		Throw t = name == "Shatter" ? Shatter(stage) : Precision(stage);
		stage.Run(0.6f);
		Assert.True(t.game.running);
		return t;
	}

	/// <summary>A finger lands on the ball, drags up the screen and lifts; BallControl throws on the next frame.</summary>
	static void Flick(Stage stage, GameObject ball, float toY)
	{
		// The drag starts at the ball's screen point and ends at the horizontal centre at height
		// toY. The Moved touch carries the delta, to - from.
		Vector2 from = stage.ScreenPoint(ball.transform.position), to = new Vector2(Screen.width / 2, toY);
		stage.Touch(from, TouchPhase.Began);
		stage.Touch(to, TouchPhase.Moved, 0, to - from);
		stage.Touch(to, TouchPhase.Ended);
		// The throw is made in the frame after the finger lifts, so this step has to come before
		// anyone reads the velocity.
		stage.Step();
	}

	/// <summary>What the physics engine would send when the flying ball reaches the trigger.</summary>
	static void Arrive(Stage stage, GameObject ball, GameObject trigger)
	{
		// The ball is moved onto the trigger before the message is sent, so its position matches
		// the entry.
		ball.transform.position = trigger.transform.position;
		trigger.SendMessage("OnTriggerEnter", ball.collider);
		stage.Step();
	}

	/// <summary>
	/// toY is tuned per game, 200 for Shatter and 170 for Precision, and each must give a throw
	/// that goes forward and up.
	/// </summary>
	[Theory]
	[InlineData("Shatter", 200f)]
	[InlineData("Precision", 170f)]
	public void BallFlickedIntoTheTargetWinsAfterSlowMotion(string name, float toY)
	{
		using (var stage = new Stage())
		{
			Throw t = Build(stage, name);
			Flick(stage, t.ball, toY);
			Vector3 v = t.ball.rigidbody.velocity;
			Assert.True(v.z > 1 && v.y > 0, "thrown forward and up: " + v);
			Assert.True(t.ball.rigidbody.useGravity);

			Arrive(stage, t.ball, t.slowMo);
			// Entering the slow-motion zone sets the time scale to 0.075. The win must put it back
			// to 1, which the assertion after the result checks.
			Assert.Equal(0.075f, Time.timeScale);
			stage.Run(1);
			Arrive(stage, t.ball, t.target);

			Score score = stage.Result();
			Assert.True(score.success);
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(name == "Shatter" ? GameInfo.GameId.Shatter : GameInfo.GameId.Precision, score.gameId);
			Assert.InRange(score.time, 0.2f, 1f);
		}
	}

	/// <summary>
	/// limit is each game's allowance after the throw: 2 s for Shatter, 1 s for Precision. There
	/// must be no score at limit - 0.2 and a failed one at limit + 0.1 (0.2 s short, then 0.3 s
	/// more).
	/// </summary>
	[Theory]
	[InlineData("Shatter", 2f)]
	[InlineData("Precision", 1f)]
	public void ThrowThatMissesFailsWhenItsTimeRunsOut(string name, float limit)
	{
		using (var stage = new Stage())
		{
			Throw t = Build(stage, name);
			Flick(stage, t.ball, 200);
			stage.Run(limit - 0.2f);
			Assert.Null(stage.master.currentScore);
			stage.Run(0.3f);
			Assert.NotNull(stage.master.currentScore);
			Assert.False(stage.Result().success);
		}
	}

	// --- Stabilise: steps by the GUI buttons to the target without leaning past the limit.

	class Steps { public Stabilise game; public GameObject player, target; public Vector2 left, right; }

	/// <summary>
	/// Builds the step game. The player is the scene's own object, and the camera gets a GUILayer
	/// for the two GUITexture buttons. The target trigger's otherName is set to Player.
	/// </summary>
	static Steps Stabilise(Stage stage)
	{
		var s = new Steps();
		stage.StartMaster(Master.PlayMode.Practice);
		s.player = stage.GameScene().gameObject;
		stage.camera.gameObject.AddComponent(typeof(GUILayer));
		Stage.Make("GUI controller", typeof(GUIController));
		// The left button is anchored at viewport x 0 with its 100-pixel square inset 10 px. The
		// right one is at x 1 with inset -110, so it spans width-110 to width-10. Both cover y 130
		// to 230.
		GameObject left = StepButton("Step left", 0, 10, "StepLeft"), right = StepButton("Step right", 1, -110, "StepRight");
		// The click points are the button centres: 10 + 50 = 60 from the left, width - 60 on the
		// right, and 130 + 50 = 180 up.
		s.left = new Vector2(60, 180);
		s.right = new Vector2(Screen.width - 60, 180);
		s.target = Trigger("Target", new Vector3(0, 0, 1.2f), new Vector3(1, 2, 0.5f), typeof(TargetController));
		((TargetController)s.target.GetComponent(typeof(TargetController))).otherName = "Player";
		var indicator = new GameObject("Balance indicator");
		// ButtonTakeStep needs the game's object, which exists only once stage.Game returns. That
		// is why both buttons are pointed at it right after this line.
		s.game = stage.Game<Stabilise>(g => { g.stepLeftButton = left; g.stepRightButton = right; g.ballanceIndicator = indicator; g.target = s.target; });
		((ButtonTakeStep)left.GetComponent(typeof(ButtonTakeStep))).gameController = s.game.gameObject;
		((ButtonTakeStep)right.GetComponent(typeof(ButtonTakeStep))).gameController = s.game.gameObject;
		stage.Countdown();
		Assert.True(s.game.running);
		return s;
	}

	/// <summary>
	/// x is the viewport position the GUITexture is anchored to, and insetX offsets the 100-pixel
	/// square from it. message is the string stored on ButtonTakeStep.
	/// </summary>
	static GameObject StepButton(string name, float x, float insetX, string message)
	{
		GameObject go = Stage.Make(name, typeof(GUITexture));
		go.transform.position = new Vector3(x, 0, 0);
		go.guiTexture.pixelInset = new Rect(insetX, 130, 100, 100);
		((ButtonTakeStep)go.AddComponent(typeof(ButtonTakeStep))).message = message;
		return go;
	}

	/// <summary>A left click on the screen point, as GUIController reads it.</summary>
	static void Click(Stage stage, Vector2 point)
	{
		// GUIController reads this mouse state from Engine on the stepped frame.
		Engine.mousePosition = point;
		Engine.mouseButtonDown[0] = true;
		stage.Step();
	}

	[Fact]
	public void StabiliseStepsToTheTargetWinWithAccuracyFromTheLean()
	{
		using (var stage = new Stage())
		{
			Steps s = Stabilise(stage);
			// Steps alternate every 30 frames, left first (frame % 60 == 0), until the player is
			// within 0.25 of the target's z. The 300-frame cap makes a stalled walk fail instead
			// of looping forever.
			for (int frame = 0; s.player.transform.position.z < s.target.transform.position.z - 0.25f; frame++)
			{
				Assert.True(frame < 300, "target not reached");
				if (frame % 30 == 0) Click(stage, frame % 60 == 0 ? s.left : s.right);
				else stage.Step();
			}
			// The lean is wobble.z times 3 and must lie between 10 and 80. The expected accuracy
			// is the share of 90 left over: a lean of 30 gives 100 * 60 / 90 ≈ 66.7.
			float lean = stage.master.playerController.wobble.z * 3;
			Assert.InRange(lean, 10, 80);
			// The win is triggered by hand with the player's collider.
			s.target.SendMessage("OnTriggerEnter", s.player.collider);

			Score score = stage.Result();
			Assert.True(score.success);
			Assert.Equal(100 * (90 - lean) / 90, score.accuracy, 1);
			Assert.InRange(score.time, 3.5f, 5);
			Assert.Equal(0f, stage.master.playerController.wobble.z);
		}
	}

	[Fact]
	public void StabiliseHurriedStepsLeanPastTheLimitAndTopple()
	{
		using (var stage = new Stage())
		{
			Steps s = Stabilise(stage);
			// Alternate steps with 0.5 s gaps, stopping as soon as a score exists, at most 10
			// steps.
			for (int step = 0; step < 10 && stage.master.currentScore == null; step++)
			{
				Click(stage, step % 2 == 0 ? s.left : s.right);
				stage.Run(0.5f);
			}
			// The player is still short of the target, so the failure comes from the lean. The
			// player ends at x -0.8 to three decimals.
			Assert.True(s.player.transform.position.z < s.target.transform.position.z - 0.25f);
			Assert.NotNull(stage.master.currentScore);
			Assert.False(stage.Result().success);
			Assert.Equal(-0.8f, s.player.transform.position.x, 3);
		}
	}

	[Fact]
	public void StabiliseStepsOneAFrameToppleThoughTheLeanJumpsPastTheLimit()
	{
		using (var stage = new Stage())
		{
			Steps s = Stabilise(stage);
			// Five clicks on five consecutive frames, then 3 s for the failure to appear, even
			// though the lean skips past the limit between frames.
			for (int step = 0; step < 5; step++) Click(stage, step % 2 == 0 ? s.left : s.right);
			stage.Run(3);
			Assert.NotNull(stage.master.currentScore);
			Assert.False(stage.Result().success);
		}
	}

	// --- Presses timed against the zone (StopZone), the hidden clock (TimeFreeze), the red floor (Reaction).

	static GameObject Shown(string name, params Type[] components)
	{
		// The components go straight to Stage.Make, and a MeshRenderer is always added on top.
		GameObject go = Stage.Make(name, components);
		go.AddComponent(typeof(MeshRenderer));
		return go;
	}

	/// <summary>
	/// Shared scene for the three pressing games. Only the button's controller type and the game
	/// differ, and any name other than StopZone or TimeFreeze builds Reaction. The pedestal light
	/// is assigned after the game is made, and one step runs before returning.
	/// </summary>
	static Game Timed(Stage stage, string name, out GameObject button)
	{
		stage.StartMaster(Master.PlayMode.Practice);
		stage.GameScene();
		var pedestal = (Light)Stage.Make("Pedestal light", typeof(Light)).GetComponent(typeof(Light));
		Game game;
		if (name == "StopZone")
		{
			button = Stage.Box("Button", new Vector3(0, 0.5f, -3), new Vector3(0.5f, 0.2f, 0.5f), typeof(StopZoneButtonController));
			game = stage.Game<StopZone>(g => { g.zoneMarkerStart = Shown("Zone start"); g.zoneMarkerEnd = Shown("Zone end"); g.expander = Shown("Expander"); });
		}
		else if (name == "TimeFreeze")
		{
			button = Stage.Box("Button", new Vector3(0, 0.5f, -3), new Vector3(0.5f, 0.2f, 0.5f), typeof(TimeFreezeButtonController));
			game = stage.Game<TimeFreeze>(g => { g.clockDisplay = Shown("Clock", typeof(TextMesh)); });
		}
		else
		{
			button = Stage.Box("Button", new Vector3(0, 0.5f, -3), new Vector3(0.5f, 0.2f, 0.5f), typeof(ReactionButtonController));
			game = stage.Game<Reaction>(g => { g.clockDisplay = Shown("Clock", typeof(TextMesh)); g.marginDisplay = Shown("Margin", typeof(TextMesh)); g.floorColourChanger = Shown("Floor colour"); });
		}
		game.pedestalLight = pedestal;
		stage.Step();
		return game;
	}

	// Note for the runs below: a tap lasts two frames, and the game counts both.

	static bool Red(Game game) { return game.pedestalLight.color.r == 1 && game.pedestalLight.color.g == 0; }

	/// <summary>
	/// Reads the object named Clock, which Timed creates only for TimeFreeze and Reaction.
	/// </summary>
	static string Clock() { return ((TextMesh)GameObject.Find("Clock").GetComponent(typeof(TextMesh))).text; }

	[Fact]
	public void StopZoneStoppedInTheZoneWins()
	{
		using (var stage = new Stage())
		{
			GameObject button;
			Timed(stage, "StopZone", out button);
			stage.Tap(button);
			// The first tap starts the bar. The run is shortened by the two frames the second tap
			// takes, so the stop lands at 3.4 s, inside the 3.2 to 3.6 s zone.
			stage.Run(3.4f - 2 * Stage.Frame);
			stage.Tap(button);

			Score score = stage.Result();
			Assert.True(score.success);
			Assert.InRange(score.accuracy, 90, 100);
			Assert.InRange(score.time, 5.4f, 5.6f);
		}
	}

	[Fact]
	public void TimeFreezeStoppedAtTenSecondsWins()
	{
		using (var stage = new Stage())
		{
			GameObject button;
			Timed(stage, "TimeFreeze", out button);
			stage.Tap(button);
			// The same two-frame correction puts the second press at 10 s.
			stage.Run(10f - 2 * Stage.Frame);
			stage.Tap(button);
			// Before the result the clock is hidden as ??:??; after stage.Result it reads 10:00.
			Assert.Equal("??:??", Clock());

			Score score = stage.Result();
			Assert.True(score.success);
			Assert.Equal("10:00", Clock());
			Assert.InRange(score.accuracy, 90, 100);
			Assert.InRange(score.time, 15, 15.2f);
		}
	}

	[Fact]
	public void ReactionPressedWhenTheFloorTurnsRedWins()
	{
		using (var stage = new Stage())
		{
			GameObject button;
			Game game = Timed(stage, "Reaction", out button);
			stage.Countdown();
			// Waits up to 8 s for the light to be red (r 1, g 0), then presses 0.2 s later.
			// Accuracy is the share of the 0.35 s window left: 100 * 0.15 / 0.35 ≈ 42.9.
			stage.RunUntil(() => Red(game), 8);
			stage.Run(0.2f);
			stage.Tap(button);

			Score score = stage.Result();
			Assert.True(score.success);
			Assert.Equal("0.200", Clock());
			Assert.Equal(100 * (0.35f - 0.2f) / 0.35f, score.accuracy, 1);
			Assert.InRange(score.time, 4.2f, 4.3f);
		}
	}

	/// <summary>
	/// pressAt is measured after the first tap for StopZone and TimeFreeze, and after red for
	/// Reaction. NaN means there is no press. A negative value presses that long after the
	/// countdown without waiting for red.
	/// </summary>
	[Theory]
	[InlineData("StopZone", 3.0f)]          // before the zone (3.2 to 3.6 s)
	[InlineData("StopZone", float.NaN)]     // never stopped: the bar runs out at 4 s
	[InlineData("TimeFreeze", 9.0f)]        // outside 10 s +- 0.5
	[InlineData("TimeFreeze", float.NaN)]   // never stopped: over at 15.5 s
	[InlineData("Reaction", -1f)]           // pressed before the floor turns red
	[InlineData("Reaction", 0.5f)]          // later than 0.35 s after it
	public void PressOutsideItsWindowFails(string name, float pressAt)
	{
		using (var stage = new Stage())
		{
			GameObject button;
			Game game = Timed(stage, name, out button);
			if (name != "Reaction") stage.Tap(button);
			else
			{
				stage.Countdown();
				if (pressAt >= 0) stage.RunUntil(() => Red(game), 8);
			}
			if (!float.IsNaN(pressAt))
			{
				// Math.Abs turns -1 into a 1 s wait. The early case then checks the floor is not
				// yet red, so the press really comes first.
				stage.Run(Math.Abs(pressAt));
				if (pressAt < 0) Assert.False(Red(game), "the floor is red already");
				stage.Tap(button);
			}
			Assert.False(stage.Result().success);
		}
	}
}
