/*
 * Drives whole shell flows through a scripted engine. Shell.Scenes registers digit textures and a
 * level loader which, on every load, builds a camera, touch controller and floor and then the
 * screen for that level name, wiring each screen's fields the way the tests later read them.
 * Shell.Play ends whichever Game the last load made with a chosen success and accuracy, then runs
 * on until Master has loaded the result level. The tests set a Master's game state, load or
 * trigger a level, and assert on screen texts, shown texture names and the profile line saved for
 * the playing profile.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The scenes around the games, built as the editor lays them out (no scene files exist), and
/// the end of a game as Game scores it. Both test files of the shell use them.
/// </summary>
static class Shell
{
	/// <summary>Builds each level the shell loads; art for lives and money is placed so the shown number can be read.</summary>
	public static void Scenes(Stage stage)
	{
		// Each texture is named after its key, so Shown reads a displayed count back as a string
		// such as "lives/4"; lives run 0 to 9, money 1 to 8.
		for (int i = 0; i <= 9; i++) Resources.assets["lives/" + i] = new Texture { name = "lives/" + i };
		for (int i = 1; i <= 8; i++) Resources.assets["money/" + i] = new Texture { name = "money/" + i };
		// Called with each level name Master loads, and it builds a fresh set of objects every
		// time.
		Engine.loader = level =>
		{
			var cam = new GameObject("Main Camera");
			cam.tag = "MainCamera";
			cam.AddComponent(typeof(Camera));
			cam.transform.position = new Vector3(0, 1, -5);
			new GameObject("Touch controller").AddComponent(typeof(TouchController));
			new GameObject("Floor").AddComponent(typeof(FloorController));
			GameInfo.GameId id = GameInfo.GetGameIdFromGameName(level);
			// Branches are tried in order and the game-id lookup comes last, so a name caught
			// earlier, such as one ending in " win", gets that screen and not a game; a name
			// matching nothing whose id is Unset gets only the camera, touch controller and floor.
			if (level == "Game Intro" || level == "Practice game intro") Intro(stage);
			else if (level == "Challenge simplify") stage.Game<SimplifySplashController>();
			else if (level == "Challenge money")
				stage.Game<TakeTheMoneyController>(t => { t.lives = Stage.Shape("Lives", typeof(LivesController)); t.money = Stage.Shape("Money", typeof(MoneyController)); });
			else if (level.EndsWith(" win") || level.EndsWith(" fail")) WinFail();
			else if (id != GameInfo.GameId.Unset) stage.Game<Game>(g => g.gameName = id);
		};
	}

	/// <summary>
	/// Panel parents its children in argument order, so the GetChild indices read in the lambda
	/// below depend on the argument order here; reordering a Panel call hands the intro the wrong
	/// object.
	/// </summary>
	static void Intro(Stage stage)
	{
		GameObject options = Panel("Options", Button("Simplify", new Vector3(0, 2.65f, -1), "ChallengeSimplify"),
			Button("Trial run", new Vector3(0, 2.65f, 0), "ChallengeTrialRun"),
			Button("Take the money", new Vector3(0, 2.65f, 1), "ChallengeTakeTheMoney"), Stage.Shape("Statistics", typeof(TextMesh)));
		GameObject instructions = Panel("Instructions", Stage.Shape("Instructions text", typeof(TextMesh)));
		GameObject help = Panel("Help", Stage.Shape("Help graphic"), Stage.Shape("Help text", typeof(TextMesh)));

		var ladder = new GameObject("Money ladder");
		// The ladder stays inactive while its fields are filled and is activated last, so its
		// controller wakes with the prefab and textures in place.
		ladder.SetActive(false);
		var rows = (MoneyLadderController)ladder.AddComponent(typeof(MoneyLadderController));
		rows.moneyRowPrefab = Engine.Prefab("Money row");
		rows.moneyRowPrefab.AddComponent(typeof(MeshRenderer));
		// Seven textures per state, one per challenge round; the challenge intro test reads rows
		// named "on 0" to "off 6".
		rows.onState = Textures("on");
		rows.offState = Textures("off");
		rows.nextState = Textures("next");
		ladder.SetActive(true);

		stage.Game<GameIntro>(g =>
		{
			g.title = Stage.Shape("Title", typeof(TitleController));
			g.instructions = instructions;
			g.instructionsText = instructions.transform.GetChild(0).GetComponent<TextMesh>();
			g.gameOptions = options;
			g.simplifyButton = options.transform.GetChild(0).gameObject;
			g.trialRunButton = options.transform.GetChild(1).gameObject;
			g.takeTheMoneyButton = options.transform.GetChild(2).gameObject;
			g.gameStatsText = options.transform.GetChild(3).GetComponent<TextMesh>();
			g.helpPanel = help;
			g.helpGraphic = help.transform.GetChild(0).gameObject;
			g.helpText = help.transform.GetChild(1).GetComponent<TextMesh>();
			g.enterButton = Button("Enter", new Vector3(0, 1, 0), "", true);
			g.backgroundFader = Stage.Shape("Fader");
			g.lives = Stage.Shape("Lives", typeof(LivesController));
		});
	}

	/// <summary>
	/// Inactive until every field is set, as with the ladder. Some fields set here are found null
	/// in later results, such as the menu button after the final round, so they are removed after
	/// this setup and tests check them with == null.
	/// </summary>
	static void WinFail()
	{
		var go = new GameObject("Result");
		go.SetActive(false);
		var screen = (WinFailController)go.AddComponent(typeof(WinFailController));
		screen.gameStatsText = Stage.Shape("Statistics", typeof(TextMesh)).GetComponent<TextMesh>();
		screen.stars = Stage.Shape("Stars", typeof(StarsController));
		var stars = screen.stars.GetComponent<StarsController>();
		// Five stars named Star 1 to Star 5; texture 0 is the full star and texture 1 the half.
		stars.stars = Enumerable.Range(1, 5).Select(i => Stage.Shape("Star " + i)).ToArray();
		stars.textures = new[] { new Texture { name = "full" }, new Texture { name = "half" } };
		screen.playAgainButton = Button("Play again", new Vector3(0, 1, 0), "ChallengeTryAgain");
		screen.simplifyButton = Button("Simplify", new Vector3(1.5f, 1, 0), "ChallengeSimplify");
		screen.menuButton = Button("Menu", new Vector3(-1.5f, 1, 0), "Play", true);
		screen.lives = Stage.Shape("Lives", typeof(LivesController));
		screen.money = Stage.Shape("Money", typeof(MoneyController));
		screen.titleFail = Stage.Shape("Fail title");
		screen.titleDefeated = Stage.Shape("Defeated title");
		go.SetActive(true);
	}

	static Texture[] Textures(string state) { return Enumerable.Range(0, 7).Select(i => new Texture { name = state + " " + i }).ToArray(); }

	static GameObject Panel(string name, params GameObject[] children)
	{
		GameObject panel = Stage.Shape(name);
		foreach (GameObject child in children) child.transform.parent = panel.transform;
		return panel;
	}

	static GameObject Button(string name, Vector3 at, string message, bool isLevelName = false)
	{
		// Only the message and its level-name flag are set on the button; the take-the-money test
		// reads the message back to see what a tap will send.
		var button = (Button3D)Stage.Box(name, at, new Vector3(0.5f, 0.5f, 0.5f), typeof(Button3D)).GetComponent(typeof(Button3D));
		button.message = message;
		button.messageIsLevelName = isLevelName;
		return button.gameObject;
	}

	public static T Find<T>() where T : Component { return (T)Object.FindObjectOfType(typeof(T)); }

	public static string Shown(GameObject display) { return display.renderer.material.mainTexture.name; }

	/// <summary>The line saved for the playing profile, read back.</summary>
	public static GameState Saved(Master master) { return new GameState(master.gameState.profileNumber, master); }

	/// <summary>Plays the loaded game for the given time to its end, as a game scores it, and lets Master move on.</summary>
	public static Score Play(Stage stage, bool success, float accuracy = 50, float seconds = 1)
	{
		// One step first, so the Game made by the last load is in place before Find looks for it.
		stage.Step();
		var game = Find<Game>();
		// The timer starts before the run, so the score's time is about the seconds given; the
		// practice result test plays 14.5 and expects 14.4 to 14.6.
		game.StartGameTimer();
		stage.Run(seconds);
		game.SetAccuracy(accuracy);
		// Ending the game scores it; the three seconds after let Master load the win or fail
		// level, which every caller asserts on next.
		game.EndGame(success);
		stage.Run(3);
		return game.score;
	}
}

public class ShellFlowTests
{
	static string Stat(GameInfo.GameId id, string averages)
	{
		// One GameStats line: the id plus one, two fields kept at 1, the thirty-value ladder and
		// the given averages, each list in braces, ending in a newline so lines can be joined.
		return ((int)id + 1) + ",1,1,{10,20,30,40,50,60,70,80,90,100,15,14,12,11,9,8,6,5,3,2,10,9,8,7,6,5,4,3,2,1},{" + averages + "}\n";
	}

	[Fact]
	public void PracticeIntroShowsThePractisedGameWithItsHelpAndEntersIt()
	{
		using (var stage = new Stage())
		{
			// Statistics as the server sent them; the challenge's game has others.
			PlayerPrefs.SetString("GameStats", Stat(GameInfo.GameId.Descent, "62.5,8.5,2.25") + Stat(GameInfo.GameId.Shatter, "11,22,33"));
			Master master = stage.StartMaster(Master.PlayMode.Practice);
			Shell.Scenes(stage);
			// The challenge game is Shatter and the practised one Descent, so Shatter's 22 showing
			// as "22.00" would mean the intro read the wrong id.
			master.gameState.gameId = (int)GameInfo.GameId.Shatter;
			master.gameState.practiceGameId = GameInfo.GameId.Descent;
			master.LoadLevel("Practice game intro");
			stage.Run(2);

			var intro = Shell.Find<GameIntro>();
			string stats = intro.gameStatsText.text;
			Assert.Contains("62.5%", stats);
			Assert.Contains("8.50", stats);
			Assert.Contains("2.25", stats);
			Assert.DoesNotContain("22.00", stats);
			Assert.DoesNotContain("{", stats);
			string shown = intro.instructionsText.text;
			// Instructions may be quoted and are wrapped at 60 characters a line; trimming the
			// quotes and joining lines with spaces must give the resource text back.
			Assert.Equal(Resources.Load("instructions/Descent").ToString(), shown.Trim('"').Replace("\n", " "));
			Assert.True(shown.Split('\n').All(line => line.Trim('"').Length <= 60));
			Assert.True(intro.instructions.activeSelf);

			// Help hides Enter, so the instructions must be shown again before the tap below can
			// reach it.
			master.ShowHelp();
			stage.Run(0.5f);
			Assert.Equal(Resources.Load("help text/Descent").ToString(), intro.helpText.text.Replace("\n", " "));
			Assert.True(intro.helpPanel.activeSelf);
			Assert.False(intro.enterButton.activeSelf);

			master.ShowInstructions();
			stage.Run(0.6f);
			// Enter's message is empty, yet the tap loads Descent, the practised game, not the
			// challenge's Shatter.
			stage.Tap(intro.enterButton);
			stage.Run(0.3f);
			Assert.Equal("Descent", Application.loadedLevelName);
			Assert.Equal(GameInfo.GameId.Descent, Shell.Find<Game>().gameName);
		}
	}

	[Fact]
	public void ChallengeIntroOffersOptionsAndSimplifyLowersTheLevelBeforeTheSplashLoadsTheGame()
	{
		using (var stage = new Stage())
		{
			Master master = stage.StartMaster(Master.PlayMode.Challenge);
			Shell.Scenes(stage);
			// Game two was won, so the update moves on to game three at skill 2 and, after its
			// transition, to the intro.
			master.gameState.currentGameNumber = 2;
			master.gameState.lastGameWasWon = true;
			master.challengeController.UpdateChallengeGameState();
			stage.Run(7);
			Assert.Equal("Game Intro", Application.loadedLevelName);
			Assert.Equal(3, master.gameState.currentGameNumber);
			Assert.Equal(2, master.gameState.skillLevel);

			master.InstructionsContinue();
			stage.Run(2);
			var intro = Shell.Find<GameIntro>();
			Assert.True(intro.gameOptions.activeSelf);
			Assert.False(intro.trialRunButton.GetComponent<Button3D>().disabled);
			// A fresh profile has all nine lives; at game three the ladder has two rows on, the
			// third next and the rest off.
			Assert.Equal("lives/9", Shell.Shown(intro.lives));
			Transform ladder = Shell.Find<MoneyLadderController>().transform;
			Assert.Equal(new[] { "on 0", "on 1", "next 2", "off 3", "off 4", "off 5", "off 6" },
				Enumerable.Range(0, 7).Select(i => Shell.Shown(ladder.GetChild(i).gameObject)));

			stage.Tap(intro.simplifyButton);
			stage.Run(0.3f);
			Assert.Equal("Challenge simplify", Application.loadedLevelName);
			// Simplify lowers skill 2 to 1 and marks the game simplified; the simplify request is
			// already cleared in the saved line.
			GameState saved = Shell.Saved(master);
			Assert.Equal(1, saved.skillLevel);
			Assert.True(saved.isSimplified);
			Assert.False(saved.simplify);

			stage.Run(4);
			Assert.Equal(GameInfo.GetLevelNameString((GameInfo.GameId)saved.gameId), Application.loadedLevelName);
			Assert.Equal(1, Shell.Find<Game>().level);
		}
	}

	[Fact]
	public void PracticeResultShowsScoreStarsAndBestThenPlaysTheSameGameAgain()
	{
		using (var stage = new Stage())
		{
			Master master = stage.StartMaster(Master.PlayMode.Practice);
			Shell.Scenes(stage);
			master.gameState.practiceGameId = GameInfo.GameId.Descent;
			master.PlayAgain();
			Score first = Shell.Play(stage, true, 75, 14.5f);
			Assert.Equal("Practice win", Application.loadedLevelName);
			var screen = Shell.Find<WinFailController>();
			// Descent, practice level 2: accuracy is not rated (10), time 14.5 rates 1, one attempt 10: 7 half stars.
			GameObject[] stars = screen.stars.GetComponent<StarsController>().stars;
			Assert.Equal(new[] { true, true, true, true, false }, stars.Select(s => s.renderer.enabled));
			Assert.Equal("half", Shell.Shown(stars[3]));
			Assert.Equal("full", Shell.Shown(stars[2]));

			stage.Tap(screen.playAgainButton);
			stage.Run(0.3f);
			Assert.Equal("Descent", Application.loadedLevelName);
			Score second = Shell.Play(stage, true, 50, 12);
			// The upper-cased template gets this play's 50.0% and time, 2 in the third slot on
			// this second play, then the first play's 75.0% and time, so the more accurate first
			// play stays the best.
			string expected = Resources.Load("TextTemplates/WinFail").ToString().ToUpper()
				.Replace("{0}", "50.0%").Replace("{1}", string.Format("{0:0.00}", second.time)).Replace("{2}", "2")
				.Replace("{3}", "75.0%").Replace("{4}", string.Format("{0:0.00}", first.time));
			Assert.Equal(expected, Shell.Find<WinFailController>().gameStatsText.text);
			Assert.InRange(first.time, 14.4f, 14.6f);
		}
	}

	[Fact]
	public void FinalRoundWonOffersTakeTheMoneyWhichShowsMoneyAndLives()
	{
		using (var stage = new Stage())
		{
			Master master = stage.StartMaster(Master.PlayMode.Challenge);
			Shell.Scenes(stage);
			GameState state = master.gameState;
			state.currentGameNumber = 7;
			state.skillLevel = 3;
			state.lives = 4;
			state.gameId = (int)GameInfo.GameId.StopZone;
			state.SetGamePlayed();
			master.ChallengeTryAgain();
			Shell.Play(stage, true, 90);
			Assert.Equal("Challenge win", Application.loadedLevelName);
			var screen = Shell.Find<WinFailController>();
			// StopZone's result uses the template without times, so only the accuracy slots and
			// the 1 of this first play are filled.
			string expected = Resources.Load("TextTemplates/WinFailNoTime").ToString().ToUpper()
				.Replace("{0}", "90.0%").Replace("{2}", "1").Replace("{3}", "90.0%");
			Assert.Equal(expected, screen.gameStatsText.text);
			Assert.Equal("money/7", Shell.Shown(screen.money));
			Assert.Equal("lives/4", Shell.Shown(screen.lives));
			Assert.True(screen.menuButton == null);
			Assert.Equal("ChallengeTakeTheMoney", screen.playAgainButton.GetComponent<Button3D>().message);

			stage.Tap(screen.playAgainButton);
			stage.Run(0.3f);
			// The money screen shows the same seven and four as the result screen, and the saved
			// line keeps StopZone's played mark.
			Assert.Equal("Challenge money", Application.loadedLevelName);
			var money = Shell.Find<TakeTheMoneyController>();
			Assert.Equal("money/7", Shell.Shown(money.money));
			Assert.Equal("lives/4", Shell.Shown(money.lives));
			GameState saved = Shell.Saved(master);
			Assert.True(saved.moneyWasTaken);
			Assert.Equal('1', saved.playedGames[(int)GameInfo.GameId.StopZone]);
		}
	}
}
