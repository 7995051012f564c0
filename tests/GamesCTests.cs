/*
 * Plays Perimeter, Exact, Invert, Pulse, Succession, Calculate and Composure in practice mode,
 * from scripted input to the Score the master receives, and then the ways each one is lost.
 * Practice builds every stage. Each per-game helper makes the scene, wires it through stage.Game
 * and drives it with taps, swipes, touches or the on-screen keyboard. It either returns the score
 * or leaves the test to fetch it with stage.Result. Lost is the shared check for a failure with
 * zero accuracy.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Perimeter, Exact, Invert, Pulse, Succession, Calculate and Composure, each played in practice
/// (level 2) from its start to the score Master receives, then the fault paths of its rule.
/// </summary>
public class GamesCTests
{
	/// <summary>
	/// Small boxes at height 0.5 placed along x; the controller type decides which game reads the
	/// press.
	/// </summary>
	static GameObject Button(string name, float x, Type controller)
	{
		return Stage.Box(name, new Vector3(x, 0.5f, 0), new Vector3(0.4f, 0.1f, 0.4f), controller);
	}

	/// <summary>
	/// A bare light for the games that take a pedestal light.
	/// </summary>
	static Light Lamp() { return (Light)new GameObject("Pedestal light").AddComponent(typeof(Light)); }

	/// <summary>
	/// The master starts in practice mode before the game scene is built. The caller owns the
	/// returned stage and disposes it with using.
	/// </summary>
	static Stage Practice()
	{
		var stage = new Stage();
		stage.StartMaster(Master.PlayMode.Practice);
		stage.GameScene();
		return stage;
	}

	static void Lost(Score score)
	{
		Assert.False(score.success);
		Assert.Equal(0, score.accuracy);
	}

	// ---- Perimeter: one press starts the marker round the square, a second stops it.

	static readonly float cell = 0.39375f;

	/// <summary>Stops the marker where it stands the given number of cells after the start cell, once it has set off.</summary>
	static Score Perimeter(int cellsPastStart)
	{
		// The marker starts at (0, 0.6, 1.6), and the stop point is cellsPastStart cells of
		// 0.39375 along -x. So 1 gives x -0.39375 and -1 gives +0.39375. The first wait lets the
		// marker leave the start, so with 0 the second wait ends only when the marker comes back
		// after a lap.
		using (Stage stage = Practice())
		{
			GameObject button = Button("Button", 0, typeof(PerimeterButtonController));
			GameObject marker = Stage.Shape("Marker");
			marker.transform.position = new Vector3(0, 0.6f, 1.6f);
			stage.Game<Perimeter>(g => g.marker = marker);
			Vector3 start = marker.transform.position, stop = start + new Vector3(-cell * cellsPastStart, 0, 0);
			stage.Tap(button);
			stage.RunUntil(() => marker.transform.position != start);
			// Positions are compared exactly, so the wait ends only on a frame where the marker
			// sits on that point.
			stage.RunUntil(() => marker.transform.position == stop);
			stage.Tap(button);
			return stage.Result();
		}
	}

	[Fact]
	public void PerimeterMarkerStoppedOnTheStartCellAfterOneLapWins()
	{
		Score score = Perimeter(0);
		Assert.True(score.success);
		Assert.Equal(100, score.accuracy);
		Assert.Equal(GameInfo.GameId.Perimeter, score.gameId);
		Assert.InRange(score.time, 6.0f, 6.3f);
	}

	[Theory]
	[InlineData(1)]
	[InlineData(-1)]
	public void PerimeterMarkerStoppedOneCellOffTheStartLoses(int cellsPastStart)
	{
		Lost(Perimeter(cellsPastStart));
	}

	// ---- Exact: the pedestal pressed exactly 20 times in the 5 s of level 2.

	static Score Exact(int inTime, int late)
	{
		// inTime presses follow the countdown directly. The display shows ?? once time is up, and
		// the late presses come after that. After the result the display must show only the
		// in-time count.
		using (Stage stage = Practice())
		{
			GameObject button = Button("Pedestal", 0, typeof(PedestalButtonController));
			GameObject display = Stage.Shape("Display", typeof(TextMesh));
			stage.Game<Exact>(g =>
			{
				g.timerObject = Stage.Shape("Timer", typeof(TimerBarController));
				g.display = display;
				g.floorColourChanger = Stage.Shape("Floor colour");
				g.pedestalLight = Lamp();
			});
			stage.Countdown();
			for (int i = 0; i < inTime; i++) stage.Tap(button);
			TextMesh text = (TextMesh)display.GetComponent(typeof(TextMesh));
			stage.RunUntil(() => text.text == "??");
			for (int i = 0; i < late; i++) stage.Tap(button);
			Score score = stage.Result();
			Assert.Equal(inTime.ToString(), text.text);
			return score;
		}
	}

	[Fact]
	public void ExactTwentyPressesInTheTimeWin()
	{
		Score score = Exact(20, 0);
		Assert.True(score.success);
		Assert.Equal(100, score.accuracy);
		Assert.InRange(score.time, 9.4f, 9.7f);
	}

	/// <summary>
	/// Each case ends a single press away from 20. The expected 95 is 100 * 19 / 20, one press
	/// costing 5 points.
	/// </summary>
	[Theory]
	[InlineData(19, 0)]
	[InlineData(21, 0)]
	[InlineData(19, 1)]
	public void ExactOnePressOffOrTooLateLoses(int inTime, int late)
	{
		Score score = Exact(inTime, late);
		Assert.False(score.success);
		Assert.Equal(95, score.accuracy, 3);
	}

	// ---- Invert: swipe up flips the cylinder in front, swipe right walks on to the next.

	static void Swipe(Stage stage, float x, float y)
	{
		// Every swipe starts at (240, 100). x 200 is a right swipe, y 200 an up swipe, and (80,
		// 200) mixes the two.
		var from = new Vector2(240, 100);
		var to = from + new Vector2(x, y);
		stage.Touch(from, TouchPhase.Began);
		stage.Touch(to, TouchPhase.Moved);
		stage.Touch(to, TouchPhase.Ended);
	}

	/// <summary>
	/// Hands the game the cylinder prefab with a renderer, a SwipeControl object, four timer bars,
	/// both arrows and a lamp.
	/// </summary>
	static Invert InvertScene(Stage stage)
	{
		GameObject cylinder = Engine.Prefab("Cylinder");
		cylinder.AddComponent(typeof(MeshRenderer));
		var swipe = new GameObject("Swipe controller");
		swipe.AddComponent(typeof(SwipeControl));
		return stage.Game<Invert>(g =>
		{
			g.cylinder = cylinder;
			g.swipeController = swipe;
			g.timerObject = Enumerable.Range(0, 4).Select(i => Stage.Shape("Timer " + i, typeof(TimerBarController))).ToArray();
			g.swipeArrow = Stage.Shape("Swipe arrow");
			g.swipeArrowUp = Stage.Shape("Swipe arrow up");
			g.pedestalLight = Lamp();
		});
	}

	[Fact]
	public void InvertEveryCylinderFlippedInTurnWinsWithThePlayerSixUnitsOut()
	{
		using (Stage stage = Practice())
		{
			Invert invert = InvertScene(stage);
			Transform player = GameObject.Find("Player").transform;
			stage.Countdown();
			// For each of 15 cylinders: from the second on, wait for a swipe to be accepted and
			// walk right. Then wait again and check the player is 6 units from the vertical axis
			// through the origin and faces the cylinder (dot of the flat unit vectors ≈ 1).
			// Finally flip it with an up swipe.
			for (int i = 0; i < 15; i++)
			{
				if (i > 0)
				{
					stage.RunUntil(() => invert.waitForSwipe);
					Swipe(stage, 200, 0);
				}
				stage.RunUntil(() => invert.waitForSwipe);
				Vector3 p = player.position, c = invert.cylinderList[i].transform.position;
				Assert.Equal(6, new Vector2(p.x, p.z).magnitude, 3);
				Assert.Equal(1, Vector3.Dot(new Vector3(p.x, 0, p.z).normalized, new Vector3(c.x, 0, c.z).normalized), 4);
				Swipe(stage, 0, 200);
			}
			Score score = stage.Result();
			Assert.True(score.success);
			Assert.Equal(100, score.accuracy);
			Assert.InRange(score.time, 15, 25);
			// Flipped means the cylinder's up axis points almost straight down.
			Assert.All(invert.cylinderList, c => Assert.True(c.transform.up.y < -0.99f, "flipped"));
		}
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void InvertSloppySwipeOrTimeRunOutLoses(bool sloppy)
	{
		using (Stage stage = Practice())
		{
			InvertScene(stage);
			stage.Countdown();
			// A sloppy run is one diagonal swipe that must lose within 2.5 to 3.5 s. The other run
			// does nothing and loses when time runs out at 35 s.
			if (sloppy) Swipe(stage, 80, 200);
			Score score = stage.Result();
			Lost(score);
			Assert.InRange(score.time, sloppy ? 2.5f : 35, sloppy ? 3.5f : 35.2f);
		}
	}

	[Fact]
	public void InvertFlipStillTurningWhenTimeRunsOutEndsTheGameOnce()
	{
		using (Stage stage = Practice())
		{
			Invert invert = InvertScene(stage);
			stage.Countdown();
			// Waits until 34.8 s, 0.2 s before the limit, so the flip is still turning when time
			// expires. Practice attempts must rise by exactly one.
			stage.RunUntil(() => Time.time - invert.gameStartTime > 34.8f, 40);
			int attempts = stage.master.gameState.practiceAttempts;
			Swipe(stage, 80, 200);
			Lost(stage.Result());
			stage.Run(2);
			Assert.Equal(attempts + 1, stage.master.gameState.practiceAttempts);
		}
	}

	// ---- Pulse: one press starts the pulse, a second stops it; only full size wins.

	static Score Pulse(Func<GameObject, Func<bool>> when)
	{
		// when builds the stop condition from the expander. The first tap starts the pulse, the
		// wait allows up to 10 s, and the second tap stops it.
		using (Stage stage = Practice())
		{
			GameObject button = Button("Pedestal", 0, typeof(PedestalButtonController));
			GameObject expander = Stage.Shape("Expander");
			stage.Game<Pulse>(g => { g.expander = expander; g.pedestalLight = Lamp(); });
			stage.Step();
			stage.Tap(button);
			stage.RunUntil(when(expander), 10);
			stage.Tap(button);
			return stage.Result();
		}
	}

	[Fact]
	public void PulseStoppedAtFullSizeWins()
	{
		// Exact equality means the stop comes only on a frame where the scale is precisely 1.
		Score score = Pulse(e => () => e.transform.localScale.x == 1);
		Assert.True(score.success);
		Assert.Equal(100, score.accuracy);
		Assert.InRange(score.time, 5.1f, 5.4f);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void PulseStoppedJustShortOfFullSizeLoses(bool growing)
	{
		// growing stops at the first frame above 0.8. Otherwise full records that size 1 was
		// reached, so the stop comes while the pulse is shrinking below 1.
		bool full = false;
		Lost(Pulse(e => () =>
		{
			float size = e.transform.localScale.x;
			full |= size == 1;
			return growing ? size > 0.8f : full && size < 1;
		}));
	}

	// ---- Succession: each colour shown on the marker copied on the red (1) or blue (0) button.

	static Succession SuccessionScene(Stage stage, out GameObject red, out GameObject blue)
	{
		// Red sits at x -0.5 and blue at +0.5. The locals copy the out values because a lambda
		// cannot use out parameters.
		GameObject r = red = Button("Red", -0.5f, typeof(PedestalButtonController));
		GameObject b = blue = Button("Blue", 0.5f, typeof(PedestalButtonController));
		GameObject marker = Engine.Prefab("Marker");
		marker.AddComponent(typeof(MeshRenderer));
		return stage.Game<Succession>(g =>
		{
			g.timerObject = Stage.Shape("Timer", typeof(TimerBarController));
			g.marker = marker;
			// Two blank textures; ShowsRed treats index 1 as red.
			g.markerText = new[] { new Texture(), new Texture() };
			g.redButtonGameObject = r;
			g.blueButtonGameObject = b;
		});
	}

	static bool ShowsRed(Succession game) { return game.markerList[0].renderer.material.mainTexture == game.markerText[1]; }

	[Fact]
	public void SuccessionEveryColourCopiedWins()
	{
		using (Stage stage = Practice())
		{
			GameObject red, blue;
			Succession game = SuccessionScene(stage, out red, out blue);
			stage.Countdown();
			// Twelve flashes, each awaited for up to 2 s and answered with the matching button.
			for (int i = 0; i < 12; i++)
			{
				stage.RunUntil(() => game.markerList[0].renderer.enabled, 2);
				stage.Tap(ShowsRed(game) ? red : blue);
			}
			Score score = stage.Result();
			Assert.True(score.success);
			Assert.Equal(100, score.accuracy);
			Assert.InRange(score.time, 3, 5);
		}
	}

	[Theory]
	[InlineData("wrong colour")]
	[InlineData("ahead of the flash")]
	[InlineData("too slow")]
	public void SuccessionWrongColourPressAheadOrTimeOutLoses(string fault)
	{
		using (Stage stage = Practice())
		{
			GameObject red, blue;
			Succession game = SuccessionScene(stage, out red, out blue);
			stage.Countdown();
			stage.RunUntil(() => game.markerList[0].renderer.enabled, 2);
			GameObject right = ShowsRed(game) ? red : blue;
			if (fault == "wrong colour") stage.Tap(right == red ? blue : red);
			// The second press comes before any new flash. Both this and the wrong colour must
			// lose at the press, well under the 10 s of the too slow case.
			if (fault == "ahead of the flash") { stage.Tap(right); stage.Tap(right); }
			Score score = stage.Result();
			Lost(score);
			if (fault == "too slow") Assert.InRange(score.time, 10, 10.2f);
			else Assert.True(score.time < 5, "lost at the press, not at the end of the time");
		}
	}

	// ---- Calculate: two counts flashed row by row on the grid, their sum typed on the keyboard.

	static Calculate CalculateScene(Stage stage)
	{
		GameObject marker = Engine.Prefab("Marker");
		marker.AddComponent(typeof(MeshRenderer));
		return stage.Game<Calculate>(g => { g.marker = marker; g.display = Stage.Shape("Display", typeof(TextMesh)); });
	}

	/// <summary>Counts the markers lit in each row as it flashes, until the keyboard opens.</summary>
	static int CountFlashes(Stage stage, Calculate game)
	{
		// A row's lit count is added only on the frame its flash begins, while lit is still false,
		// so a row shown over several frames counts once. The wait ends when a keyboard opens,
		// within 15 s.
		int seen = 0;
		bool lit = false;
		stage.Countdown();
		stage.RunUntil(() =>
		{
			int n = game.markerList.Count(m => m.renderer.enabled);
			if (n > 0 && !lit) seen += n;
			lit = n > 0;
			return TouchScreenKeyboard.last != null;
		}, 15);
		return seen;
	}

	static void Type(Stage stage, string text)
	{
		// Fills in the latest keyboard, marks it done, and allows 0.5 s for the game to read it.
		TouchScreenKeyboard keyboard = TouchScreenKeyboard.last;
		keyboard.text = text;
		keyboard.done = true;
		stage.Run(0.5f);
	}

	[Fact]
	public void CalculateTheSumTypedWins()
	{
		using (Stage stage = Practice())
		{
			Calculate game = CalculateScene(stage);
			int sum = CountFlashes(stage, game);
			Assert.InRange(sum, 20, 24);
			Type(stage, sum.ToString());
			Score score = stage.Result();
			Assert.True(score.success);
			Assert.Equal(100, score.accuracy);
			Assert.InRange(score.time, 2.2f, 2.9f);
		}
	}

	[Fact]
	public void CalculateAsksAgainForOneDigitOrNoNumberAndAWrongSumLoses()
	{
		using (Stage stage = Practice())
		{
			Calculate game = CalculateScene(stage);
			int sum = CountFlashes(stage, game);
			// Neither a single digit nor non-numeric text ends the game: a new, unfinished
			// keyboard must open with no score yet. Only a sum one off the count then loses.
			foreach (string text in new[] { "7", "2x" })
			{
				TouchScreenKeyboard asked = TouchScreenKeyboard.last;
				Type(stage, text);
				Assert.NotSame(asked, TouchScreenKeyboard.last);
				Assert.False(TouchScreenKeyboard.last.done);
				Assert.Null(stage.master.currentScore);
			}
			Type(stage, (sum + 1).ToString());
			Lost(stage.Result());
		}
	}

	// ---- Composure: the finger holds the start zone, slides onto the ring, follows it as it
	// turns and reaches the end zone. The scene: a ring of radius 1 facing the camera 3 units off
	// (within ObjectTouch's reach); the ring is a segment turning with its centre, the zones are
	// fixed segments just in front of it, the start beside the ring's start, the end where the
	// ring arrives after some 16.6 s.

	static readonly Vector3 centre = new Vector3(0, 1, -2);

	/// <summary>
	/// A thin box placed at the ring centre and turned about z by angle. Its collider centre sits 1
	/// unit up locally, which puts the segment on the radius-1 circle at that angle. z moves the
	/// collider along local z, and the zones use -0.03.
	/// </summary>
	static GameObject Arc(string name, Transform parent, float angle, float z)
	{
		GameObject go = Stage.Box(name, centre, new Vector3(0.36f, 0.22f, 0.05f), typeof(ObjectTouch));
		go.transform.parent = parent;
		go.transform.rotation = Quaternion.Euler(0, 0, angle);
		((BoxCollider)go.collider).center = new Vector3(0, 1, z);
		return go;
	}

	/// <summary>The middle of the segment's face towards the camera.</summary>
	static Vector2 On(Stage stage, GameObject arc)
	{
		var box = (BoxCollider)arc.collider;
		// The collider centre is moved half its 0.05 depth towards -z, then taken to world space
		// and on to the screen. For a zone that face lies at local z -0.055; for the ring it lies
		// at -0.025.
		return stage.ScreenPoint(arc.transform.TransformPoint(box.center - new Vector3(0, 0, box.size.z / 2)));
	}

	static Composure ComposureScene(Stage stage, out GameObject start, out GameObject ring, out GameObject end)
	{
		new GameObject("Fly By Camera").AddComponent(typeof(Camera)).transform.position = new Vector3(3, 2, -6);
		var ringCentre = new GameObject("Ring centre");
		ringCentre.transform.position = centre;
		// Only the ring is parented to the turning centre; the zones have no parent and stay where
		// they are built.
		GameObject r = ring = Arc("Ring", ringCentre.transform, 0, 0);
		GameObject s = start = Arc("Start zone", null, 0, -0.03f);
		GameObject e = end = Arc("End zone", null, -210, -0.03f);
		var edge = new GameObject("Ring edge");
		edge.transform.position = centre;
		var target = new GameObject("Camera target");
		target.transform.parent = edge.transform;
		var trail = new GameObject("Finger trail");
		trail.AddComponent(typeof(LineRenderer));
		GameObject marker = Stage.Shape("Start marker");
		Composure game = stage.Game<Composure>(g =>
		{
			g.ring = r; g.ringSafeZoneStart = s; g.ringSafeZoneEnd = e;
			g.ringCentre = ringCentre; g.ringEdge = edge; g.cameraTarget = target;
			g.fingerTrail = trail; g.startMarker = marker;
			g.startMarkerTextures = new[] { new Texture(), new Texture() };
		});
		stage.Step();
		// Waits up to 5 s for the start marker to appear, then presses on the start zone and holds
		// there for 30 stationary touches.
		stage.RunUntil(() => marker.activeSelf, 5);
		stage.Touch(On(stage, s), TouchPhase.Began);
		for (int i = 0; i < 30; i++) stage.Touch(On(stage, s), TouchPhase.Stationary);
		return game;
	}

	/// <summary>The finger on the turning ring, frame by frame, until the game ends or the time is up.</summary>
	static void Follow(Stage stage, GameObject ring, float seconds)
	{
		// Each frame the finger moves to the ring's current screen point. The loop stops early
		// once a score exists.
		for (float t = 0; t < seconds && stage.master.currentScore == null; t += Stage.Frame)
			stage.Touch(On(stage, ring), TouchPhase.Moved);
	}

	[Fact]
	public void ComposureRingFollowedFromTheStartZoneToTheEndZoneWins()
	{
		using (Stage stage = Practice())
		{
			GameObject start, ring, end;
			ComposureScene(stage, out start, out ring, out end);
			// The loop allows up to 25 s and ends when the game does. The finger then lifts on the
			// end zone.
			Follow(stage, ring, 25);
			stage.Touch(On(stage, end), TouchPhase.Ended);
			Score score = stage.Result();
			Assert.True(score.success);
			Assert.InRange(score.accuracy, 95, 100);
			Assert.InRange(score.time, 16, 17.5f);
		}
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ComposureRingLetGoOrEndZoneReachedBeforeHalfTheTurnLoses(bool early)
	{
		using (Stage stage = Practice())
		{
			GameObject start, ring, end;
			ComposureScene(stage, out start, out ring, out end);
			Follow(stage, ring, 5);
			// After 5 s, early slides the finger onto the end zone while it is still down;
			// otherwise the finger lifts on the ring. Both must lose at about 5 s.
			stage.Touch(On(stage, early ? end : ring), early ? TouchPhase.Moved : TouchPhase.Ended);
			Score score = stage.Result();
			Lost(score);
			Assert.InRange(score.time, 5, 5.2f);
		}
	}
}
