/*
 * Each test builds a scene for one minigame, wires its objects into the game, then plays it with
 * simulated touches and keyboards and checks the final Score. The Start helpers run Scene first,
 * so every game starts in practice mode, and they pass a setup callback to stage.Game that fills
 * the game's fields. The shared helpers at the bottom create the objects the games expect: grids
 * of buttons under one parent, prefabs, timer bars and three materials. Time bounds on each Score
 * follow from what each test does, such as winning straight away after the countdown or waiting
 * until the clock runs out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Totalise, Tower, Axis, Eliminate, Symmetry and Chase played through to the score.</summary>
public class GamesDTests
{
	static Totalise StartTotalise(Stage stage)
	{
		Scene(stage);
		GameObject flash = Prefab("Flash", typeof(MeshRenderer));
		return stage.Game<Totalise>(g =>
		{
			g.flash = flash;
			g.display = Stage.Shape("Display", typeof(TextMesh));
		});
	}

	/// <summary>Counts the times the marker lights until the keyboard opens.</summary>
	static int CountFlashes(Stage stage, Totalise game)
	{
		// Counts rising edges only: a flash adds one when the first marker's renderer goes from
		// disabled to enabled, so a marker that stays lit across many frames counts once.
		int flashes = 0;
		bool lit = false;
		stage.RunUntil(() =>
		{
			bool was = lit;
			// The list is checked for being empty first, because no flash may exist yet in the
			// early frames.
			lit = game.flashList.Count > 0 && game.flashList[0].renderer.enabled;
			if (lit && !was) flashes++;
			// Counting stops on the frame the game opens its keyboard for the answer.
			return TouchScreenKeyboard.last != null;
		});
		return flashes;
	}

	/// <summary>Types into a newly opened keyboard.</summary>
	static void Type(Stage stage, string text, TouchScreenKeyboard previous = null)
	{
		// Waiting for a keyboard other than the previous one stops a refused answer's finished
		// keyboard from being typed into again.
		stage.RunUntil(() => TouchScreenKeyboard.last != previous);
		// The short pause lets the game start polling the keyboard before it is marked done.
		stage.Run(0.3f);
		TouchScreenKeyboard.last.text = text;
		TouchScreenKeyboard.last.done = true;
		// One step lets the game read the finished text.
		stage.Step();
	}

	[Fact]
	public void TotaliseWinsWhenTheCountOfFlashesIsTyped()
	{
		using (var stage = new Stage())
		{
			Totalise game = StartTotalise(stage);
			// Flashing begins within the countdown's 4.5 s, so it is watched from the start.
			int flashes = CountFlashes(stage, game);
			// The game is expected to show between 16 and 24 flashes.
			Assert.InRange(flashes, 16, 24);
			Type(stage, flashes.ToString());

			Score score = stage.Result();
			Assert.True(score.success);
			Assert.Equal(100f, score.accuracy);
			// The time is counted only from when the keyboard opens, so an answer typed at once
			// scores about 2.5 to 2.7 s.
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
			// A one-character answer is refused, so the game opens a new keyboard.
			Type(stage, "7");
			// Each answer refused opens a new keyboard, which Type waits for.
			Type(stage, "1x", TouchScreenKeyboard.last);
			// One more than the real count is a wrong answer, so the result fails with zero
			// accuracy.
			Type(stage, (flashes + 1).ToString(), TouchScreenKeyboard.last);

			Score score = stage.Result();
			Assert.False(score.success);
			Assert.Equal(0f, score.accuracy);
		}
	}

	// The camera looks along x at the snap plane behind the cubes.
	static readonly Vector3 dragPoint = new Vector3(0.3f, 1.6f, -0.83f);

	static Tower StartTower(Stage stage, int cubeCount)
	{
		Scene(stage);
		// The camera sits 3.2 units to the side at the goal's z, and the 90° yaw turns it to look
		// along +x.
		stage.camera.transform.position = new Vector3(-3.2f, 1.2f, -0.83f);
		stage.camera.transform.rotation = Quaternion.Euler(0, 90, 0);
		// The plane is thin in x and sits at x 0.3, the same x as dragPoint, so a drag ray from
		// the camera lands on it.
		GameObject plane = Stage.Box("Snap plane", new Vector3(0.3f, 1.5f, 0), new Vector3(0.01f, 3, 4));
		GameObject goal = Stage.Box("Goal", new Vector3(0, 1, -0.83f), new Vector3(0.4f, 1.2f, 0.4f), typeof(TowerGoal));
		goal.collider.isTrigger = true;
		GameObject enabler = Stage.Shape("Collision enabler", typeof(TowerCollisionEnabler));
		var cubes = new GameObject[cubeCount];
		for (int i = 0; i < cubeCount; i++)
		{
			GameObject target = Stage.Shape("Drag target", typeof(Rigidbody), typeof(FixedJoint));
			// Cubes sit in a row along z, 0.4 apart: cube 2 starts at z 0.2 + 0.8 = 1.0, clear of
			// the goal at z -0.83.
			cubes[i] = Stage.Box("Cube" + i, new Vector3(0, 0.75f, 0.2f + 0.4f * i), new Vector3(0.3f, 0.3f, 0.3f), typeof(Rigidbody), typeof(DragControl));
			Drag(cubes[i]).snapPlane = plane;
			Drag(cubes[i]).dragTarget = target;
		}
		return stage.Game<Tower>(g =>
		{
			g.timerObject = Timers(4);
			g.cubes = cubes;
			g.goal = goal;
			g.collisionEnabler = enabler;
		});
	}

	/// <summary>A finger carries the cube over the goal and lets go; as bodies don't move in the stand-in, the
	/// joint's pull, the fall to y and the goal's trigger are done here.</summary>
	static void Drag(Stage stage, Tower game, GameObject cube, float y, string trigger = "OnTriggerEnter")
	{
		// The finger lands on the cube's screen point, then moves to the spot over the goal on the
		// snap plane.
		stage.Touch(stage.ScreenPoint(cube.transform.position), TouchPhase.Began);
		stage.Touch(stage.ScreenPoint(dragPoint), TouchPhase.Moved);
		// The cube keeps the drag target's z, so it lines up with the goal's column.
		cube.transform.position = new Vector3(0, y, Drag(cube).dragTarget.transform.position.z);
		stage.Step();
		// The goal is told of the cube directly, as the trigger it would get from the cube
		// entering or leaving it.
		game.goal.SendMessage(trigger, cube.collider);
	}

	[Fact]
	public void TowerWinsWhenTheCubesAreDraggedOntoTheGoalInOrder()
	{
		using (var stage = new Stage())
		{
			Tower game = StartTower(stage, 3);
			// Cubes can't be dragged during the countdown, so dragging waits until the first cube
			// accepts input.
			stage.RunUntil(() => Drag(game.cubes[0]).canInteract);
			// Each cube lands 0.3 higher, the height of one cube: 0.75, 1.05 and 1.35.
			for (int i = 0; i < 3; i++) Drag(stage, game, game.cubes[i], 0.75f + 0.3f * i);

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
			// After the countdown only the first cube is free; a touch on the second must not
			// start a drag.
			stage.Countdown();
			stage.Touch(stage.ScreenPoint(second.transform.position), TouchPhase.Began);
			Assert.False(Drag(second).dragging);
			stage.Step();

			Drag(stage, game, first, 0.75f);
			// Lifting the first cube out again sends the exit trigger, so the goal no longer
			// counts it.
			Drag(stage, game, first, 3f, "OnTriggerExit");
			Drag(stage, game, second, 0.75f);
			// The second cube now sits at the bottom with the first on top, the wrong order,
			// though the goal holds two items.
			Drag(stage, game, first, 1.05f);
			Assert.Equal(2, ((TowerGoal)game.goal.GetComponent(typeof(TowerGoal))).itemCount);

			Score score = stage.Result();
			Assert.False(score.success);
			// A wrong stack does not end the game at once; the fail comes when the timers run out
			// at about 16 s.
			Assert.InRange(score.time, 15.9f, 16.2f);
		}
	}

	static Axis StartAxis(Stage stage)
	{
		Scene(stage);
		// Both buttons share one flat size and sit 1 unit apart in x, one on each side of the
		// centre.
		var size = new Vector3(0.3f, 0.1f, 0.3f);
		GameObject r = Stage.Box("Red button", new Vector3(-0.5f, 0.8f, 0), size, typeof(PedestalButtonController));
		GameObject b = Stage.Box("Blue button", new Vector3(0.5f, 0.8f, 0), size, typeof(PedestalButtonController));
		return stage.Game<Axis>(g =>
		{
			g.floorColourChanger = Stage.Shape("Floor colour");
			g.redZoneMarkerStart = Stage.Shape("Red start"); g.redZoneMarkerEnd = Stage.Shape("Red end"); g.redExpander = Stage.Shape("Red bar");
			g.blueZoneMarkerStart = Stage.Shape("Blue start"); g.blueZoneMarkerEnd = Stage.Shape("Blue end"); g.blueExpander = Stage.Shape("Blue bar");
			g.redButtonGameObject = r;
			g.blueButtonGameObject = b;
		});
	}

	/// <summary>Presses each button as its bar reaches the given share of its length (two fingers at once if need be).</summary>
	static void StopBars(Stage stage, Axis game, float redAt, float blueAt)
	{
		bool redDone = false, blueDone = false;
		// Each frame, a bar whose z scale has reached its threshold gets one Began touch on its
		// button, and a bar is pressed only once. If both cross in the same frame, two fingers
		// with ids 0 and 1 press together.
		stage.RunUntil(() =>
		{
			var touches = new List<UnityEngine.Touch>();
			if (!redDone && (redDone = game.redExpander.transform.localScale.z >= redAt)) touches.Add(Finger(stage, 0, game.redButtonGameObject));
			if (!blueDone && (blueDone = game.blueExpander.transform.localScale.z >= blueAt)) touches.Add(Finger(stage, 1, game.blueButtonGameObject));
			// Touches are replaced every frame, so a press lasts one frame and frames with no
			// crossing send no touches.
			Engine.touches = touches.ToArray();
			return redDone && blueDone;
		}, 10);
		// One more step lets the game handle the last press before the result is read.
		stage.Step();
	}

	[Fact]
	public void AxisWinsWhenBothBarsStopInTheirZones()
	{
		using (var stage = new Stage())
		{
			Axis game = StartAxis(stage);
			stage.Countdown();
			// The zones run from 80% to 90% of each bar: stop both in the middle.
			StopBars(stage, game, 0.85f, 0.85f);

			Score score = stage.Result();
			Assert.True(score.success);
			Assert.InRange(score.accuracy, 70f, 100f);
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
			Axis game = StartAxis(stage);
			stage.Countdown();
			// When stopEarly is set the red bar stops at half length, outside its zone. Otherwise
			// neither button is pressed and both bars run out.
			if (stopEarly) StopBars(stage, game, 0.5f, 0.85f);

			Score score = stage.Result();
			Assert.False(score.success);
			Assert.Equal(0f, score.accuracy);
			// The time is checked only for bars left to run out, which end in about 2.5 to 3.6 s.
			if (!stopEarly) Assert.InRange(score.time, 2.5f, 3.6f);
		}
	}

	static Eliminate StartEliminate(Stage stage, GameObject[] buttons)
	{
		return stage.Game<Eliminate>(g =>
		{
			// The game gets the shared parent of the grid rather than the array.
			g.buttons = buttons[0].transform.parent.gameObject;
			g.timerObject = Timers(3);
			g.buttonMat = Materials();
		});
	}

	[Fact]
	public void EliminateWinsWhenAll45ButtonsArePressedInTheTime()
	{
		using (var stage = new Stage())
		{
			Scene(stage);
			GameObject[] buttons = Grid(45, 9, 0.25f, typeof(EliminateButtonController));
			Eliminate game = StartEliminate(stage, buttons);
			// Taps count only once the game is running, so they wait for it.
			stage.RunUntil(() => game.running);
			foreach (GameObject button in buttons) stage.Tap(button);

			Score score = stage.Result();
			Assert.True(score.success);
			// Pressing all 45 buttons gives full accuracy.
			Assert.Equal(100f, score.accuracy, 3);
			Assert.InRange(score.time, 2.9f, 3.2f);
			// On a win the pressed buttons show the third material.
			Assert.Same(game.buttonMat[2], buttons[0].renderer.material);
		}
	}

	[Fact]
	public void EliminateCountsAButtonOnceAndNotBeforeTheStartThenFailsWhenTimeRunsOut()
	{
		using (var stage = new Stage())
		{
			Scene(stage);
			GameObject[] buttons = Grid(45, 9, 0.25f, typeof(EliminateButtonController));
			Eliminate game = StartEliminate(stage, buttons);
			// This tap comes before the start and must not count, so button 44 is never pressed.
			stage.Tap(buttons[44]);
			stage.RunUntil(() => game.running);
			// Button 0 is pressed again in the loop below; that second press must not add a count.
			stage.Tap(buttons[0]);
			foreach (GameObject button in buttons.Take(44)) stage.Tap(button);

			Score score = stage.Result();
			Assert.False(score.success);
			// 44 of 45 buttons pressed gives about 97.78%.
			Assert.Equal(100f * 44 / 45, score.accuracy, 3);
			// With one button left the game runs its full time of about 25 s and then fails.
			Assert.InRange(score.time, 24.9f, 25.1f);
			// On a fail the pressed buttons show the second material.
			Assert.Same(game.buttonMat[1], buttons[0].renderer.material);
		}
	}

	static Symmetry StartSymmetry(Stage stage)
	{
		Scene(stage);
		GameObject marker = Prefab("Marker", typeof(MeshRenderer), typeof(MarkerController));
		GameObject box = Prefab("Box", typeof(BoxCollider), typeof(MeshRenderer), typeof(SymmetryBox));
		return stage.Game<Symmetry>(g =>
		{
			g.markerPrefab = marker;
			g.boxPrefab = box;
			g.flippedFloorTexture = new Texture2D();
			g.floorAnimationTexture = new Texture2D();
		});
	}

	/// <summary>The boxes to set: where the markers stood, mirrored as the player turned round.</summary>
	static List<SymmetryBox> MirroredBoxes(Stage stage, Symmetry game)
	{
		stage.Countdown();
		// The marker positions are read once the countdown is over; five markers are expected.
		Vector3[] marks = Find(typeof(MarkerController)).Select(m => ((MarkerController)m).transform.position).ToArray();
		Assert.Equal(5, marks.Length);
		// The 25 boxes appear later, after the floor has flipped.
		stage.RunUntil(() => Find(typeof(SymmetryBox)).Length == 25);
		Assert.Same(game.flippedFloorTexture, GameObject.Find("Floor").renderer.material.mainTexture);
		// Turned round, the player looks down on the new grid.
		stage.camera.transform.position = new Vector3(0, 2.5f, -1.05f);
		stage.camera.transform.rotation = Quaternion.Euler(90, 0, 0);
		// Mirroring keeps x and negates z: a marker at (0.28, 0.56) maps to the box at (0.28,
		// -0.56).
		return marks.Select(m => BoxAt(m.x, -m.z)).ToList();
	}

	static SymmetryBox BoxAt(float x, float z)
	{
		// Single requires exactly one box within 0.01 of the point in both x and z, so a missing
		// or doubled box throws.
		return Find(typeof(SymmetryBox)).Cast<SymmetryBox>()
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
			// The boxes only appear after the markers and the floor flip, so even a quick win
			// takes about 14.5 to 15.5 s.
			Assert.InRange(score.time, 14.5f, 15.5f);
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
			// A second tap turns the same box off again.
			stage.Tap(mirrored[0].gameObject);
			Assert.False(mirrored[0].boxOn);
			foreach (SymmetryBox box in mirrored.Take(4)) stage.Tap(box.gameObject);
			Vector3 last = mirrored[4].transform.position;
			// The box 0.28 over from the last mirrored box, toward the centre in x, takes the
			// fifth place.
			stage.Tap(BoxAt(last.x > 0 ? last.x - 0.28f : last.x + 0.28f, last.z).gameObject);
			stage.Tap(mirrored[4].gameObject);
			// Five boxes are already on, so the last mirrored box stays off when tapped.
			Assert.False(mirrored[4].boxOn);

			Score score = stage.Result();
			Assert.False(score.success);
			// The wrong pattern scores zero.
			Assert.Equal(0f, score.accuracy);
		}
	}

	static Chase StartChase(Stage stage)
	{
		Scene(stage);
		GameObject[] buttons = Grid(9, 3, 0.5f, typeof(ChaseButtonController));
		return stage.Game<Chase>(g =>
		{
			g.buttons = buttons[0].transform.parent.gameObject;
			g.buttonArray = buttons;
			g.timerObject = Timers(3);
			g.buttonMat = Materials();
		});
	}

	// The button the player sees lit red.
	static GameObject Lit(Chase game)
	{
		// Exactly one button must show the second material; Single throws if none or more than one
		// does.
		return game.buttonArray.Single(b => b.renderer.material == game.buttonMat[1]);
	}

	[Fact]
	public void ChaseWinsWhenTheLitButtonIsPressed35Times()
	{
		using (var stage = new Stage())
		{
			Chase game = StartChase(stage);
			stage.RunUntil(() => game.running);
			// Each press of the lit button lights another, so the lit button is looked up again
			// before every tap.
			for (int i = 0; i < 35; i++) stage.Tap(Lit(game));

			Score score = stage.Result();
			Assert.True(score.success);
			Assert.Equal(100f, score.accuracy, 3);
			Assert.InRange(score.time, 2.2f, 2.5f);
			// On a win every button shows the third material.
			Assert.All(game.buttonArray, b => Assert.Same(game.buttonMat[2], b.renderer.material));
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
			// This press comes before the start and must not count.
			stage.Tap(game.buttonArray[4]);
			stage.RunUntil(() => game.running);
			stage.Tap(Lit(game));
			stage.Tap(Lit(game));
			// The tap goes to the first button that is not lit; without it, the game waits until
			// time runs out.
			if (pressUnlit) stage.Tap(game.buttonArray.First(b => b != Lit(game)));

			Score score = stage.Result();
			Assert.False(score.success);
			// Two correct presses out of 35 give about 5.714%.
			Assert.Equal(100f * 2 / 35, score.accuracy, 3);
			// An unlit press fails at once, about 0.1 to 0.3 s in; otherwise the game fails when
			// time runs out at about 20 s.
			Assert.InRange(score.time, pressUnlit ? 0.1f : 19.9f, pressUnlit ? 0.3f : 20.1f);
			// On a fail every button shows the second material.
			Assert.All(game.buttonArray, b => Assert.Same(game.buttonMat[1], b.renderer.material));
		}
	}

	static void Scene(Stage stage)
	{
		stage.StartMaster(Master.PlayMode.Practice);
		stage.GameScene();
	}

	/// <summary>Buttons in a grid facing the camera, under one parent for the game's broadcasts.</summary>
	static GameObject[] Grid(int count, int columns, float gap, params Type[] components)
	{
		var parent = new GameObject("Buttons");
		var buttons = new GameObject[count];
		for (int i = 0; i < count; i++)
		{
			// Buttons fill rows of columns, centred in x and stacked up from y 0.5. With 9 columns
			// and gap 0.25, button 10 is in column 1, row 1: x = 0.25 × (1 − 4) = −0.75 and y =
			// 0.75.
			buttons[i] = Stage.Box("Button", new Vector3(gap * (i % columns - (columns - 1) / 2f), 0.5f + gap * (i / columns), 0), new Vector3(0.2f, 0.2f, 0.05f), components);
			// Parenting all the buttons to one object lets the game reach every button from the
			// single parent it is given.
			buttons[i].transform.parent = parent.transform;
		}
		return buttons;
	}

	static GameObject Prefab(string name, params Type[] components)
	{
		GameObject go = Engine.Prefab(name);
		// Components are added in the order given.
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	static DragControl Drag(GameObject cube) { return (DragControl)cube.GetComponent(typeof(DragControl)); }

	static UnityEngine.Touch Finger(Stage stage, int id, GameObject on)
	{
		// The touch is a Began at the object's screen point, with no movement.
		return new UnityEngine.Touch(id, TouchPhase.Began, stage.ScreenPoint(on.transform.position), Vector2.zero);
	}

	static UnityEngine.Object[] Find(Type type) { return UnityEngine.Object.FindObjectsOfType(type); }

	static Material[] Materials() { return new[] { new Material(), new Material(), new Material() }; }

	static GameObject[] Timers(int count)
	{
		// Each timer is its own shape with a timer bar component.
		return Enumerable.Range(0, count).Select(i => Stage.Shape("Timer", typeof(TimerBarController))).ToArray();
	}
}
