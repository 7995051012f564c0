/*
 * Checks the rules Master, ChallengeController, GameState, HighScore and GameStats keep across
 * whole runs: the seven-round challenge with lives, skill levels and game choice, the total fail,
 * saving and reading profiles and scores on the iPhone and elsewhere under a comma-decimal
 * culture, rejecting short or malformed saved lines, and star ratings with the best-score rule.
 * Each test starts a Master on a fresh Stage and reads state back through a new GameState or a
 * second Master, so what is asserted is what was saved.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class ShellRulesTests
{
	[Fact]
	public void ChallengeRunsSevenRoundsOfActiveGamesSavingEachStep()
	{
		using (var stage = new Stage())
		{
			Master master = stage.StartMaster(Master.PlayMode.Challenge);
			Shell.Scenes(stage);
			ChallengeController challenge = master.challengeController;
			var played = new List<int>();
			// the server gave the profile its id before any game was played
			master.SaveDataToLocal("Profile1", master.gameState.ToString().Replace("1,unset", "1,1000"));
			challenge.UpdateChallengeGameState();
			for (int round = 1; round <= 7; round++)
			{
				stage.Step();
				Assert.Equal("Game Intro", Application.loadedLevelName);
				GameState saved = Shell.Saved(master);
				Assert.Equal(round, saved.currentGameNumber);
				// Skill is 1 in round one, 3 in round seven and 2 between; each pick is active and
				// allowed from this round, new in rounds one to six and already played in round
				// seven.
				Assert.Equal(round == 1 ? 1 : round == 7 ? 3 : 2, saved.skillLevel);
				Assert.True(GameInfo.GetIsActive((GameInfo.GameId)saved.gameId));
				Assert.True(GameInfo.GetMinimumGameNumber((GameInfo.GameId)saved.gameId) <= round);
				Assert.Equal(round == 7, played.Contains(saved.gameId));
				played.Add(saved.gameId);
				// A failed trial run costs nothing: back at the intro with nine lives, no
				// attempts, the same game and the trial flag cleared.
				if (round == 2)
				{
					master.ChallengeTrialRun();
					Shell.Play(stage, false);
					Assert.Equal("Game Intro", Application.loadedLevelName);
					GameState trial = Shell.Saved(master);
					Assert.Equal(new[] { 9, 0, saved.gameId }, new[] { trial.lives, trial.attempts, trial.gameId });
					Assert.False(trial.trialRun);
				}
				// A real failure costs a life, 9 to 8, and moving on from the fail screen keeps
				// the same game.
				if (round == 3)
				{
					master.ChallengeTryAgain();
					Shell.Play(stage, false);
					Assert.Equal("Challenge fail", Application.loadedLevelName);
					Assert.Equal(8, Shell.Saved(master).lives);
					master.ChallengeNextGame();
					stage.Step();
					Assert.Equal(saved.gameId, Shell.Saved(master).gameId);
				}
				master.ChallengeTryAgain();
				Shell.Play(stage, true);
				Assert.Equal("Challenge win", Application.loadedLevelName);
				Assert.True(Shell.Saved(master).lastGameWasWon);
				// Rounds one to six leave the challenge waiting for the next game; after round
				// seven it returns to Intro, where the money is taken.
				Assert.Equal(round < 7 ? ChallengeController.ChallengeGameState.NextGame : ChallengeController.ChallengeGameState.Intro,
					challenge.challengeGameState);
				if (round < 7) master.ChallengeNextGame();
			}

			master.ChallengeTakeTheMoney();
			stage.Step();
			Assert.Equal("Challenge money", Application.loadedLevelName);
			Assert.True(Shell.Saved(master).moneyWasTaken);
			Assert.Equal(8, Shell.Saved(master).lives);

			// Taking the money kept the eight lives; the next update starts a new challenge at
			// game one with nine lives and the money flag cleared.
			challenge.UpdateChallengeGameState();
			stage.Step();
			GameState next = Shell.Saved(master);
			Assert.Equal(new[] { 1, 9 }, new[] { next.currentGameNumber, next.lives });
			Assert.False(next.moneyWasTaken);
		}
	}

	[Fact]
	public void NoLivesLeftIsATotalFailAndAnUnknownLevelNameChangesNoGame()
	{
		using (var stage = new Stage())
		{
			Master master = stage.StartMaster(Master.PlayMode.Challenge);
			Shell.Scenes(stage);
			master.challengeController.UpdateChallengeGameState();
			stage.Step();
			int game = master.gameState.gameId;
			master.gameState.lives = 1;
			master.ChallengeTryAgain();
			Shell.Play(stage, false);

			Assert.Equal("Challenge fail", Application.loadedLevelName);
			Assert.Equal(0, Shell.Saved(master).lives);
			var screen = Shell.Find<WinFailController>();
			// With no lives left the fail screen drops play again, simplify and the fail title and
			// shows the defeated title instead.
			Assert.True(screen.playAgainButton == null && screen.simplifyButton == null && screen.titleFail == null);
			Assert.True(screen.titleDefeated != null);
			Assert.Equal("lives/0", Shell.Shown(screen.lives));

			// An unknown name still loads but changes neither game id.
			master.LoadLevel("No such level");
			stage.Step();
			Assert.Equal("No such level", Application.loadedLevelName);
			Assert.Equal(game, master.gameState.gameId);
			Assert.Equal((GameInfo.GameId)game, master.gameState.practiceGameId);

			master.challengeController.UpdateChallengeGameState();
			stage.Step();
			GameState next = Shell.Saved(master);
			Assert.Equal(new[] { 1, 9 }, new[] { next.currentGameNumber, next.lives });
		}
	}

	[Theory]
	[InlineData(false, "en-GB")]
	[InlineData(true, "de-DE")]
	public void ProfileScoresAndHighScoresRoundTripThroughFileIO(bool iPhone, string culture)
	{
		// The try is the using statement's body, so the culture is restored before the stage is
		// disposed; under de-DE a decimal comma would break numbers written and read with a point.
		CultureInfo deviceCulture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo(culture);
		using (var stage = new Stage())
		try
		{
			// The player's bundle as the iPhone lays it out: Documents beside cube.app.
			string documents = Path.Combine(stage.folder, "Documents");
			Directory.CreateDirectory(documents);
			// dataPath points inside cube.app, so on the iPhone the saved files land in the
			// Documents folder beside it, as the last asserts check.
			Engine.dataPath = Path.Combine(stage.folder, "cube.app/Data");
			RuntimePlatform platform = iPhone ? RuntimePlatform.IPhonePlayer : RuntimePlatform.LinuxPlayer;
			Application.platform = platform;
			Master master = stage.StartMaster(Master.PlayMode.Practice);
			Shell.Scenes(stage);
			GameState state = master.gameState;
			// A name holding a comma must survive the comma-separated profile line.
			state.profileName = "Ann, Bo";
			state.lives = 5;
			state.currentGameNumber = 4;
			state.skillLevel = 2;
			state.gameId = (int)GameInfo.GameId.Pulse;
			state.SetGamePlayed();
			state.isSimplified = true;
			state.lastGameWasWon = true;
			state.practiceGameId = GameInfo.GameId.Descent;
			master.PlayAgain();
			Score score = Shell.Play(stage, true, 62.5f, 7);
			Assert.Equal("Practice win", Application.loadedLevelName);

			// A new player reads back what the first one saved.
			Engine.Reset();
			// The platform is set again after the reset so the second Master reads from where the
			// first one wrote.
			Application.platform = platform;
			Master again = stage.StartMaster();
			Assert.Equal(state.ToString(), again.profiles[0].ToString());
			Assert.Equal("Ann, Bo", again.profiles[0].profileName);
			Assert.Equal(5, again.profiles[0].lives);
			Score best = again.highScore.GetScore(GameInfo.GameId.Descent, 1, true);
			Assert.Equal(score.ToString(), best.ToString());
			Assert.Equal(62.5f, best.accuracy);
			Assert.True(best.success);
			// Ladders such as Succession's 10, 9.6, 9.2 s are read with a point on every device.
			Assert.Equal(2, again.gameStats.GetGame(GameInfo.GameId.Succession, true, 2).GetTimeStars(9.5f));
			Assert.Equal(score.ToString(), again.ReadDataFromLocal("Scores"));
			// On the iPhone the profile and high scores are files in Documents with no PlayerPrefs
			// key; elsewhere the key exists and the files do not.
			Assert.Equal(iPhone, File.Exists(Path.Combine(documents, "Profile1.txt")));
			Assert.Equal(iPhone, File.Exists(Path.Combine(documents, "HighScore.txt")));
			Assert.Equal(!iPhone, PlayerPrefs.HasKey("Profile1"));
		}
		finally
		{
			CultureInfo.CurrentCulture = deviceCulture;
		}
	}

	[Fact]
	public void ShortOrMalformedSavedLinesAreNotLoaded()
	{
		using (var stage = new Stage())
		{
			// Profile2 has too few fields and Profile3 a word where lives stand; both load as
			// fresh profiles with 9 lives, game 0 and skill 1.
			PlayerPrefs.SetString("Profile2", "2,unset,5");
			PlayerPrefs.SetString("Profile3", "3,unset,5,many,True,False,True,False,2,1,3,0,Bo,0000,False");
			// The short score line is dropped; the nine-field line loads and is written back with
			// a tenth field, False.
			PlayerPrefs.SetString("HighScore", "1,unset,2,7.5,80\n1,unset,2,7.5,80,1,31/12/2020 18:10:43,2,True\n");
			// The non-data line and the line with a two-value ladder are skipped; the full line
			// loads, with 0 in its third field read as not practice.
			PlayerPrefs.SetString("GameStats", "http://stats\n3,2,1,{10,20},{-1,-1,-1}\n"
				+ "3,2,0,{10,20,30,40,50,60,70,80,90,100,15,14,12,11,9,8,6,5,3,2,10,9,8,7,6,5,4,3,2,1},{-1,-1,-1}\n");
			Master master = stage.StartMaster();

			Assert.Equal(2, master.profiles[1].profileNumber);
			Assert.Equal(new[] { 9, 0, 1 }, new[] { master.profiles[1].lives, master.profiles[1].currentGameNumber, master.profiles[1].skillLevel });
			Assert.Equal(new[] { 9, 0, 1 }, new[] { master.profiles[2].lives, master.profiles[2].currentGameNumber, master.profiles[2].skillLevel });
			Assert.False(new GameState(2, master).FromString("2,unset,5"));
			Assert.Single(master.gameStats.stats);
			Assert.False(master.gameStats.stats[0].isPractice);
			Score evening = Assert.Single(master.highScore.scores);
			Assert.Equal("1,unset,2,7.5,80,1,31/12/2020 18:10:43,2,True,False\n", evening.ToString());
			// Dates are read day first, so 31/12 loads and a thirteenth month makes the line
			// unreadable.
			Assert.False(new Score().FromString("1,unset,2,7.5,80,1,31/13/2020 01:00:00,2,True"));
		}
	}

	static Score Best(GameInfo.GameId id, float accuracy, float time, int attempts, int profile = 1, bool practice = true)
	{
		// A successful level 2 score, practice and profile 1 unless told otherwise, for feeding
		// HighScore.Compare.
		return new Score { gameId = id, accuracy = accuracy, time = time, attempts = attempts, level = 2, practice = practice,
			profileNumber = profile, profileId = "unset", success = true };
	}

	[Fact]
	public void StarsRateEachLadderAverageTheProfileAndKeepTheBetterScore()
	{
		using (var stage = new Stage())
		{
			Master master = stage.StartMaster(Master.PlayMode.Practice);
			// Focus, practice level 2: accuracy 10..100, time 60..20 s, attempts 10..1.
			GameStat focus = master.gameStats.GetGame(GameInfo.GameId.Focus, true, 2);
			// 75 reaches 10 to 70 on the accuracy ladder, seven steps; 3 attempts reaches 10 down
			// to 3, eight steps; a time of 0 rates nothing.
			Assert.Equal(7, focus.GetAccuracyStars(75));
			Assert.Equal(9, focus.GetAccuracyStars(99));
			Assert.Equal(10, focus.GetAccuracyStars(100));
			Assert.Equal(4, focus.GetTimeStars(45));
			Assert.Equal(8, focus.GetAttemptsStars(3));
			Assert.Equal(0, focus.GetTimeStars(0));
			Assert.Equal(10, master.gameStats.GetGame(GameInfo.GameId.StopZone, true, 2).GetTimeStars(3));
			Assert.Equal(10, master.gameStats.GetGame(GameInfo.GameId.Shatter, true, 2).GetAccuracyStars(50));
			// With nothing stored the profile's average is 0.
			Assert.Equal(0, master.gameState.GetGlobalStarAverage(master, true));

			HighScore best = master.highScore;
			// Compare is true when the score becomes the best: the first Focus score is kept, 95%
			// slower with four attempts is not, and 79% at 44 s beats 79% at 45 s while 78% at 44
			// s and 79% at 46 s do not.
			Assert.True(best.Compare(Best(GameInfo.GameId.Focus, 75, 45, 1)));
			Assert.False(best.Compare(Best(GameInfo.GameId.Focus, 95, 58, 4)));
			Assert.True(best.Compare(Best(GameInfo.GameId.Focus, 79, 45, 1)));
			Assert.False(best.Compare(Best(GameInfo.GameId.Focus, 78, 44, 1)));
			Assert.False(best.Compare(Best(GameInfo.GameId.Focus, 79, 46, 1)));
			Assert.True(best.Compare(Best(GameInfo.GameId.Focus, 79, 44, 1)));
			Score kept = best.GetScore(GameInfo.GameId.Focus, 1, true);
			Assert.Equal(new[] { 79, 44f }, new[] { kept.accuracy, kept.time });

			// Focus 7+4+10 and Shatter, with a -1 accuracy ladder, 10+0+1 stars: (7 + 3.67) / 2; other profiles do not
			// count, and a challenge win is kept apart from the practice best.
			best.Compare(Best(GameInfo.GameId.Shatter, 50, 20, 10));
			best.Compare(Best(GameInfo.GameId.Shatter, 100, 1, 1, 2));
			Assert.True(best.Compare(Best(GameInfo.GameId.Focus, 10, 58, 10, 1, false)));
			// The 5.33 is asserted as 5, so the average comes out as a whole number.
			Assert.Equal(5, master.gameState.GetGlobalStarAverage(master, true));
		}
	}
}
