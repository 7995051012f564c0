/*
 * The tests cover the services around the games: saved PlayerPrefs, the share posts, the email
 * sign-up form, translated text and pack unlocks, Crypt, the back key, and the server check-in.
 * Most tests seed PlayerPrefs or static state, start a Master, add the component under test, then
 * step frames and check what was saved or shown. The sync tests point Engine.proxy at a local port
 * and wait in real time, because their web requests finish outside the stepped frames.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public class ServicesTests
{
	const string Played = "00000000000000000000000000000000000000000000000000";
	/// <summary>
	/// These are the keys whose saved values the no-server test compares before and after.
	/// </summary>
	static readonly string[] Saved = { "Profile1", "Profile2", "HighScore", "Scores" };

	/// <summary>Two profiles that have played but never had an id from the server.</summary>
	static void SaveTwoUnsetProfiles()
	{
		// Both profiles and both score lines carry "unset" where the server id goes; the sync test
		// expects those to be replaced.
		string scores = "1,unset,16,12.5,95,1,01/02/2020 10:11:12,2,True\n2,unset,16,20,80,2,01/02/2020 10:12:13,2,True\n";
		PlayerPrefs.SetString("Profile1", "1,unset,1,9,True,False,True,False,1,0,0,0,,"+ Played + ",False,False\n");
		PlayerPrefs.SetString("Profile2", "2,unset,1,9,True,False,True,False,1,0,0,0,,"+ Played + ",False,False\n");
		PlayerPrefs.SetString("HighScore", scores);
		PlayerPrefs.SetString("Scores", scores);
	}

	/// <summary>Runs frames, in real time too, until the web requests have given what the condition waits for.</summary>
	static void Await(Stage stage, Func<bool> condition, double seconds = 60)
	{
		Stopwatch clock = Stopwatch.StartNew();
		// Each loop steps one frame and sleeps 5 ms, so background requests can finish; after the
		// time limit the assert fails the test.
		while (!condition())
		{
			Assert.True(clock.Elapsed.TotalSeconds < seconds, "condition not met within " + seconds + " s");
			stage.Step();
			Thread.Sleep(5);
		}
	}

	[Fact]
	public void ShareStoresThePostsAndAChangeOfProfileLogsOut()
	{
		using (var stage = new Stage())
		{
			Master master = stage.StartMaster(Master.PlayMode.Challenge);
			master.LoadLevel("Game Intro");
			stage.Step();
			// With nothing posted yet, loading the intro sets the share key to "logout".
			Assert.Equal("logout", PlayerPrefs.GetString("Facebook"));

			master.currentScore = new Score { gameId = GameInfo.GameId.Exact, attempts = 3, accuracy = 95.5f, time = 12.5f, success = true };
			// The post is built from currentScore and stored in PlayerPrefs as a JSON string.
			master.PostScoreToFacebook();
			Assert.Equal("{\"title\" : \"I beat EXACT\", \"caption\" : \"Challenge game\", "
				+ "\"description\" : \"I beat EXACT in 3 attempts with 95.5% accuracy in 12.50 seconds.\", "
				+ "\"media\" : \"http://www.the-cube.tv/images/TheCubeAvatar.png\"}", PlayerPrefs.GetString("Facebook"));
			master.LoadLevel("Game Intro");
			stage.Step();
			// Loading the intro again with the same profile keeps the stored post.
			Assert.StartsWith("{\"title\" : \"I beat EXACT\"", PlayerPrefs.GetString("Facebook"));

			// Game number 4 with 5 lives is expected to give a post for £10,000.
			master.gameState.currentGameNumber = 4;
			master.gameState.lives = 5;
			master.PostMoneyToFacebook();
			Assert.Equal("{\"title\" : \"I took the money: \u00a310,000\", \"caption\" : \"I took \u00a310,000 with 5 lives left.\", "
				+ "\"description\" : \"My last game was EXACT: 3 attempts, 95.5% accuracy, 12.50 seconds.\", "
				+ "\"media\" : \"http://www.the-cube.tv/images/gb/money/3.png\"}", PlayerPrefs.GetString("Facebook"));
			// Changing the profile makes the next intro load store "logout" again.
			master.currentProfileIndex = 1;
			master.LoadLevel("Game Intro");
			stage.Step();
			Assert.Equal("logout", PlayerPrefs.GetString("Facebook"));
		}
	}

	/// <summary>The sign-up screen: the address shown, its enter, sales and done buttons, and the thank-you.</summary>
	static EnterEMailAddress EMailScene(out TextMesh shown, out GameObject[] buttons)
	{
		Scenes.Menu();
		var address = new GameObject("Address");
		shown = (TextMesh)address.AddComponent(typeof(TextMesh));
		var row = new GameObject("Buttons");
		buttons = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			buttons[i] = Stage.Box("Button " + (i + 1), new Vector3(i - 1, 1, 0), new Vector3(0.8f, 0.4f, 0.1f), typeof(EnterEMailAddButton));
			((EnterEMailAddButton)buttons[i].GetComponent(typeof(EnterEMailAddButton))).buttonNo = i + 1;
			buttons[i].transform.parent = row.transform;
		}
		var thankyou = new GameObject("Thank you");
		// The thank-you starts hidden; the form shows it once an address is stored.
		thankyou.SetActive(false);
		var go = new GameObject("EMail");
		// The form object stays inactive until its fields are set, so it starts with all of them
		// assigned.
		go.SetActive(false);
		var form = (EnterEMailAddress)go.AddComponent(typeof(EnterEMailAddress));
		form.eMailAddress = address;
		form.buttons = row;
		form.thankyou = thankyou;
		go.SetActive(true);
		return form;
	}

	[Fact]
	public void EMailSignUpStoresTheTypedAddressInTheFirstFreeSlot()
	{
		using (var stage = new Stage())
		{
			PlayerPrefs.SetString("eMail0", "first@example.com");
			stage.StartMaster(Master.PlayMode.Practice);
			TextMesh shown;
			GameObject[] buttons;
			EnterEMailAddress form = EMailScene(out shown, out buttons);
			// The form shows the address already saved in the first slot.
			Assert.Equal("first@example.com", shown.text);
			// Clearing the last keyboard lets the test tell the keyboard the tap opens from any
			// earlier one.
			TouchScreenKeyboard.last = null;

			stage.Tap(buttons[1]);
			stage.Run(0.3f);
			TouchScreenKeyboard keyboard = TouchScreenKeyboard.last;
			// The enter button opens an email keyboard after a short delay.
			Assert.Equal(TouchScreenKeyboardType.EmailAddress, keyboard.type);
			keyboard.text = "second@example.com";
			keyboard.done = true;
			stage.Step();
			Assert.Equal("second@example.com", shown.text);

			// A second entry waits for its own keyboard, not the finished one.
			stage.Tap(buttons[1]);
			stage.Run(0.3f);
			TouchScreenKeyboard.last.text = "third@example.com";
			TouchScreenKeyboard.last.done = true;
			stage.Step();
			Assert.Equal("third@example.com", shown.text);

			stage.Tap(buttons[2]);
			// Slot 0 keeps its address and the last address typed goes into slot 1, the first free
			// slot.
			Assert.Equal("first@example.com", PlayerPrefs.GetString("eMail0"));
			Assert.Equal("third@example.com", PlayerPrefs.GetString("eMail1"));
			Assert.False(form.buttons.activeSelf);
			Assert.True(form.thankyou.activeSelf);
		}
	}

	[Fact]
	public void EMailSignUpFinishedWithNothingTypedStoresNothing()
	{
		using (var stage = new Stage())
		{
			stage.StartMaster(Master.PlayMode.Practice);
			TextMesh shown;
			GameObject[] buttons;
			EnterEMailAddress form = EMailScene(out shown, out buttons);
			TouchScreenKeyboard.last = null;

			// With nothing typed, the done button stores nothing and leaves the buttons showing.
			stage.Tap(buttons[2]);
			Assert.False(PlayerPrefs.HasKey("eMail0"));
			Assert.True(form.buttons.activeSelf);
			Assert.False(form.thankyou.activeSelf);
			stage.Tap(buttons[1]);
			stage.Run(0.3f);
			// The enter button still opens a keyboard afterwards.
			Assert.NotNull(TouchScreenKeyboard.last);
		}
	}

	[Fact]
	public void ItalianAndSpanishTextAndTheSpanishPack()
	{
		using (var stage = new Stage())
		{
			GameInfo.GameId[] games = (GameInfo.GameId[])Enum.GetValues(typeof(GameInfo.GameId));
			// GameInfo's active flags are static and shared, so they are saved here and put back
			// in the finally block.
			bool[] wasActive = games.Select(GameInfo.GetIsActive).ToArray();
			try
			{
				Localise.currentLanguage = Localise.Language.Italian;
				var label = new GameObject("Label");
				var mesh = (TextMesh)label.AddComponent(typeof(TextMesh));
				mesh.text = "Settings";
				label.AddComponent(typeof(Translate));
				// The Translate component replaces the mesh's English text when it starts.
				Assert.Equal("OPZIONI", mesh.text);
				// A phrase with no translation comes back unchanged.
				Assert.Equal("Not a phrase", Localise.Translate("Not a phrase"));

				var help = new GameObject("Help");
				help.SetActive(false);
				var helpMesh = (TextMesh)help.AddComponent(typeof(TextMesh));
				var resource = (TextResourceController)help.AddComponent(typeof(TextResourceController));
				resource.resouceLocation = "help text/Balance";
				resource.lineLength = 40;
				// The resource loads when the object is activated, after its location and line
				// length are set.
				help.SetActive(true);
				string[] lines = helpMesh.text.Split('\n');
				// The text must wrap onto more than three lines, none longer than 40 characters.
				Assert.True(lines.Length > 3 && lines.All(l => l.Length <= 40), helpMesh.text);
				// Joined back up, the wrapped lines must hold the resource's words in the same
				// order.
				Assert.Equal(Resources.Load("help text/Balance").ToString().Split(' '), string.Join(" ", lines).Split(' '));

				Localise.currentLanguage = Localise.Language.Spanish;
				Assert.Equal("VOLVER", Localise.Translate("Back"));
				Master master = stage.StartMaster(Master.PlayMode.Practice);
				GameInfo.GameId[] pack = { GameInfo.GameId.Exact, GameInfo.GameId.Pathfinder, GameInfo.GameId.Totalise, GameInfo.GameId.Tower,
					GameInfo.GameId.Invert, GameInfo.GameId.Composure, GameInfo.GameId.Calculate, GameInfo.GameId.Navigate };
				Assert.False(GameInfo.GetIsActive(GameInfo.GameId.Eliminate));
				master.HandleInAppPurchase("com.ixvizo.thecube.gamepack1");
				// The first product id must leave all eight games of the pack locked.
				Assert.DoesNotContain(pack, GameInfo.GetIsActive);
				master.HandleInAppPurchase("es.mironex.elcubo.gamepack1");
				// The second product id unlocks all eight, while Eliminate stays locked.
				Assert.All(pack, id => Assert.True(GameInfo.GetIsActive(id), id + " locked"));
				Assert.False(GameInfo.GetIsActive(GameInfo.GameId.Eliminate));
			}
			finally
			{
				// Each game's saved flag is put back on every metadata entry with its id.
				for (int i = 0; i < games.Length; i++) GameInfo.gameMetaData.Where(m => m.GameId == games[i]).ToList().ForEach(m => m.Active = wasActive[i]);
			}
		}
	}

	[Fact]
	public void CryptRoundTripsASavedLineAndKeepsTheEmptyStringEmpty()
	{
		using (new Stage())
		{
			string line = "1,unset,16,12.5,95,1,01/02/2020 10:11:12,2,True\n";
			string secret = Crypt.EncryptString(line);
			// The encrypted line must not show the plain "unset" field, and must decrypt back to
			// the exact line.
			Assert.DoesNotContain("unset", secret);
			Assert.Equal(line, Crypt.DecryptString(secret));
			Assert.Equal("", Crypt.EncryptString(""));
			Assert.Equal("", Crypt.DecryptString(""));
		}
	}

	[Theory]
	[InlineData(RuntimePlatform.Android, true)]
	[InlineData(RuntimePlatform.IPhonePlayer, false)]
	[InlineData(RuntimePlatform.LinuxPlayer, false)]
	public void TheBackKeyQuitsOnAndroidOnly(RuntimePlatform platform, bool quits)
	{
		using (var stage = new Stage())
		{
			stage.StartMaster(Master.PlayMode.Practice);
			Scenes.Menu();
			Scenes.Button("Back", new Vector3(0, 1, 0), "Quit", false);
			Application.platform = platform;
			// The back key counts as released for the next frame.
			Engine.escapeUp = true;
			stage.Step();
			// The quit is not requested on the frame of the key press itself; the check waits a
			// further 0.2 s.
			Assert.False(Application.quitRequested);
			stage.Run(0.2f);
			Assert.Equal(quits, Application.quitRequested);
		}
	}

	[Fact]
	public void SyncGivesUnsetProfilesIdsAndTakesTheServersGameStats()
	{
		using (var stage = new Stage())
		{
			SaveTwoUnsetProfiles();
			// The first two lines of the bundled stats file are what the server will send.
			string[] served = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "data", "GameStats.txt")).Take(2).ToArray();
			string file = Path.Combine(stage.folder, "served.txt");
			// The served file starts with a base address line, then the stats lines.
			File.WriteAllText(file, "http://stats.example/\n" + string.Join("\n", served));
			using (var server = new StatsServer(file))
			{
				Engine.proxy = "http://127.0.0.1:" + server.Port;
				Master master = stage.StartMaster(Master.PlayMode.Practice);
				// Clearing the GUI boxes leaves only what FeedbackGUI draws from now on.
				GUI.boxes.Clear();
				new GameObject("Feedback").AddComponent(typeof(FeedbackGUI));
				new GameObject("Server check in").AddComponent(typeof(ServerCheckIn));
				Await(stage, () => master.feedback == "UPDATE COMPLETE");

				// The profiles are expected to get ids 1000 and 1001, and the high scores carry
				// the same ids.
				Assert.StartsWith("1,1000,", PlayerPrefs.GetString("Profile1"));
				Assert.StartsWith("2,1001,", PlayerPrefs.GetString("Profile2"));
				Assert.StartsWith("1,1000,16,", PlayerPrefs.GetString("HighScore"));
				Assert.Contains("\n2,1001,16,", PlayerPrefs.GetString("HighScore"));
				// The server must have received the high scores exactly once, with their new ids.
				Assert.Equal(PlayerPrefs.GetString("HighScore"), server.ReceivedScores.Single());
				// Scores sent to the server are cleared locally.
				Assert.Equal("", PlayerPrefs.GetString("Scores"));
				// The stored stats keep the served lines, with the first line replaced by the
				// local server's address.
				Assert.Equal("http://127.0.0.1:" + server.Port + "/\n" + string.Join("\n", served), PlayerPrefs.GetString("GameStats"));
				Assert.Equal(2, master.gameStats.stats.Count);
				// One more step lets FeedbackGUI draw the finished message.
				stage.Step();
				Assert.Contains("UPDATE COMPLETE", GUI.boxes);
			}
		}
	}

	[Fact]
	public void SyncWithNoServerKeepsTheSavedData()
	{
		using (var stage = new Stage())
		{
			SaveTwoUnsetProfiles();
			// Port 0 gives a free loopback port; stopping the listener leaves nothing there, so
			// every request to it fails.
			var closed = new TcpListener(IPAddress.Loopback, 0);
			closed.Start();
			Engine.proxy = "http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port;
			closed.Stop();
			Master master = stage.StartMaster(Master.PlayMode.Practice);
			string[] before = Saved.Select(PlayerPrefs.GetString).ToArray();
			int stats = master.gameStats.stats.Count;

			new GameObject("Server check in").AddComponent(typeof(ServerCheckIn));
			Await(stage, () => master.feedback == "UPDATING STATISTICS...");
			Stopwatch clock = Stopwatch.StartNew();
			// One more real second gives the failed requests time to finish before the saved data
			// is compared.
			Await(stage, () => clock.Elapsed.TotalSeconds > 1);

			Assert.Equal(before, Saved.Select(PlayerPrefs.GetString).ToArray());
			Assert.False(PlayerPrefs.HasKey("GameStats"));
			Assert.Equal(stats, master.gameStats.stats.Count);
			// The feedback stays at its first message and never reports an update.
			Assert.Equal("UPDATING STATISTICS...", master.feedback);
		}
	}
}
