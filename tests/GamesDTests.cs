using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Totalise, Tower, Axis, Eliminate, Symmetry and Chase, each from its countdown to the score Master receives.</summary>
public class GamesDTests
{
	// ---------------------------------------------------------------- Totalise

	static Totalise StartTotalise(Stage stage)
	{
		stage.StartMaster(Master.PlayMode.Practice);
		stage.GameScene();
		TouchScreenKeyboard.last = null;
		GameObject flash = Engine.Prefab("Flash");
		flash.AddComponent(typeof(MeshRenderer));
		return stage.Game<Totalise>(g =>
		{
			g.flash = flash;
			g.display = Thing("Display", typeof(TextMesh));
		});
	}

	/// <summary>Watches the marker from the countdown until the keyboard opens, counting the times it lights.</summary>
	static int CountFlashes(Stage stage, Totalise game)
	{
		int flashes = 0;
		bool lit = false;
		stage.RunUntil(() =>
		{
			bool now = game.flashList.Count > 0 && game.flashList[0].renderer.enabled;
			if (now && !lit) flashes++;
			lit = now;
			return TouchScreenKeyboard.last != null;
		});
		return flashes;
	}

	/// <summary>Waits for a newly opened keyboard and types the text, then done.</summary>
	static void Type(Stage stage, string text, TouchScreenKeyboard previous = null)
	{
		stage.RunUntil(() => TouchScreenKeyboard.last != null && TouchScreenKeyboard.last != previous);
		stage.Run(0.3f);
		TouchScreenKeyboard.last.text = text;
		TouchScreenKeyboard.last.done = true;
		stage.Step();
	}

	[Fact]
	public void TotaliseWinsWhenTheCountOfFlashesIsTyped()
	{
		using (var stage = new Stage())
		{
			Totalise game = StartTotalise(stage);
			// Flashing begins half a second after the countdown, so it is watched from the start.
			int flashes = CountFlashes(stage, game);
			Assert.InRange(flashes, 16, 24);
			Type(stage, flashes.ToString());

			Score score = stage.Result();
			Assert.True(score.success);
			Assert.Equal(100f, score.accuracy);
			Assert.InRange(score.time, 2.5f, 2.7f);
		}
	}

	[Fact]
	public void TotaliseAsksAgainForAShortOrNonNumberAnswerAndFailsAWrongCount()
	{
		using (var stage = new Stage())
		{
			Totalise game = StartTotalise(stage);
			int flashes = CountFlashes(stage, game);
			Type(stage, "7");
			TouchScreenKeyboard second = TouchScreenKeyboard.last;
			Type(stage, "1x", second);
			Assert.NotSame(second, TouchScreenKeyboard.last);
			Assert.Null(stage.master.currentScore);
			Type(stage, (flashes + 1).ToString(), TouchScreenKeyboard.last);

			Score score = stage.Result();
			Assert.False(score.success);
			Assert.Equal(0f, score.accuracy);
		}
	}

	// ---------------------------------------------------------------- Tower

	// Seen from the side: the camera looks along x at the snap plane behind the cubes, level with the goal.
	static readonly Vector3 dragPoint = new Vector3(0.3f, 1.6f, -0.83f);

	static Tower StartTower(Stage stage, int cubeCount)
	{
		stage.StartMaster(Master.PlayMode.Practice);
		stage.GameScene();
		stage.camera.transform.position = new Vector3(-3.2f, 1.2f, -0.83f);
		stage.camera.transform.rotation = Quaternion.Euler(0, 90, 0);
		GameObject plane = Stage.Box("Snap plane", new Vector3(0.3f, 1.5f, 0), new Vector3(0.01f, 3, 4));
		GameObject goal = Stage.Box("Goal", new Vector3(0, 1, -0.83f), new Vector3(0.4f, 1.2f, 0.4f), typeof(TowerGoal));
		goal.collider.isTrigger = true;
		GameObject enabler = Stage.Box("Collision enabler", new Vector3(0, 5, 0), Vector3.one, typeof(TowerCollisionEnabler));
		var cubes = new GameObject[cubeCount];
		for (int i = 0; i < cubeCount; i++)
		{
			GameObject target = Thing("Drag target", typeof(Rigidbody), typeof(FixedJoint));
			cubes[i] = Stage.Box("Cube" + i, new Vector3(0, 0.75f, 0.2f + 0.4f * i), new Vector3(0.3f, 0.3f, 0.3f), typeof(Rigidbody), typeof(DragControl));
			var dc = (DragControl)cubes[i].GetComponent(typeof(DragControl));
			dc.snapPlane = plane;
			dc.dragTarget = target;
		}
		return stage.Game<Tower>(g =>
		{
			g.timerObject = Timers(4);
			g.cubes = cubes;
			g.goal = goal;
			g.collisionEnabler = enabler;
		});
	}

	/// <summary>A finger lifts the cube and carries it onto the snap plane above the goal, then lets go. Bodies
	/// don't move in the stand-in, so the joint's pull is done here: the cube follows its drag target (x frozen).</summary>
	static void Drag(Stage stage, GameObject cube)
	{
		stage.Touch(stage.ScreenPoint(cube.transform.position), TouchPhase.Began);
		stage.Touch(stage.ScreenPoint(dragPoint), TouchPhase.Moved);
		Vector3 target = ((DragControl)cube.GetComponent(typeof(DragControl))).dragTarget.transform.position;
		cube.transform.position = new Vector3(cube.transform.position.x, target.y, target.z);
		stage.Step();
	}

	/// <summary>What physics does next: the cube falls to rest at the given height and the goal's trigger reports it.</summary>
	static void Land(GameObject goal, GameObject cube, float y, string message = "OnTriggerEnter")
	{
		cube.transform.position = new Vector3(cube.transform.position.x, y, cube.transform.position.z);
		goal.SendMessage(message, cube.collider);
	}

	[Fact]
	public void TowerWinsWhenTheCubesAreDraggedOntoTheGoalInOrder()
	{
		using (var stage = new Stage())
		{
			Tower game = StartTower(stage, 3);
			stage.RunUntil(() => ((DragControl)game.cubes[0].GetComponent(typeof(DragControl))).canInteract);
			for (int i = 0; i < 3; i++)
			{
				Drag(stage, game.cubes[i]);
				Land(game.goal, game.cubes[i], 0.75f + 0.3f * i);
			}

			Score score = stage.Result();
			Assert.True(score.success);
			Assert.Equal(100f, score.accuracy, 2);
			Assert.InRange(score.time, 0.8f, 1f);
		}
	}

	[Fact]
	public void TowerLocksCubesUntilTheirTurnAndFailsAWrongOrderWhenTimeRunsOut()
	{
		using (var stage = new Stage())
		{
			Tower game = StartTower(stage, 2);
			GameObject first = game.cubes[0], second = game.cubes[1];
			stage.Countdown();
			stage.Touch(stage.ScreenPoint(second.transform.position), TouchPhase.Began);
			Assert.False(((DragControl)second.GetComponent(typeof(DragControl))).dragging);
			stage.Step();

			Drag(stage, first);
			Land(game.goal, first, 0.75f);
			Drag(stage, first);
			Land(game.goal, first, 3f, "OnTriggerExit");
			Drag(stage, second);
			Land(game.goal, second, 0.75f);
			Drag(stage, first);
			Land(game.goal, first, 1.05f);
			Assert.Equal(2, ((TowerGoal)game.goal.GetComponent(typeof(TowerGoal))).itemCount);
			stage.Run(1);
			Assert.Null(stage.master.currentScore);

			Score score = stage.Result();
			Assert.False(score.success);
			Assert.InRange(score.time, 15.9f, 16.2f);
		}
	}

	// ---------------------------------------------------------------- Axis

	static Axis StartAxis(Stage stage, out GameObject red, out GameObject blue)
	{
		stage.StartMaster(Master.PlayMode.Practice);
		stage.GameScene();
		GameObject r = Stage.Box("Red button", new Vector3(-0.5f, 0.8f, 0), new Vector3(0.3f, 0.1f, 0.3f), typeof(PedestalButtonController));
		GameObject b = Stage.Box("Blue button", new Vector3(0.5f, 0.8f, 0), new Vector3(0.3f, 0.1f, 0.3f), typeof(PedestalButtonController));
		red = r;
		blue = b;
		return stage.Game<Axis>(g =>
		{
			g.floorColourChanger = Thing("Floor colour");
			g.redZoneMarkerStart = Thing("Red zone start");
			g.redZoneMarkerEnd = Thing("Red zone end");
			g.redExpander = Thing("Red bar");
			g.blueZoneMarkerStart = Thing("Blue zone start");
			g.blueZoneMarkerEnd = Thing("Blue zone end");
			g.blueExpander = Thing("Blue bar");
			g.redButtonGameObject = r;
			g.blueButtonGameObject = b;
		});
	}

	/// <summary>Presses each button (both fingers at once if need be) as its bar reaches the given share of its length.</summary>
	static void StopBars(Stage stage, Axis game, GameObject red, GameObject blue, float redAt, float blueAt)
	{
		bool redDone = false, blueDone = false;
		stage.RunUntil(() =>
		{
			var touches = new List<UnityEngine.Touch>();
			if (!redDone && game.redExpander.transform.localScale.z >= redAt)
			{
				touches.Add(new UnityEngine.Touch(0, TouchPhase.Began, stage.ScreenPoint(red.transform.position), Vector2.zero));
				redDone = true;
			}
			if (!blueDone && game.blueExpander.transform.localScale.z >= blueAt)
			{
				touches.Add(new UnityEngine.Touch(1, TouchPhase.Began, stage.ScreenPoint(blue.transform.position), Vector2.zero));
				blueDone = true;
			}
			Engine.touches = touches.ToArray();
			return redDone && blueDone;
		}, 10);
		stage.Step();
	}

	[Fact]
	public void AxisWinsWhenBothBarsStopInTheirZones()
	{
		using (var stage = new Stage())
		{
			GameObject red, blue;
			Axis game = StartAxis(stage, out red, out blue);
			stage.Countdown();
			// The zones run from 80% to 90% of each bar: stop both in the middle.
			StopBars(stage, game, red, blue, 0.85f, 0.85f);

			Score score = stage.Result();
			Assert.True(score.success);
			Assert.InRange(score.accuracy, 75f, 100f);
			Assert.InRange(score.time, 4.4f, 5.7f);
		}
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AxisFailsABarStoppedOutsideItsZoneOrLeftToRunOut(bool stopEarly)
	{
		using (var stage = new Stage())
		{
			GameObject red, blue;
			Axis game = StartAxis(stage, out red, out blue);
			stage.Countdown();
			if (stopEarly) StopBars(stage, game, red, blue, 0.5f, 0.85f);

			Score score = stage.Result();
			Assert.False(score.success);
			Assert.Equal(0f, score.accuracy);
			if (!stopEarly) Assert.InRange(score.time, 2.5f, 3.6f);
		}
	}

	// ---------------------------------------------------------------- Eliminate

	static Eliminate StartEliminate(Stage stage, out GameObject[] buttons)
	{
		stage.StartMaster(Master.PlayMode.Practice);
		stage.GameScene();
		var parent = new GameObject("Buttons");
		buttons = new GameObject[45];
		for (int i = 0; i < 45; i++)
		{
			buttons[i] = Stage.Box("Button" + i, new Vector3(-1 + 0.25f * (i % 9), 0.5f + 0.25f * (i / 9), 0), new Vector3(0.2f, 0.2f, 0.05f), typeof(EliminateButtonController));
			buttons[i].transform.parent = parent.transform;
		}
		return stage.Game<Eliminate>(g =>
		{
			g.buttons = parent;
			g.timerObject = Timers(3);
			g.buttonMat = new[] { new Material(), new Material(), new Material() };
			g.lightCol = new[] { Color.white, Color.red, Color.green };
		});
	}

	[Fact]
	public void EliminateWinsWhenAll45ButtonsArePressedInTheTime()
	{
		using (var stage = new Stage())
		{
			GameObject[] buttons;
			Eliminate game = StartEliminate(stage, out buttons);
			stage.RunUntil(() => game.running);
			foreach (GameObject button in buttons) stage.Tap(button);

			Score score = stage.Result();
			Assert.True(score.success);
			Assert.Equal(100f, score.accuracy, 3);
			Assert.InRange(score.time, 2.9f, 3.2f);
			Assert.Same(game.buttonMat[2], buttons[0].renderer.material);
		}
	}

	[Fact]
	public void EliminateCountsAButtonOnceAndNotBeforeTheStartThenFailsWhenTimeRunsOut()
	{
		using (var stage = new Stage())
		{
			GameObject[] buttons;
			Eliminate game = StartEliminate(stage, out buttons);
			stage.Tap(buttons[0]);
			stage.RunUntil(() => game.running);
			stage.Tap(buttons[0]);
			foreach (GameObject button in buttons.Take(44)) stage.Tap(button);

			Score score = stage.Result();
			Assert.False(score.success);
			Assert.Equal(100f * 44 / 45, score.accuracy, 3);
			Assert.InRange(score.time, 24.9f, 25.1f);
			Assert.Same(game.buttonMat[1], buttons[0].renderer.material);
		}
	}

	// ---------------------------------------------------------------- Symmetry

	static Symmetry StartSymmetry(Stage stage)
	{
		stage.StartMaster(Master.PlayMode.Practice);
		stage.GameScene();
		GameObject.Find("Floor").AddComponent(typeof(MeshRenderer));
		GameObject marker = Engine.Prefab("Marker");
		marker.AddComponent(typeof(MeshRenderer));
		marker.AddComponent(typeof(MarkerController));
		GameObject box = Engine.Prefab("Box");
		box.AddComponent(typeof(BoxCollider));
		box.AddComponent(typeof(MeshRenderer));
		box.AddComponent(typeof(SymmetryBox));
		return stage.Game<Symmetry>(g =>
		{
			g.markerPrefab = marker;
			g.boxPrefab = box;
			g.flippedFloorTexture = new Texture2D();
			g.floorAnimationTexture = new Texture2D();
		});
	}

	/// <summary>Where the markers stood, mirrored across the line the player turned about: the boxes to set.</summary>
	static List<SymmetryBox> MirroredBoxes(Stage stage, Symmetry game)
	{
		stage.Countdown();
		Vector3[] marks = UnityEngine.Object.FindObjectsOfType(typeof(MarkerController)).Select(m => ((MarkerController)m).transform.position).ToArray();
		Assert.Equal(5, marks.Length);
		stage.RunUntil(() => UnityEngine.Object.FindObjectsOfType(typeof(SymmetryBox)).Length == 25);
		Assert.Same(game.flippedFloorTexture, GameObject.Find("Floor").renderer.material.mainTexture);
		// Turned round, the player looks down on the new grid.
		stage.camera.transform.position = new Vector3(0, 2.5f, -1.05f);
		stage.camera.transform.rotation = Quaternion.Euler(90, 0, 0);
		return marks.Select(m => BoxAt(m.x, -m.z)).ToList();
	}

	static SymmetryBox BoxAt(float x, float z)
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(SymmetryBox)).Cast<SymmetryBox>()
			.Single(b => Mathf.Abs(b.transform.position.x - x) < 0.01f && Mathf.Abs(b.transform.position.z - z) < 0.01f);
	}

	[Fact]
	public void SymmetryWinsWhenTheMirroredPatternIsToggledOnAfterTheFloorFlips()
	{
		using (var stage = new Stage())
		{
			Symmetry game = StartSymmetry(stage);
			foreach (SymmetryBox box in MirroredBoxes(stage, game)) stage.Tap(box.gameObject);

			Score score = stage.Result();
			Assert.True(score.success);
			Assert.Equal(100f, score.accuracy);
			Assert.InRange(score.time, 14.5f, 15.5f);
			Assert.Same(game.flippedFloorTexture, GameObject.Find("Floor").renderer.material.mainTexture);
		}
	}

	[Fact]
	public void SymmetryTogglesABoxOffAgainLocksASixthAndFailsAWrongPattern()
	{
		using (var stage = new Stage())
		{
			Symmetry game = StartSymmetry(stage);
			List<SymmetryBox> mirrored = MirroredBoxes(stage, game);
			stage.Tap(mirrored[0].gameObject);
			stage.Tap(mirrored[0].gameObject);
			Assert.False(mirrored[0].boxOn);
			foreach (SymmetryBox box in mirrored.Take(4)) stage.Tap(box.gameObject);
			Vector3 last = mirrored[4].transform.position;
			stage.Tap(BoxAt(last.x > 0 ? last.x - 0.28f : last.x + 0.28f, last.z).gameObject);
			stage.Tap(mirrored[4].gameObject);
			Assert.False(mirrored[4].boxOn);

			Score score = stage.Result();
			Assert.False(score.success);
			Assert.Equal(0f, score.accuracy);
		}
	}

	// ---------------------------------------------------------------- Chase

	static Chase StartChase(Stage stage)
	{
		stage.StartMaster(Master.PlayMode.Practice);
		stage.GameScene();
		var parent = new GameObject("Buttons");
		var buttons = new GameObject[9];
		for (int i = 0; i < 9; i++)
		{
			buttons[i] = Stage.Box("Button" + i, new Vector3(-0.5f + 0.5f * (i % 3), 0.5f + 0.5f * (i / 3), 0), new Vector3(0.3f, 0.3f, 0.05f), typeof(ChaseButtonController), typeof(Light));
			buttons[i].transform.parent = parent.transform;
		}
		return stage.Game<Chase>(g =>
		{
			g.buttons = parent;
			g.buttonArray = buttons;
			g.timerObject = Timers(3);
			g.buttonMat = new[] { new Material(), new Material(), new Material() };
			g.lightCol = new[] { Color.white, Color.red, Color.green };
		});
	}

	/// <summary>The button the player sees lit red.</summary>
	static GameObject Lit(Chase game)
	{
		return game.buttonArray.Single(b => b.renderer.material == game.buttonMat[1]);
	}

	[Fact]
	public void ChaseWinsWhenTheLitButtonIsPressed35Times()
	{
		using (var stage = new Stage())
		{
			Chase game = StartChase(stage);
			stage.RunUntil(() => game.running);
			for (int i = 0; i < 35; i++) stage.Tap(Lit(game));

			Score score = stage.Result();
			Assert.True(score.success);
			Assert.Equal(100f, score.accuracy, 3);
			Assert.InRange(score.time, 2.2f, 2.5f);
			Assert.All(game.buttonArray, b => Assert.Equal(Color.green, ((Light)b.GetComponent(typeof(Light))).color));
		}
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ChaseIgnoresPressesBeforeTheStartAndFailsOnAnUnlitButtonOrWhenTimeRunsOut(bool pressUnlit)
	{
		using (var stage = new Stage())
		{
			Chase game = StartChase(stage);
			stage.Tap(game.buttonArray[4]);
			stage.RunUntil(() => game.running);
			stage.Tap(Lit(game));
			stage.Tap(Lit(game));
			if (pressUnlit) stage.Tap(game.buttonArray.First(b => b != Lit(game)));

			Score score = stage.Result();
			Assert.False(score.success);
			Assert.Equal(100f * 12 / 45, score.accuracy, 3);
			Assert.InRange(score.time, pressUnlit ? 0.1f : 19.9f, pressUnlit ? 0.3f : 20.1f);
			Assert.All(game.buttonArray, b => Assert.Same(game.buttonMat[1], b.renderer.material));
		}
	}

	// ---------------------------------------------------------------- helpers

	/// <summary>A visible object without a collider.</summary>
	static GameObject Thing(string name, params Type[] components)
	{
		var go = new GameObject(name);
		go.AddComponent(typeof(MeshRenderer));
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	static GameObject[] Timers(int count)
	{
		return Enumerable.Range(0, count).Select(i => Thing("Timer" + i, typeof(TimerBarController))).ToArray();
	}
}
