/*
 * Tests the touch and GUI controls with xUnit. Each test builds its scene inside a using block on
 * a Stage, which feeds in touches, mouse clicks and frames of time. Controls that report to a game
 * are linked to a Probe, which records each message name it receives and any argument, so tests
 * can assert the exact order of messages. Other checks read what the input left behind: rigidbody
 * velocity and gravity, positions, flags and Master fields.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>A game controller standing in for the game a control is linked to: it notes the messages it is sent.</summary>
public class Probe : Game
{
	/// <summary>
	/// Every message name is added here in arrival order, but values gets only non-null arguments,
	/// so the two lists line up only when every message carries a value; in the swipe test both do,
	/// and values holds exactly two Vector2s.
	/// </summary>
	public readonly List<string> heard = new List<string>();
	public readonly List<object> values = new List<object>();

	void Note(string message, object value) { heard.Add(message); if (value != null) values.Add(value); }
	void StartHit() { Note("StartHit", null); }
	void StartLeave() { Note("StartLeave", null); }
	void EndHit() { Note("EndHit", null); }
	void EndLeave() { Note("EndLeave", null); }
	/// <summary>
	/// The handlers are private and are reached by message name; those with a parameter record it,
	/// a screen point for swipes and a world point for drawing.
	/// </summary>
	void StartSwipe(Vector2 at) { Note("StartSwipe", at); }
	void EndSwipe(Vector2 at) { Note("EndSwipe", at); }
	void StepLeft() { Note("StepLeft", null); }
	void CountdownComplete() { Note("CountdownComplete", null); }
	void TriggerThrow() { Note("TriggerThrow", null); }
	void PickUp() { Note("PickUp", null); }
	void PutDown() { Note("PutDown", null); }
	void StartDraw() { Note("StartDraw", null); }
	void UpdateDraw(Vector3 at) { Note("UpdateDraw", at); }
	void EndDraw() { Note("EndDraw", null); }
}

public static class Scenes
{
	/// <summary>What a menu scene holds for touches: the main camera and a touch controller.</summary>
	public static void Menu()
	{
		var cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent(typeof(Camera));
		cam.transform.position = new Vector3(0, 1, -5);
		new GameObject("Touch controller").AddComponent(typeof(TouchController));
	}

	/// <summary>
	/// Builds a 0.8 by 0.4 by 0.1 box carrying a Button3D; with isLevel true the message is used as
	/// a level name, otherwise it goes to Master, as the press test below checks.
	/// </summary>
	public static Button3D Button(string name, Vector3 at, string message, bool isLevel)
	{
		var button = (Button3D)Stage.Box(name, at, new Vector3(0.8f, 0.4f, 0.1f), typeof(Button3D)).GetComponent(typeof(Button3D));
		button.message = message;
		button.messageIsLevelName = isLevel;
		return button;
	}
}

public class ControlTests
{
	/// <summary>
	/// The collider lets a touch's ray find the ball, the rigidbody gives the velocity and gravity
	/// under test, and the renderer gives the colour checked in the drag test.
	/// </summary>
	static GameObject Ball(Vector3 at, System.Type control)
	{
		var ball = new GameObject("Ball");
		ball.transform.position = at;
		ball.AddComponent(typeof(SphereCollider));
		ball.AddComponent(typeof(Rigidbody));
		ball.AddComponent(typeof(MeshRenderer));
		ball.AddComponent(control);
		return ball;
	}

	[Fact]
	public void ObjectTouchReportsAFingerOnItsColliderWithinFourUnits()
	{
		using (var stage = new Stage())
		{
			stage.GameScene();
			Probe probe = stage.Game<Probe>();
			GameObject near = Stage.Box("Start zone", new Vector3(-0.5f, 1, -2), new Vector3(0.5f, 0.5f, 0.5f), typeof(ObjectTouch));
			GameObject far = Stage.Box("End zone", new Vector3(1.5f, 1, 1), Vector3.one, typeof(ObjectTouch));
			((ObjectTouch)near.GetComponent(typeof(ObjectTouch))).BackLink(probe, new[] { "StartHit", "StartLeave" });
			((ObjectTouch)far.GetComponent(typeof(ObjectTouch))).BackLink(probe, new[] { "EndHit", "EndLeave" });
			((ObjectTouch)near.GetComponent(typeof(ObjectTouch))).messagesActive = true;
			((ObjectTouch)far.GetComponent(typeof(ObjectTouch))).messagesActive = true;

			stage.Touch(stage.ScreenPoint(near.transform.position), TouchPhase.Began);
			Assert.Equal(new[] { "StartHit" }, probe.heard);
			// Lifting off the near box and then tapping the far one adds only StartLeave; the far
			// box, beyond the distance in the test's name, sends neither EndHit nor EndLeave.
			stage.Touch(stage.ScreenPoint(near.transform.position), TouchPhase.Ended);
			stage.Tap(far);
			Assert.Equal(new[] { "StartHit", "StartLeave" }, probe.heard);
		}
	}

	[Fact]
	public void TouchControllerPressesAButton3DThatLoadsItsLevelOrMessagesMaster()
	{
		using (var stage = new Stage())
		{
			Master master = stage.StartMaster(Master.PlayMode.Practice);
			Scenes.Menu();
			Button3D sound = Scenes.Button("Sound", new Vector3(-1, 1, 0), "DoSoundSwitch", false);
			// With the mask's bottom at the top edge of the screen, the whole button lies below
			// it; the theory below shows that a touch above maskBottom is ignored.
			sound.maskBottom = Screen.height;
			Button3D practice = Scenes.Button("Practice", new Vector3(1, 1, 0), "Practice game select", true);
			Vector2 p = stage.ScreenPoint(sound.transform.position);

			// A press counts only when the finger lifts: Began leaves pressed false and Ended sets
			// it. The message's effect comes 0.2 s later, when soundOn has flipped and pressed has
			// cleared.
			stage.Touch(p, TouchPhase.Began);
			Assert.False(sound.pressed);
			stage.Touch(p, TouchPhase.Ended);
			Assert.True(sound.pressed);
			Assert.True(master.soundOn);
			stage.Run(0.2f);
			Assert.False(master.soundOn);
			Assert.False(sound.pressed);

			// The level button also waits: right after the tap the level is still Play, and only
			// after 0.2 s is it the button's message.
			stage.Tap(practice.gameObject);
			Assert.Equal("Play", Application.loadedLevelName);
			stage.Run(0.2f);
			Assert.Equal("Practice game select", Application.loadedLevelName);
		}
	}

	[Theory]
	[InlineData("disabled")]
	[InlineData("faded")]
	[InlineData("above its mask")]
	public void Button3DIgnoresATouchWhenDisabledFadedOrAboveItsMask(string state)
	{
		using (var stage = new Stage())
		{
			Master master = stage.StartMaster(Master.PlayMode.Practice);
			Scenes.Menu();
			Button3D sound = Scenes.Button("Sound", new Vector3(0, 1, 0), "DoSoundSwitch", false);
			// Each case changes one thing about an otherwise pressable button: StateOff, a
			// material alpha of 0.5, or maskBottom 10 px below the button's screen point; in each
			// case the tap leaves soundOn unchanged.
			if (state == "disabled") sound.StateOff();
			if (state == "faded") sound.renderer.material.color = new Color(1, 1, 1, 0.5f);
			if (state == "above its mask") sound.maskBottom = stage.ScreenPoint(sound.transform.position).y - 10;

			stage.Tap(sound.gameObject);
			stage.Run(0.3f);
			Assert.False(sound.pressed);
			Assert.True(master.soundOn);
		}
	}

	[Fact]
	public void SwipeControlReportsWhereASwipeStartsAndEnds()
	{
		using (var stage = new Stage())
		{
			stage.GameScene();
			Probe probe = stage.Game<Probe>();
			var swipe = (SwipeControl)new GameObject("Swipe").AddComponent(typeof(SwipeControl));
			swipe.BackLink(probe, new[] { "StartSwipe", "EndSwipe" });

			// The fourth argument is the movement since the last touch, such as (10, 80) from
			// (240, 180) to (250, 260). Moves send nothing; the values show the swipe ends at the
			// Ended point, not at the last moved one.
			stage.Touch(new Vector2(240, 100), TouchPhase.Began);
			stage.Touch(new Vector2(240, 180), TouchPhase.Moved, 0, new Vector2(0, 80));
			stage.Touch(new Vector2(250, 260), TouchPhase.Moved, 0, new Vector2(10, 80));
			Assert.Equal(new[] { "StartSwipe" }, probe.heard);
			stage.Touch(new Vector2(250, 300), TouchPhase.Ended);
			Assert.Equal(new[] { "StartSwipe", "EndSwipe" }, probe.heard);
			Assert.Equal(new object[] { new Vector2(240, 100), new Vector2(250, 300) }, probe.values);
		}
	}

	[Fact]
	public void GUIControllerSendsOnGUITouchToTheStepButtonUnderAClick()
	{
		using (var stage = new Stage())
		{
			stage.GameScene();
			// GUILayer and GUIController on the camera let a click reach GUI elements; the
			// texture's inset spans x 300 to 360 and y 10 to 70.
			stage.camera.gameObject.AddComponent(typeof(GUILayer));
			stage.camera.gameObject.AddComponent(typeof(GUIController));
			Probe probe = stage.Game<Probe>();
			var left = new GameObject("Step left");
			((GUITexture)left.AddComponent(typeof(GUITexture))).pixelInset = new Rect(300, 10, 60, 60);
			var step = (ButtonTakeStep)left.AddComponent(typeof(ButtonTakeStep));
			step.message = "StepLeft";
			step.gameController = probe.gameObject;

			// One step per click: (330, 40) lies inside the inset and (200, 200) outside, so
			// exactly one StepLeft reaches the probe through the button's gameController link.
			foreach (Vector3 click in new[] { new Vector3(330, 40, 0), new Vector3(200, 200, 0) })
			{
				Engine.mousePosition = click;
				Engine.mouseButtonDown[0] = true;
				stage.Step();
			}
			Assert.Equal(new[] { "StepLeft" }, probe.heard);
		}
	}

	[Fact]
	public void CountdownShowsThreeTwoOneThenTellsTheGameOnce()
	{
		using (var stage = new Stage())
		{
			Master master = stage.StartMaster(Master.PlayMode.Practice);
			stage.GameScene();
			Probe probe = stage.Game<Probe>();
			master.ShowCountdown(probe.gameObject);
			var shown = new List<string>();
			// Samples the countdown text every frame for 5 s and appends it only when it differs
			// from the last entry, so each number is kept once; a frame without the clone adds
			// nothing.
			for (float t = 0; t < 5; t += Stage.Frame)
			{
				stage.Step();
				GameObject countdown = GameObject.Find("Countdown(Clone)");
				string text = countdown ? ((TextMesh)countdown.GetComponent(typeof(TextMesh))).text : "";
				if (text != "" && (shown.Count == 0 || shown[shown.Count - 1] != text)) shown.Add(text);
			}
			Assert.Equal(new[] { "3", "2", "1" }, shown);
			Assert.Equal(new[] { "CountdownComplete" }, probe.heard);
			Assert.Null(GameObject.Find("Countdown(Clone)"));
		}
	}

	[Fact]
	public void TimerBarExpiresAfterItsDurationAndStopsWhilePaused()
	{
		using (var stage = new Stage())
		{
			Master master = stage.StartMaster(Master.PlayMode.Practice);
			var bar = new GameObject("Timer bar");
			bar.AddComponent(typeof(MeshRenderer));
			var timer = (TimerBarController)bar.AddComponent(typeof(TimerBarController));
			timer.duration = 2;
			// One frame runs before StartTimer. Then 1.9 s leaves the 2 s bar running, and 0.2 s
			// more, 2.1 s in all, expires it.
			stage.Step();
			timer.StartTimer();
			stage.Run(1.9f);
			Assert.False(timer.expired);
			stage.Run(0.2f);
			Assert.True(timer.expired);

			// After a reset the bar runs 1 s and then 2 s with Master paused; 3 s pass in all, yet
			// the bar has not expired.
			timer.ResetTimer();
			timer.StartTimer();
			stage.Run(1);
			master.isPaused = true;
			stage.Run(2);
			Assert.False(timer.expired);
		}
	}

	[Fact]
	public void BallControlThrowsOnReleaseWithTheDragsVelocity()
	{
		using (var stage = new Stage())
		{
			stage.GameScene();
			Probe probe = stage.Game<Probe>();
			GameObject ball = Ball(new Vector3(0, 1, -4), typeof(BallControl));
			((BallControl)ball.GetComponent(typeof(BallControl))).BackLink(probe.gameObject);
			Vector2 p = stage.ScreenPoint(ball.transform.position);

			// Two 70 px upward moves, then a release at the same point. Nothing is sent on the
			// release frame; TriggerThrow comes on the next step, with velocity up and into the
			// scene and no sideways part.
			stage.Touch(p, TouchPhase.Began);
			stage.Touch(p + new Vector2(0, 70), TouchPhase.Moved, 0, new Vector2(0, 70));
			stage.Touch(p + new Vector2(0, 140), TouchPhase.Moved, 0, new Vector2(0, 70));
			stage.Touch(p + new Vector2(0, 140), TouchPhase.Ended);
			Assert.Empty(probe.heard);
			stage.Step();
			Assert.Equal(new[] { "TriggerThrow" }, probe.heard);
			Vector3 v = ball.rigidbody.velocity;
			Assert.True(v.y > 0 && v.z > 0 && Mathf.Abs(v.x) < 1e-4f, "velocity " + v);
			Assert.True(ball.rigidbody.useGravity);
		}
	}

	[Fact]
	public void BallControlFlickThrowsWithTheSwipeAndSendsTriggerThrow()
	{
		using (var stage = new Stage())
		{
			stage.GameScene();
			Probe probe = stage.Game<Probe>();
			GameObject ball = Ball(new Vector3(0, 1, -2), typeof(BallControlFlick));
			((BallControlFlick)ball.GetComponent(typeof(BallControlFlick))).BackLink(probe.gameObject);
			Vector2 p = stage.ScreenPoint(ball.transform.position);

			// Unlike BallControl, a 30 px flick throws on the Ended touch itself, with no extra
			// step; Began alone leaves the ball still.
			stage.Touch(p, TouchPhase.Began);
			Assert.Equal(Vector3.zero, ball.rigidbody.velocity);
			stage.Touch(p + new Vector2(0, 30), TouchPhase.Moved, 0, new Vector2(0, 30));
			stage.Touch(p + new Vector2(0, 30), TouchPhase.Ended);
			Assert.Equal(new[] { "TriggerThrow" }, probe.heard);
			Vector3 v = ball.rigidbody.velocity;
			Assert.True(v.y > 0 && v.z > 0 && Mathf.Abs(v.x) < 1e-4f, "velocity " + v);

			((BallControlFlick)ball.GetComponent(typeof(BallControlFlick))).mode = BallMode.drag;
			stage.Touch(p, TouchPhase.Began);
			stage.Touch(new Vector2(p.x, 240), TouchPhase.Moved, 0, new Vector2(0, 240 - p.y));
			// dragged: a finger 80 px above the screen's middle holds the ball one unit into the scene
			Assert.Equal(1f, ball.transform.position.z, 3);
		}
	}

	[Fact]
	public void BallControlFlickDoubleTapHoldsTheBallWithoutAThrow()
	{
		using (var stage = new Stage())
		{
			// made before the scene's touch controller, so the ball reads the lifting finger before its OnTouch ends the touch
			GameObject ball = Ball(new Vector3(0, 1, -2), typeof(BallControlFlick));
			stage.GameScene();
			Probe probe = stage.Game<Probe>();
			var control = (BallControlFlick)ball.GetComponent(typeof(BallControlFlick));
			control.BackLink(probe.gameObject);
			Vector2 p = stage.ScreenPoint(ball.transform.position);
			// Clears what the first tap sent, so only the second tap's messages are checked.
			stage.Tap(ball);
			probe.heard.Clear();

			stage.Touch(p, TouchPhase.Began);
			// The second tap's lift is written straight into the engine's touches with a last
			// argument of 2; one step later the ball is held with gravity off, and nothing was
			// sent.
			Engine.touches = new[] { new UnityEngine.Touch(0, TouchPhase.Ended, p, Vector2.zero, 2) };
			stage.Step();
			Assert.Empty(probe.heard);
			Assert.True(control.held && !ball.rigidbody.useGravity);
		}
	}

	[Fact]
	public void BallControlDragPushesTheBallAlongASwipeForHalfASecond()
	{
		using (var stage = new Stage())
		{
			stage.GameScene();
			GameObject ball = Ball(new Vector3(0, 1, -2), typeof(BallControlDrag));
			Vector2 p = stage.ScreenPoint(ball.transform.position);

			stage.Touch(p, TouchPhase.Began);
			// A 20 px sideways move already sets a velocity to the right and upward, with no depth
			// part.
			stage.Touch(p + new Vector2(20, 0), TouchPhase.Moved, 0, new Vector2(20, 0));
			Vector3 v = ball.rigidbody.velocity;
			Assert.True(v.x > 0 && v.y > 0 && Mathf.Abs(v.z) < 1e-4f, "velocity " + v);

			// the finger goes on pushing off the ball, for half a second from its touch
			Vector2 at = p + new Vector2(20, 0);
			for (float t = 0; t < 0.6f; t += Stage.Frame)
			{
				at += new Vector2(10, 0);
				stage.Touch(at, TouchPhase.Moved, 0, new Vector2(10, 0));
			}
			Vector3 pushed = ball.rigidbody.velocity;
			Assert.True(pushed.x > v.x);
			// Once the half second is over, a further move leaves the velocity exactly as it was,
			// and the ball's colour is no longer white.
			stage.Touch(at + new Vector2(10, 0), TouchPhase.Moved, 0, new Vector2(10, 0));
			Assert.Equal(pushed, ball.rigidbody.velocity);
			Assert.NotEqual(Color.white, ball.renderer.material.color);
		}
	}

	[Fact]
	public void DragControlPicksTheCubeUpMovesItOnThePlaneAndPutsItDown()
	{
		using (var stage = new Stage())
		{
			stage.GameScene();
			Probe probe = stage.Game<Probe>();
			// The plane's centre is at z -1.5 and it is 0.02 thick, so its face at smaller z is at
			// -1.51, where the drag target must end up.
			GameObject plane = Stage.Box("Snap plane", new Vector3(0, 1.5f, -1.5f), new Vector3(4, 4, 0.02f));
			var target = new GameObject("Drag target");
			target.AddComponent(typeof(Rigidbody));
			var joint = (FixedJoint)target.AddComponent(typeof(FixedJoint));
			GameObject cube = Stage.Box("Cube", new Vector3(0, 1, -2.5f), new Vector3(0.4f, 0.4f, 0.4f), typeof(Rigidbody), typeof(DragControl));
			var drag = (DragControl)cube.GetComponent(typeof(DragControl));
			drag.snapPlane = plane;
			drag.dragTarget = target;
			drag.canInteract = true;
			drag.BackLink(probe.gameObject);
			Vector2 p = stage.ScreenPoint(cube.transform.position);

			// Began picks the cube up, sends PickUp and joins the cube's rigidbody to the target's
			// FixedJoint.
			stage.Touch(p, TouchPhase.Began);
			Assert.Equal(new[] { "PickUp" }, probe.heard);
			Assert.Same(cube.rigidbody, joint.connectedBody);
			stage.Touch(p + new Vector2(0, 80), TouchPhase.Moved, 0, new Vector2(0, 80));
			Vector3 at = target.transform.position;
			Assert.True(Mathf.Abs(at.z + 1.51f) < 1e-3f && at.y > 1.5f, "target at " + at);
			// A step with no touch given puts the cube down: PutDown is sent, the joint lets go
			// and gravity is back on.
			stage.Step();
			Assert.Equal(new[] { "PickUp", "PutDown" }, probe.heard);
			Assert.Null(joint.connectedBody);
			Assert.True(cube.rigidbody.useGravity);
		}
	}

	[Fact]
	public void DrawPathControlReportsStartUpdateAndEndOfATrace()
	{
		using (var stage = new Stage())
		{
			stage.GameScene();
			Probe probe = stage.Game<Probe>();
			// The same depth rule applies: a centre at z -2 and a thickness of 0.02 put the traced
			// point at -2.01.
			GameObject pad = Stage.Box("Draw pad", new Vector3(0, 1, -2), new Vector3(2, 2, 0.02f), typeof(DrawPathControl));
			var draw = (DrawPathControl)pad.GetComponent(typeof(DrawPathControl));
			draw.canInteract = true;
			draw.BackLink(probe.gameObject);
			Vector2 p = stage.ScreenPoint(pad.transform.position);

			stage.Touch(p, TouchPhase.Began);
			Assert.Equal(new[] { "StartDraw" }, probe.heard);
			stage.Touch(p + new Vector2(40, 0), TouchPhase.Moved, 0, new Vector2(40, 0));
			// The step with no touch ends the trace. Only UpdateDraw gives values here, so the
			// last entry is the latest traced point, right of centre after the 40 px move.
			stage.Step();
			Assert.Equal("EndDraw", probe.heard[probe.heard.Count - 1]);
			Assert.Contains("UpdateDraw", probe.heard);
			Vector3 at = (Vector3)probe.values[probe.values.Count - 1];
			Assert.True(Mathf.Abs(at.z + 2.01f) < 1e-3f && at.x > 0, "drawn at " + at);
		}
	}

	[Fact]
	public void PlayerWalksForwardWhileAFingerHoldsTheJoystickAboveItsCentreUntilTheGameEnds()
	{
		using (var stage = new Stage())
		{
			stage.StartMaster(Master.PlayMode.Practice);
			PlayerController player = stage.GameScene();
			stage.Push(1);
			Vector3 walked = player.transform.position;
			// a second on the ground at forwardSpeed 0.1 times the stick's 0.8
			Assert.True(Mathf.Abs(walked.z - 0.08f) < 1e-3f && Mathf.Abs(walked.x) < 1e-4f, "player at " + walked);

			// After OnEndGame, another second of push does not move the player, and the move pad's
			// finger is released.
			player.SendMessage("OnEndGame");
			stage.Push(1);
			Assert.Equal(walked, player.transform.position);
			Assert.False(player.moveTouchPad.IsFingerDown());
		}
	}

	[Fact]
	public void PlayerWithOnlyARotatePadReleasesItWhenTheGameEnds()
	{
		using (var stage = new Stage())
		{
			stage.StartMaster(Master.PlayMode.Practice);
			PlayerController player = stage.GameScene();
			// The move pad becomes the only rotate pad, with no move pad left; OnEndGame must
			// still release its finger and disable the player.
			player.rotateTouchPad = player.moveTouchPad;
			player.moveTouchPad = null;
			stage.Push(0.1f);
			Assert.True(player.rotateTouchPad.IsFingerDown());

			player.SendMessage("OnEndGame");
			Assert.False(player.rotateTouchPad.IsFingerDown());
			Assert.False(player.enabled);
		}
	}
}
