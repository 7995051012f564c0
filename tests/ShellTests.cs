/*
 * Drives the menu screens built by hand in a menu scene: profile buttons, clearing a profile,
 * sound, calibration, the practice game list and in-app game packs. Each test seeds PlayerPrefs
 * with lines in the formats ProfileLine and ScoreLine write, starts a Master, builds buttons with
 * their fields set while inactive, taps them through the Stage, and checks the texts and star
 * textures shown and what Master and PlayerPrefs hold afterwards. Several tests start a second
 * Master after Engine.Reset to check that a setting or purchase is read back.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>Menus around the games: profiles, clearing, sound, calibration, the practice list and game packs.</summary>
public class ShellTests
{
	/// <summary>
	/// One played flag per game, indexed by game id; a '1' at an id marks it played.
	/// </summary>
	const string Unplayed = "00000000000000000000000000000000000000000000000000";

	/// <summary>A saved profile line as GameState writes it.</summary>
	static string ProfileLine(int profile, string id, int gameId, int lives, int gameNumber, string played, bool won)
	{
		// Field two holds the game id plus one and field ten the game number, the two fields the
		// profile test reads back from the saved line; the other fixed fields stay the same in
		// every test.
		return profile + "," + id + "," + (gameId + 1) + "," + lives + ",True,False,True,False,2,0," + gameNumber + ",0,," + played + "," + won + ",False\n";
	}

	/// <summary>A saved score line as Score writes it.</summary>
	static string ScoreLine(int profile, GameInfo.GameId game, float time, float accuracy, int attempts, bool practice)
	{
		// Unlike the profile line the game id is written as is; every time and accuracy passed
		// here is a whole number, so no decimal separator appears in any culture.
		return profile + ",unset," + (int)game + "," + time + "," + accuracy + "," + attempts + ",01/01/2020 10:00:00,2," + practice + "\n";
	}

	/// <summary>A menu scene: main camera looking at the menu plane and the touch controller.</summary>
	static Camera Menu()
	{
		var cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 0, -600);
		new GameObject("Touch controller").AddComponent(typeof(TouchController));
		return (Camera)cam.AddComponent(typeof(Camera));
	}

	static GameObject Child(string name, Transform parent, params Type[] components)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		// Children sit at their parent's origin; the list test moves some afterwards.
		go.transform.localPosition = Vector3.zero;
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	static TextMesh Text(string name, Transform parent)
	{
		return (TextMesh)Child(name, parent, typeof(MeshRenderer), typeof(TextMesh)).GetComponent(typeof(TextMesh));
	}

	/// <summary>Three star quads with the full and half textures.</summary>
	static GameObject Stars(Transform parent)
	{
		GameObject go = Child("Stars", parent, typeof(StarsController));
		var stars = (StarsController)go.GetComponent(typeof(StarsController));
		// Index 1 is the half texture, which Shown compares against.
		stars.textures = new Texture[] { new Texture(), new Texture() };
		stars.stars = new GameObject[3];
		for (int i = 0; i < 3; i++) stars.stars[i] = Child("Star", go.transform, typeof(MeshRenderer));
		return go;
	}

	/// <summary>The stars shown: F full, H half, - hidden.</summary>
	static string Shown(GameObject starsObject)
	{
		var stars = (StarsController)starsObject.GetComponent(typeof(StarsController));
		string shown = "";
		foreach (GameObject star in stars.stars)
			shown += !star.renderer.enabled ? "-" : star.renderer.material.mainTexture == stars.textures[1] ? "H" : "F";
		return shown;
	}

	/// <summary>A menu button as the editor sets it up: fields set before it wakes.</summary>
	static T Button<T>(string name, Vector3 position, Action<T> setFields) where T : Component
	{
		GameObject go = Stage.Box(name, position, new Vector3(80, 40, 1));
		// Inactive while setFields runs, so the component wakes with its text and child references
		// already set.
		go.SetActive(false);
		var button = (T)go.AddComponent(typeof(T));
		setFields(button);
		go.SetActive(true);
		return button;
	}

	[Theory]
	[InlineData(Master.PlayMode.Practice)]
	[InlineData(Master.PlayMode.Challenge)]
	public void ProfileButtonsShowTheSavedProfilesAndATouchStartsTheMode(Master.PlayMode mode)
	{
		using (var stage = new Stage())
		{
			// Profile two: 5 lives, game 3, games 1 to 3 played, last game won; profile three has
			// no lives at game 5; profile four cannot be read. Profile two's only scores are for
			// Cylinder, one challenge and one practice.
			PlayerPrefs.SetString("Profile2", ProfileLine(2, "unset", 2, 5, 3, "0111" + Unplayed.Substring(4), true));
			PlayerPrefs.SetString("Profile3", ProfileLine(3, "unset", 4, 0, 5, Unplayed, false));
			PlayerPrefs.SetString("Profile4", "not a profile");
			PlayerPrefs.SetString("HighScore", ScoreLine(2, GameInfo.GameId.Cylinder, 20, 55, 11, false) + ScoreLine(2, GameInfo.GameId.Cylinder, 1, 100, 1, true));
			Master master = stage.StartMaster();
			stage.Run(1.1f);
			Menu();
			var buttons = new ProfileButtonController[4];
			var objects = new GameObject[4];
			for (int i = 0; i < 4; i++)
			{
				buttons[i] = Button<ProfileButtonController>("Profile", new Vector3(-150 + 100 * i, 0, 0), b =>
				{
					b.nameText = Text("Name", b.transform);
					b.gameNumberText = Text("Game number", b.transform);
					b.stars = Stars(b.transform);
					b.lives = Child("Lives", b.transform, typeof(MeshRenderer), typeof(LivesController));
				});
				objects[i] = buttons[i].gameObject;
			}
			var screen = new GameObject("Profiles");
			screen.SetActive(false);
			var profiles = (ProfilesController)screen.AddComponent(typeof(ProfilesController));
			profiles.profileButtons = objects;
			profiles.playMode = mode;
			// The screen gets its buttons and mode before waking, and one step then fills each
			// button.
			screen.SetActive(true);
			stage.Step();

			// Names follow the profile number, so the unreadable fourth profile still shows
			// PROFILE FOUR.
			Assert.Equal("PROFILE TWO", buttons[1].nameText.text);
			Assert.Equal("PROFILE FOUR", buttons[3].nameText.text);
			Assert.Equal(5, master.profiles[1].lives);
			if (mode == Master.PlayMode.Practice)
			{
				// In practice the stars rate the practice Cylinder score of 1 s, 100% and one
				// attempt, and lives and game number are hidden; in a challenge the stars rate the
				// challenge score and the number is games reached out of seven.
				Assert.Equal("FFF", Shown(buttons[1].stars));
				Assert.False(buttons[1].lives.renderer.enabled);
				Assert.False(buttons[1].gameNumberText.renderer.enabled);
			}
			else
			{
				Assert.Equal("FH-", Shown(buttons[1].stars));
				Assert.Equal("3/7", buttons[1].gameNumberText.text);
				// No lives left shows a new challenge; an unreadable line shows a fresh profile.
				Assert.Equal("0/7", buttons[2].gameNumberText.text);
				Assert.Equal(9, master.profiles[2].lives);
				Assert.Equal("0/7", buttons[3].gameNumberText.text);
			}

			stage.Tap(objects[1]);
			stage.Run(0.3f);

			Assert.Equal(1, master.currentProfileIndex);
			GameState state = master.gameState;
			Assert.Equal(2, state.profileNumber);
			if (mode == Master.PlayMode.Practice)
			{
				Assert.Equal("Practice game select", Application.loadedLevelName);
				return;
			}
			// In a challenge the tap moves from game 3 to 4 and picks an active game allowed
			// there, marks it played, and saves it in fields two and ten of the line.
			Assert.Equal("Game Intro", Application.loadedLevelName);
			Assert.Equal(4, state.currentGameNumber);
			Assert.True(state.gameId > 3);
			var game = (GameInfo.GameId)state.gameId;
			Assert.True(GameInfo.GetIsActive(game));
			Assert.True(GameInfo.GetMinimumGameNumber(game) <= 4);
			Assert.Equal('1', state.playedGames[state.gameId]);
			string[] saved = PlayerPrefs.GetString("Profile2").Split(',');
			Assert.Equal((state.gameId + 1).ToString(), saved[2]);
			Assert.Equal("4", saved[10]);
		}
	}

	[Fact]
	public void ClearProfileClearsOnlyOnASecondPressWithinThreeSeconds()
	{
		using (var stage = new Stage())
		{
			// Profile one has an id, 5 lives and game 3; one high score is profile one's and one
			// profile two's.
			PlayerPrefs.SetString("Profile1", ProfileLine(1, "id42", 2, 5, 3, "0111" + Unplayed.Substring(4), false));
			PlayerPrefs.SetString("HighScore", ScoreLine(1, GameInfo.GameId.Cylinder, 13, 55, 9, false) + ScoreLine(2, GameInfo.GameId.Cylinder, 1, 100, 1, true));
			Master master = stage.StartMaster();
			stage.Run(1.1f);
			Menu();
			ClearProfileController clear = Button<ClearProfileController>("Clear profile", Vector3.zero, b =>
			{
				b.buttonText = Text("Label", b.transform);
				b.profileName = "One";
				b.profileNumber = 1;
			});
			stage.Step();
			Assert.Equal("PROFILE\nONE", clear.buttonText.text);

			// The first tap asks to confirm; with no second tap within three seconds it reverts,
			// and a new first tap only asks again, as the 5 lives still saved show.
			stage.Tap(clear.gameObject);
			stage.Run(0.2f);
			Assert.Equal("\nCLEAR   ?", clear.buttonText.text);
			stage.Run(3);
			Assert.Equal("PROFILE\nONE", clear.buttonText.text);
			stage.Tap(clear.gameObject);
			stage.Run(0.2f);
			Assert.Equal("\nCLEAR   ?", clear.buttonText.text);
			Assert.Equal(5, new GameState(1, master).lives);

			// A second tap inside the window clears: id back to unset, 9 lives, game 0, every game
			// unplayed, and only profile one's high score removed.
			stage.Tap(clear.gameObject);
			stage.Run(0.2f);
			Assert.Equal("\nCLEARED", clear.buttonText.text);
			var profile = new GameState(1, master);
			Assert.Equal("unset", profile.profileId);
			Assert.Equal(9, profile.lives);
			Assert.Equal(0, profile.currentGameNumber);
			Assert.Equal(Unplayed, profile.playedGames);
			Score left = Assert.Single(new HighScore("HighScore", master).scores);
			Assert.Equal(2, left.profileNumber);
		}
	}

	[Fact]
	public void SoundButtonSwitchesTheMasterAndANewMasterReadsItBack()
	{
		using (var stage = new Stage())
		{
			Master master = stage.StartMaster();
			stage.Run(1.1f);
			Menu();
			SoundButtonController button = Button<SoundButtonController>("Sound", Vector3.zero, b => b.buttonText = Text("Label", b.transform));
			stage.Step();
			Assert.Equal("SOUND: ON", button.buttonText.text);

			// A tap mutes the master, sets its volume to 0 and saves "0" under Sound.
			stage.Tap(button.gameObject);
			stage.Run(0.2f);
			Assert.Equal("SOUND: OFF", button.buttonText.text);
			Assert.False(master.soundOn);
			Assert.Equal(0, master.sound.volume);
			Assert.Equal("0", PlayerPrefs.GetString("Sound"));

			// A new master after the reset starts muted from the saved setting and its button
			// shows OFF; a tap turns sound back on and saves "1".
			Engine.Reset();
			master = stage.StartMaster();
			Assert.False(master.soundOn);
			Assert.Equal(0, master.sound.volume);
			stage.Run(1.1f);
			Menu();
			button = Button<SoundButtonController>("Sound", Vector3.zero, b => b.buttonText = Text("Label", b.transform));
			stage.Step();
			Assert.Equal("SOUND: OFF", button.buttonText.text);
			stage.Tap(button.gameObject);
			stage.Run(0.2f);
			Assert.True(master.soundOn);
			Assert.Equal(1, master.sound.volume);
			Assert.Equal("1", PlayerPrefs.GetString("Sound"));
		}
	}

	[Fact]
	public void CalibrationIsSavedFromTheTiltAndReadIntoThePlayer()
	{
		using (var stage = new Stage())
		{
			Master master = stage.StartMaster(Master.PlayMode.Practice);
			Menu();
			CalibrateButtonController button = Button<CalibrateButtonController>("Calibrate", Vector3.zero, b => b.buttonText = Text("Label", b.transform));
			// The tilt (0.2, -0.5, -0.8) is saved as (0.2, -0.5, 0.2): x and y as read, z plus 1,
			// so -0.8 becomes 0.2.
			Engine.acceleration = new Vector3(0.2f, -0.5f, -0.8f);
			stage.Tap(button.gameObject);
			stage.Run(0.2f);
			Assert.Equal("DONE", button.buttonText.text);
			Assert.Equal("(0.2, -0.5, 0.2)", PlayerPrefs.GetString("calibration"));

			master.LoadLevel("Balance");
			stage.Step();
			// The player in the loaded game holds the saved offset one step after it is made.
			PlayerController player = stage.GameScene();
			stage.Step();
			Assert.Equal(new Vector3(0.2f, -0.5f, 0.2f), player.calibration);

			// In a game the GUI button calibrates again, through a click on its texture.
			stage.camera.gameObject.AddComponent(typeof(GUILayer));
			new GameObject("GUI").AddComponent(typeof(GUIController));
			var gui = new GameObject("Calibrate button");
			gui.AddComponent(typeof(GUITexture));
			// The texture spans x 400 to 460 and y 10 to 50 in pixels, so the press at (430, 30)
			// lands inside it.
			gui.guiTexture.pixelInset = new Rect(400, 10, 60, 40);
			gui.AddComponent(typeof(ButtonCalibrate));
			stage.Step();
			Engine.acceleration = new Vector3(0, -1, 0);
			Engine.mousePosition = new Vector3(430, 30, 0);
			Engine.mouseButtonDown[0] = true;
			stage.Step();
			// With tilt (0, -1, 0) the same rule gives (0, -1, 1), saved and put straight into the
			// master's offset.
			Assert.Equal("(0.0, -1.0, 1.0)", PlayerPrefs.GetString("calibration"));
			Assert.Equal(new Vector3(0, -1, 1), master.calibrationOffset);
		}
	}

	[Fact]
	public void PracticeListShowsActiveGamesInTranslatedOrderAndEntersTheChosenGame()
	{
		using (var stage = new Stage())
		{
			const string ladders = "{10,20,30,40,50,60,70,80,90,100,15,14,12,11,9,8,6,5,3,2,10,9,8,7,6,5,4,3,2,1}";
			// The accuracy part is all -1, which the rules tests count as unrated accuracy giving
			// 10 stars.
			const string unrated = "{-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,15,14,12,11,9,8,6,5,3,2,10,9,8,7,6,5,4,3,2,1}";
			// Of the three lines, the first carries the averages 62.5, 7.25 and 3.5 that
			// Precision's entry shows; the others have -1 averages.
			PlayerPrefs.SetString("GameStats", "13,2,1," + ladders + ",{62.5,7.25,3.5}\n26,2,1," + ladders + ",{-1,-1,-1}\n2,2,1,"
				+ unrated + ",{-1,-1,-1}\n");
			// Profile two's 90% and profile one's challenge 80% are ignored; the entry's best is
			// profile one's practice 45% in 7 s, worth two and a half stars.
			PlayerPrefs.SetString("HighScore", ScoreLine(2, GameInfo.GameId.Precision, 1, 90, 1, true)
				+ ScoreLine(1, GameInfo.GameId.Precision, 1, 80, 1, false) + ScoreLine(1, GameInfo.GameId.Precision, 7, 45, 5, true));
			Master master = stage.StartMaster(Master.PlayMode.Practice);
			// Italian is set before the list is built, so entries are named and sorted by their
			// Italian names.
			Localise.currentLanguage = Localise.Language.Italian;
			Menu();

			// The entry prefab as the list clones it: a 300 by 60 box, name and stats texts, three
			// stars, and an Enter button on an inner part 90 below and one unit toward the camera.
			GameObject prefab = Engine.Prefab("Game button");
			((BoxCollider)prefab.AddComponent(typeof(BoxCollider))).size = new Vector3(300, 60, 1);
			prefab.AddComponent(typeof(MeshRenderer));
			var entry = (GameButtonController)prefab.AddComponent(typeof(GameButtonController));
			((GameButtonOpen)prefab.AddComponent(typeof(GameButtonOpen))).parentButton = entry;
			entry.nameText = Text("Name", prefab.transform);
			entry.gameStatsText = Text("Statistics", prefab.transform);
			entry.stars = Stars(prefab.transform);
			entry.inner = Child("Inner", prefab.transform);
			entry.inner.transform.localPosition = new Vector3(0, -90, 0);
			entry.enterButton = Child("Enter", entry.inner.transform, typeof(MeshRenderer), typeof(Button3D));
			entry.enterButton.transform.localPosition = new Vector3(0, 0, -1);
			((BoxCollider)entry.enterButton.AddComponent(typeof(BoxCollider))).size = new Vector3(80, 40, 1);

			var mask = new GameObject("Mask");
			mask.AddComponent(typeof(MeshRenderer));
			mask.transform.position = new Vector3(0, 250, 0);
			mask.transform.localScale = new Vector3(400, 100, 1);
			// The list under a menu that is not at the origin; the list itself starts at the world's origin,
			// where its entries are made.
			var menu = new GameObject("Menu");
			menu.transform.position = new Vector3(0, 100, 0);
			var listObject = new GameObject("Game list");
			listObject.transform.parent = menu.transform;
			listObject.transform.localPosition = new Vector3(0, -100, 0);
			listObject.SetActive(false);
			var list = (GameListController)listObject.AddComponent(typeof(GameListController));
			list.gameButtonPrefab = prefab;
			list.mask = mask;
			listObject.SetActive(true);
			stage.Step();

			// Entries are read in child order, which is the sorted order asserted below.
			var entries = new GameButtonController[listObject.transform.childCount];
			string names = "";
			for (int i = 0; i < entries.Length; i++)
			{
				entries[i] = (GameButtonController)listObject.transform.GetChild(i).GetComponent(typeof(GameButtonController));
				names += entries[i].nameText.text + "|";
			}
			Assert.Equal("AXIS|BALANCE|BIGLIA|CHASE|CILINDRO|CRASH|DISCESA|ELIMINATE|FOCUS|MULTISFERE|PERIMETRO|PULSE|"
				+ "QUANTITY|REAZIONE|REVOLUTION|SEQUENZA|STABILISE|STOP ZONE|SYMMETRY|TIMER|ZONA DI LANCIO|", names);
			GameButtonController precision = entries[2];
			Assert.Equal("BEST ACCURACY: 45.0%\nBEST TIME: 7.00\nAVERAGE ACCURACY: 62.5%\nAVERAGE TIME: 7.25\nAVERAGE ATTEMPTS: 3.50",
				precision.gameStatsText.text);
			Assert.Equal("FFH", Shown(precision.stars));
			// Cylinder, not rated on accuracy and never played by this profile, has no stars
			Assert.Equal("---", Shown(entries[4].stars));
			Assert.Contains("AVERAGE ACCURACY: N/D\nAVERAGE TIME: N/D", entries[0].gameStatsText.text);
			// Enter stays hidden until its entry is opened.
			Assert.False(precision.enterButton.activeInHierarchy);

			stage.Tap(precision.gameObject);
			stage.Run(1);
			// opened, the entry is scrolled up to the centre line; opening the next one closes it, and
			// reopened it stands where it was in the list
			Assert.Equal(30f, precision.transform.position.y, 3);
			stage.Tap(entries[3].gameObject);
			stage.Run(1.1f);
			stage.Tap(precision.gameObject);
			stage.Run(1.1f);
			Assert.Equal(-130f, precision.transform.localPosition.y, 3);
			Assert.True(precision.enterButton.activeInHierarchy);
			stage.Tap(precision.enterButton);
			stage.Run(0.3f);
			// Enter opens Precision's practice intro and records it as the practised game.
			Assert.Equal("Practice game intro", Application.loadedLevelName);
			Assert.Equal(GameInfo.GameId.Precision, master.gameState.practiceGameId);
		}
	}

	[Fact]
	public void GamePackIsLockedUntilItsPurchaseIsReportedAndStaysBought()
	{
		GameInfo.GameId[] pack1 = { GameInfo.GameId.Exact, GameInfo.GameId.Pathfinder, GameInfo.GameId.Totalise, GameInfo.GameId.Tower };
		GameInfo.GameId[] pack2 = { GameInfo.GameId.Invert, GameInfo.GameId.Composure, GameInfo.GameId.Calculate, GameInfo.GameId.Navigate };
		using (var stage = new Stage())
		{
			// Both packs start locked on the iPhone once InAppPurchase has run.
			Application.platform = RuntimePlatform.IPhonePlayer;
			Master master = stage.StartMaster();
			master.InAppPurchase();
			stage.Run(1.1f);
			foreach (GameInfo.GameId game in pack1) Assert.False(GameInfo.GetIsActive(game));
			foreach (GameInfo.GameId game in pack2) Assert.False(GameInfo.GetIsActive(game));

			// Reporting the first pack's product id unlocks only its four games.
			master.HandleInAppPurchase("com.ixvizo.thecube.gamepack1");
			foreach (GameInfo.GameId game in pack1) Assert.True(GameInfo.GetIsActive(game));
			foreach (GameInfo.GameId game in pack2) Assert.False(GameInfo.GetIsActive(game));

			// A new run of the program starts from the table, where every game is active.
			foreach (GameMetaData data in GameInfo.gameMetaData) data.Active = true;
			Engine.Reset();
			// With the iPhone set again, the new master locks pack two but leaves pack one open,
			// so the purchase was kept.
			Application.platform = RuntimePlatform.IPhonePlayer;
			stage.StartMaster();
			foreach (GameInfo.GameId game in pack1) Assert.True(GameInfo.GetIsActive(game));
			foreach (GameInfo.GameId game in pack2) Assert.False(GameInfo.GetIsActive(game));
		}
	}
}
