/*
 * Master is the single persistent object that ties the game together: it survives scene loads,
 * holds the four profile GameStates and the selected one, routes scene changes through LoadLevel,
 * and plays sounds through one AudioSource. It saves data to local files through FileIO. It
 * uploads scores with a two-minute throttle, first asking the server for ids for any profile still
 * marked "unset", then posting the Scores file and caching the returned stats. Start must run
 * before most other calls, since it creates the sound source, highScore and challengeController
 * that later methods use without checking for null.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// handles the overall state of thy game
public class Master : MonoBehaviour {

	public enum PlayMode {
		Practice,
		Challenge
	}
	/// <summary>
	/// Raised through the static event when applicationWillResignActive is called; the method
	/// ignores its string argument and does nothing if there are no subscribers.
	/// </summary>
	public delegate void ApplicationWillResignActiveHandler();
	public static event ApplicationWillResignActiveHandler appWillResignActive;
	public void applicationWillResignActive(string empty) {
		if(appWillResignActive != null) {
			appWillResignActive();
		}
	}
	
	public ChallengeController challengeController;
	public AudioSource sound;
	public AudioClip soundSuccess;
	public AudioClip soundFail;
	public bool soundOn;

	// a note on screen sizes and naming
	// - screenCentre = the 2d resolution point of the middle of the screen, on a 480x320 screen that would be 240x160
	// - screenBounds = the resolution of the screen (based on PC monitor resolution 768x1026 for example)
	// - screenScaleFactor = a scale factor from screenBounds to the master target resolution of 480x320

	public Vector2 screenCentre;
	/// <summary>
	/// Set only by CaptureScreenSize, which runs on every LoadLevel, so these hold the size at the
	/// last scene change.
	/// </summary>
	public Vector2 screenBounds;
	public Vector2 screenScaleFactor;

	public FloorController floorController;
	public bool isPaused = false;

	/// <summary>
	/// Holds Input.acceleration plus calibrationOrientation from the last DoCalibrate, or the
	/// parsed contents of the "calibration" file.
	/// </summary>
	public Vector3 calibrationOffset = new Vector3(0, 0, 0);
	private Vector3 calibrationOrientation = new Vector3(0, 0, 1);
	public PlayerController playerController;
	public GameObject countdown;
    private GameObject countdownInst;
	public GameObject gameController; // ie. a minigame

	/// <summary>
	/// Fixes how many GameStates LoadProfiles creates, numbered 1 to 4; profiles[n - 1] holds
	/// profile number n.
	/// </summary>
	private int profilesSupported = 4;
	/// <summary>
	/// -1 while no profile is chosen; CheckAndLogOutFacebook compares it with lastProfileIndex, and
	/// both start at -1, so no logout happens before the first pick.
	/// </summary>
	public int currentProfileIndex = -1;
	public int lastProfileIndex = -1;
	public List<GameState> profiles = new List<GameState>();
	public GameState gameState;

	public Score currentScore;
	public HighScore highScore;
	public PlayMode currentPlayMode = PlayMode.Practice;

	public string feedback;

	#region server_communication
	private string commsUrl = "http://data.acme.example/";

	public GameStats gameStats;
	/// <summary>
	/// Filled by SaveDataToRemote and read in list order by UpdateProfileIds, which pairs its i-th
	/// entry with the i-th line of the server reply.
	/// </summary>
	List<int> profilesMissingIds = new List<int>();
	#endregion

	/// <summary>
	/// When false, SaveDataToLocal and ReadDataFromLocal pass data through unchanged;
	/// AppendDataToLocal never encrypts, whatever this is set to.
	/// </summary>
	private bool encryptSavedData = false;

	public AudioClip[] sfx;
	public bool flipAccelerometer = false;

	private float loadingTimer;
	/// <summary>
	/// Minimum seconds, measured from loadingTimer, before LoadGameStatsAndStart moves on to the
	/// "Play" scene.
	/// </summary>
	private float creditsDelay = 1.0f;

	#region SERVER
	/// <summary>
	/// Zero means no upload has been tried yet, which lets the first SaveDataToRemote through at
	/// once.
	/// </summary>
	private float serverCheckInTime = 0;


	#endregion

	/// <summary>
	/// Only ever set to true, by CaptureScreenSize, so it stays true for the rest of the session
	/// once a large screen is seen.
	/// </summary>
	public bool doubleRes = false;

	// ----------------------------- LIFECYCLE --------------------------

	void Awake() {
		// Keeps this object, and with it the profiles and sound source, alive across
		// Application.LoadLevel.
		DontDestroyOnLoad(this);
		
		FileIO.InitFilePath();
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			NativeToolkitBinding.init();
		}
		// Profiles are built here before Start, so scene objects that read master.profiles in
		// their own Start find them filled.
		LoadProfiles();
		UnlockPurchasedGames();
	}

	void Start () {
		Input.compensateSensors = false;
		
		CheckScreenRotation();
		FreeRotation();
		
		sound = (AudioSource) this.GetComponent(typeof(AudioSource));
		LoadSoundPrefs();

		highScore = new HighScore("HighScore", this);

		challengeController = new ChallengeController(this);

		LoadGameStatsAndStart();
	}

	void CheckScreenRotation()
	{
		// On three listed Android device models the test is inverted, so the flag is true for
		// every orientation except LandscapeRight.
		flipAccelerometer = Screen.orientation == ScreenOrientation.LandscapeRight;
		
		if(Application.platform == RuntimePlatform.Android) {
			bool kindle = SystemInfo.deviceModel == "Amazon KFTT" || SystemInfo.deviceModel == "Amazon KFJWI" || SystemInfo.deviceModel == "Amazon KFJWA";
			if(kindle) {
				flipAccelerometer = Screen.orientation != ScreenOrientation.LandscapeRight;
			}
		}
	}

	public void CaptureScreenSize() {
        screenBounds = new Vector2(Screen.width, Screen.height);
        screenCentre = new Vector2(screenBounds.x / 2, screenBounds.y / 2);
        // Example: a 960x640 screen gives a factor of (0.5, 0.5); a 1024x768 screen gives an area
        // of 786432, which is at least 614400, so doubleRes becomes true.
        screenScaleFactor = new Vector2(480.0f / screenBounds.x, 320.0f / screenBounds.y);
        if (screenBounds.x * screenBounds.y >= 614400) {
            doubleRes = true;
        }
	}
	
	/// <summary>
	/// Turns every autorotation flag off and leaves the screen in its current orientation, after
	/// refreshing flipAccelerometer for that orientation.
	/// </summary>
	public void LockRotation() {
		CheckScreenRotation();
		Screen.autorotateToLandscapeLeft = false;
		Screen.autorotateToLandscapeRight = false;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
	}

	/// <summary>
	/// Lets the screen follow the device between the two landscape orientations only; portrait
	/// stays disabled.
	/// </summary>
	public void FreeRotation() {
		Screen.orientation = ScreenOrientation.AutoRotation;
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
	}

	public void LockKeyboardRotation()
	{
		TouchScreenKeyboard.autorotateToPortrait = false;
		TouchScreenKeyboard.autorotateToPortraitUpsideDown = false;
		TouchScreenKeyboard.autorotateToLandscapeLeft = false;
		TouchScreenKeyboard.autorotateToLandscapeRight = false;
	}
	
	public void FreeKeyboardRotation()
	{
		// Re-enables only the landscape keyboard orientations; the portrait flags stay as
		// LockKeyboardRotation left them.
		TouchScreenKeyboard.autorotateToLandscapeLeft = true;
		TouchScreenKeyboard.autorotateToLandscapeRight = true;
	}

	// check for profiles and push them to an array
	public void LoadProfiles () {
		// Rebuilds every profile, so the GameStates the caller held before are no longer in this
		// list.
		profiles.Clear();
		gameState = null; // null the game state, so when we return from a game there's some indication as to whether we need to create new profiles (eg. practice to options carousel)
		for (int i = 0; i < profilesSupported; i++) {
			profiles.Add(new GameState((i + 1), this));
		}
	}

	/// <summary>
	/// Every scene change should pass through here: it handles the profile-change logout, records
	/// the chosen game in the current GameState, may start the background loop, and captures the
	/// screen size before loading.
	/// </summary>
	public void LoadLevel(string levelName) {
		CheckAndLogOutFacebook();
		DontDestroyOnLoad(this);
		
		GameInfo.GameId gameId = GameInfo.GetGameIdFromGameName(levelName);
		// A level name that maps to no game leaves gameId as Unset and the state untouched; in
		// Challenge mode the game id is also stored as an int.
		if(gameState != null && gameId != GameInfo.GameId.Unset) {
			gameState.practiceGameId = gameId;
            if (currentPlayMode != PlayMode.Practice) {
                gameState.gameId = (int) (GameInfo.GetGameIdFromGameName(levelName));
            }
		}
		// The looping bed from sfx[0] starts only when nothing is playing on this component's
		// audio and the scene is not a game or one of the two named challenge scenes.
		if (!audio.isPlaying && gameId == GameInfo.GameId.Unset && levelName != "Challenge money" && levelName != "Challenge simplify") {
			PlayBedLoop(sfx[0]);
		}
		CaptureScreenSize();
		Application.LoadLevel(levelName);
	}

	public void CheckAndLogOutFacebook() {
		// Logs out only when the profile changed since the last scene change, then records the new
		// index so the next call does nothing.
		if (currentProfileIndex != lastProfileIndex) {
			LogOutFacebook();
			lastProfileIndex = currentProfileIndex;
		}
	}

	public void InitialiseGame() {
		GetPlayer();
		floorController = (FloorController) FindObjectOfType(typeof(FloorController));
		isPaused = false;
	}

	// ----------------------------- CHALLENGE SCREEN BUTTONS --------------------------
	public void InstructionsContinue() {
		challengeController.challengeGameState = ChallengeController.ChallengeGameState.Options;
		challengeController.UpdateChallengeGameState();
	}
	
	public void ShowInstructions() {
		challengeController.challengeGameState = ChallengeController.ChallengeGameState.Instructions;
		challengeController.UpdateChallengeGameState();
	}
	
	public void ShowHelp() {
		challengeController.challengeGameState = ChallengeController.ChallengeGameState.Help;
		challengeController.UpdateChallengeGameState();
	}
	
	public void ChallengeNextGame() {
		challengeController.challengeGameState = ChallengeController.ChallengeGameState.NextGame;
		challengeController.UpdateChallengeGameState();
	}
	
	public void ChallengeTryAgain() {
		challengeController.challengeGameState = ChallengeController.ChallengeGameState.Play;
		challengeController.UpdateChallengeGameState();
	}
	
	public void ChallengeSimplify() {
		challengeController.challengeGameState = ChallengeController.ChallengeGameState.Simplify;
		challengeController.UpdateChallengeGameState();
	}
	
	public void ChallengeTrialRun() {
		challengeController.challengeGameState = ChallengeController.ChallengeGameState.TrialRun;
		challengeController.UpdateChallengeGameState();
	}
	
	public void ChallengeTakeTheMoney() {
		challengeController.challengeGameState = ChallengeController.ChallengeGameState.TakeTheMoney;
		challengeController.UpdateChallengeGameState();
	}

	/// <summary>
	/// Reloads the game last recorded as practiceGameId in the current GameState.
	/// </summary>
	public void PlayAgain() {
		string gameName = GameInfo.GetLevelNameString(gameState.practiceGameId);
		LoadLevel(gameName);
	}

	public void GameEnd(Score score) {
		currentScore = score;
		// The result is handled 2.5 seconds later by crGameEnd; currentScore is replaced at once,
		// so a second GameEnd within that delay overwrites the first score.
		StartCoroutine(crGameEnd(2.5f));
	}

	IEnumerator crGameEnd(float secs)
	{
		yield return new WaitForSeconds(secs);
		FreeKeyboardRotation();
		FreeRotation();

		// Practice saves progress and loads a win or fail scene; Challenge saves nothing here and
		// hands the outcome to challengeController as GameWin or GameFail.
		if (currentPlayMode == PlayMode.Practice) {
			SaveCurrentScoreAndProgress();

			// start new round
			if (currentScore.success) {
				LoadLevel("Practice win");
			} else {
				LoadLevel("Practice fail");
			}
		} else {
			// challenge
			if (currentScore.success) {
				challengeController.challengeGameState = ChallengeController.ChallengeGameState.GameWin;
			} else {
				challengeController.challengeGameState = ChallengeController.ChallengeGameState.GameFail;
			}
			challengeController.UpdateChallengeGameState();
		}
	}

	public void SaveCurrentScoreAndProgress() {
		// A fresh GameState for the same profile number is built only to compare its profileId
		// with the in-memory one; if they differ, its id wins and is copied to the score too.
		GameState gs = new GameState(gameState.profileNumber, this);

		// in the event the profile exists but has an unset id, save the profile with the most up to data id (ie. after the first save)
		if(gs.profileId.ToString() != gameState.profileId.ToString()) {
			gameState.profileId = gs.profileId.ToString();
			if (currentScore != null) {
				currentScore.profileId = gs.profileId.ToString();
			}
		}
		gs = null;

		SaveDataToLocal("Profile"+ gameState.profileNumber, gameState.ToString());

		// Trial runs and failed games update the profile file only, not Scores or HighScore.
		if (currentScore != null && currentScore.success && !gameState.isTrialRun) {

			// store score, unless it is already stored
			string existingScores = ReadDataFromLocal("Scores");
			string thisScore = currentScore.ToString();
			// Deduplication is by substring: the score's whole string form must not already appear
			// anywhere in the Scores file.
			if (!existingScores.Contains(thisScore)) {
				AppendDataToLocal("Scores", thisScore);
			}
			existingScores = null;
			
			// check if the score was a high score, if it was store that data
			bool isHighScore = highScore.Compare(currentScore);
			if (isHighScore) {
				SaveDataToLocal("HighScore", highScore.ToString());
			}
		}
	}

	public void DoCalibrate() {
		Vector3 checkA = Input.acceleration;
		// The stored offset is the current reading plus (0, 0, 1); GetCalibration later parses it
		// back from this Vector3 string form.
		calibrationOffset = checkA + calibrationOrientation;
		SaveDataToLocal("calibration", calibrationOffset.ToString());
	}
	
	public void GetPlayer() {
		playerController = (PlayerController) FindObjectOfType(typeof(PlayerController));
	}
	
	public void GetCalibration() {
		GetPlayer();
		string calStr = ReadDataFromLocal("calibration");
		if (calStr != string.Empty) {
			// Strips the parentheses of the Vector3 string form and splits on commas; a component
			// that fails to parse is set to 0 by TryParse, and a missing file resets the offset to
			// zero.
			calStr = calStr.Replace("(", string.Empty).Replace(")", string.Empty);
			string[] cals  = calStr.Split(new char[] { ',' });
			float.TryParse(cals[0], out calibrationOffset.x);
			float.TryParse(cals[1], out calibrationOffset.y);
			float.TryParse(cals[2], out calibrationOffset.z);
		} else {
			calibrationOffset = new Vector3(0, 0, 0);
		}
		if (playerController != null) {
			playerController.UpdateCalibration();
		}
	}

	public void SetSkillLevel(int newSkillLevel) {
		gameState.skillLevel = newSkillLevel;
	}

	public void StartGame(string gameName) {
		// Each start from here resets the attempt counter to 1 before loading.
		gameState.attempts = 1;
		LoadLevel(gameName);
	}

	#region Sounds
	// feedback moods: floor mode and sound
	public void MoodSuccess() {
		// Game 7 outside a trial run gets floor mode 5; every other success gets mode 4.
		if (gameState.currentGameNumber == 7 && !gameState.isTrialRun) {
			// take the money		
			floorController.switchMode(5);

		} else {
			// just a good win
			floorController.switchMode(4);
		}
		PlayBed (soundSuccess);
	}

	public void MoodFail() {
		floorController.switchMode(3);
		PlayBed (soundFail);
	}

	public void MoodThink() {
		floorController.switchMode(1);
	}

	public void MoodCrazy() {
		floorController.switchMode(2);
	}

	public void MoodLives(int lives) {
		// Example: lives = 3 loads the resource "livesSFX/3lives"; if no such clip exists, nothing
		// plays.
		AudioClip live = (AudioClip) Resources.Load( "livesSFX/" + lives + "lives" );
		if (live != null) {
			PlayHit(live);
		}
	}

	public void PlayHit(AudioClip clip) {
		// PlayOneShot overlays the clip without replacing the bed clip, and it still follows the
		// source volume that SetSoundOn sets.
		sound.PlayOneShot(clip);
	}

	/// <summary>
	/// Stops both the current minigame's audio and this source, then plays the clip once;
	/// PlayBedLoop below is the same but loops.
	/// </summary>
	public void PlayBed(AudioClip clip) {
		if (gameController != null && gameController.audio != null) {
			gameController.audio.Stop();
		}
		sound.Stop();
		sound.clip = clip;
		sound.loop = false;
		sound.Play();
	}

	public void PlayBedLoop(AudioClip clip) {
		if (gameController != null && gameController.audio != null) {
			gameController.audio.Stop();
		}
		sound.Stop();
		sound.clip = clip;
		sound.loop = true;
		sound.Play();
	}
	
	public void StopSound() {
		sound.Stop();
	}
	#endregion
	
	public void ShowCountdown(GameObject gameControllerSender) {
		// ShowCountdown must run before EndCountdown, which destroys this instance and sends
		// CountdownComplete to the stored gameController.
		gameController = gameControllerSender;
		countdownInst = (GameObject)Instantiate(countdown, Vector3.zero, Quaternion.identity);
	}
	
	public void EndCountdown() {
		Destroy(countdownInst);
		gameController.SendMessage("CountdownComplete");
	}

	public void SaveDataToLocal(string name, string data) {
		if (encryptSavedData) {
			data = Crypt.EncryptString(data);
		}
		FileIO.WriteStringToFile(name, data, false);
    }

    public string ReadDataFromLocal(string name) {
        string data = FileIO.ReadFileToStrings(name);
		if (encryptSavedData) {
			data = Crypt.DecryptString(data);
		}
		return data;
    }
	
	public void AppendDataToLocal(string name, string data) {
		FileIO.WriteStringToFile(name, data, true);
    }
	
	public void DeleteFile(string name) {
		FileIO.DeleteFile(name);
	}

	public void ClearProfile(int profileNumber) {
		currentScore = null;
		// profileNumber is 1-based; the profile file is overwritten with the BlitzProfile text of
		// the in-memory state.
		SaveDataToLocal("Profile" + profileNumber, profiles[profileNumber - 1].BlitzProfile());

		int i = highScore.scores.Count - 1;
		// Walks backwards so removing an entry does not shift the ones still to be checked;
		// example: with five scores, indexes 4 down to 0 are each visited once.
		for (int c = i; c >= 0 ; c--) {
			Score score = highScore.scores[c];
			if (score.profileNumber == profileNumber) {
				highScore.scores.Remove(score);
			}
		}
		SaveDataToLocal("HighScore", highScore.ToString());
	}

	// only saves once every 2 minutes
	public void SaveDataToRemote() {
		// Example: an upload at Time.time 30 blocks further uploads until Time.time passes 150.
		if (Time.time > serverCheckInTime + 120 || serverCheckInTime == 0)
		{
			serverCheckInTime = Time.time;
			// loadingTimer is also read by LoadGameStatsAndStart for the credits delay.
			loadingTimer = Time.time;

			HighScore scores = new HighScore("Scores", this);

			profilesMissingIds = new List<int>();
			foreach (Score score in scores.scores)
			{
				if (score.profileId == "unset" && !profilesMissingIds.Contains(score.profileNumber))
				{
					profilesMissingIds.Add(score.profileNumber);
				}
			}

			// Profiles without server ids get them first; crGetProfileIds then calls
			// UpdateRemoteScores itself, so both paths end in a score upload.
			if (profilesMissingIds.Count >= 1)
			{
				GetProfileIds();
			}
			else
			{
				UpdateRemoteScores();
			}
		}
	}

	private void UpdateRemoteScores()
	{
		feedback = Localise.Translate("Updating statistics") + "...";

		string str = ReadDataFromLocal("Scores");
		if (str == null || str == string.Empty) {
			str = string.Empty;
		}
		// str keeps the plain text so that crUpdateRemoteScores can later drop exactly that many
		// characters from the Scores file.
		string data = str;
		if (encryptSavedData) {
			data = Crypt.EncryptString(str);
		}
		
		// In the macOS editor the Scores field is sent empty.
		if (Application.platform == RuntimePlatform.OSXEditor) { 
			data = string.Empty;
		}

		int os = (int)Application.platform;

		WWWForm form = new WWWForm();
		form.AddField("Scores", data);
		form.AddField("Version", GameInfo.dataVersionNumber);
		form.AddField("OS", os);
		WWW www = new WWW(commsUrl + "thecube/updatescores", form);
		StartCoroutine(crUpdateRemoteScores(www, str));
	}

	private IEnumerator crUpdateRemoteScores(WWW www, string sentScores) {	
		feedback = Localise.Translate("Updating statistics") + "...";

		yield return www; 
		// On a network error nothing changes and feedback keeps the "Updating statistics..." text.
		if (www.error == null) {

			try {
				string line1 = www.text.Split(new char[] { '\n' })[0];
				// A reply counts as fresh stats only if its first line contains an http or https
				// address; anything else, or any exception while handling it, leaves the cached
				// data in place.
				if (line1.Contains("http://") || line1.Contains("https://")) {

					SaveDataToLocal("GameStats", www.text);
					// Keep the scores saved while the upload was pending.
					SaveDataToLocal("Scores", ReadDataFromLocal("Scores").Substring(sentScores.Length));
					LoadGameStats();

					feedback = Localise.Translate("Update complete");
					
				} else {
					feedback = Localise.Translate("Using cached data");
				}
			} catch {
				feedback = Localise.Translate("Using cached data");
			}
			
		}
	}

	private void GetProfileIds()
	{
		feedback = Localise.Translate("Requesting profile IDs from server") + "...";

		int noIds = profilesMissingIds.Count;
		WWWForm form = new WWWForm();
		// The field sent is the number of profiles needing ids, not their names.
		form.AddField("NAME", noIds);
		WWW www = new WWW(commsUrl + "thecube/createProfile", form);
		StartCoroutine(crGetProfileIds(www));
	} 

	private IEnumerator crGetProfileIds(WWW www) {
		feedback = Localise.Translate("Waiting for server") + "...";
		yield return www; 
		if (www.error == null) {
			UpdateProfileIds(www.text);
		}
		// Runs whether or not the id request succeeded, so profiles still marked unset are
		// uploaded as they are.
		UpdateRemoteScores();
	}

	private void UpdateProfileIds(string data)
	{
		feedback = Localise.Translate("Waiting for server") + "...";

		// A reply containing an html tag is treated as a failure and no files are changed.
		if (!data.Contains("<html>")) {
			string[] profileIds = data.Split(new char[] {'\n'});

			int i = 0;
			// Example: missing profiles [2, 4] and a two-line reply give profile 2 the first line
			// and profile 4 the second, by replacing "2,unset" and "4,unset" in the Profile,
			// HighScore and Scores files; each loop pass rereads the files, so earlier
			// replacements are kept.
			foreach (int id in profilesMissingIds) {
				string profileData = ReadDataFromLocal("Profile" + id);
				string scores = ReadDataFromLocal("HighScore");
				string highscores = ReadDataFromLocal("Scores");

				if (profileData != null && profileData != string.Empty) {
					profileData = profileData.Replace(id + ",unset", id + "," + profileIds[i]);
					SaveDataToLocal("Profile" + id, profileData);
				}

				if (scores != null && scores != string.Empty) {
					scores = scores.Replace(id + ",unset", id + "," + profileIds[i]);
					SaveDataToLocal("HighScore", scores);
				}

				if (highscores != null && highscores != string.Empty) {
					highscores = highscores.Replace(id + ",unset", id + "," + profileIds[i]);
					SaveDataToLocal("Scores", highscores);
				}

				i++;
			}
		} else {
			feedback = Localise.Translate("Update delayed");
		}
	}
	
	private void LoadGameStatsAndStart() {
		LoadGameStats();

		float currentTime = Time.time;
		// Example: loadingTimer is 0 at startup, so at Time.time 0.3 the Play scene is loaded
		// after a further 0.7 seconds.
		if (currentTime - loadingTimer >= creditsDelay) {
			LoadLevel("Play");
		} else {
			StartCoroutine(crLoadPlay(creditsDelay - (currentTime - loadingTimer)));
		}
	}

	private void LoadGameStats() {
		feedback = string.Empty;

		gameStats = new GameStats();
		string data = ReadDataFromLocal("GameStats");
		// Falls back to the bundled data/GameStats resource when no downloaded copy is saved.
		if (data == null || data == string.Empty) {
			data = ((TextAsset) Resources.Load("data/GameStats")).ToString();
		}
		if (data != null && data != string.Empty) {
			string[] lines = data.Split(new char[] { '\n' });
			int j = 0;
			int i = 0;
			foreach (string line in lines) {
				// Blank lines and lines containing an address are skipped, so a saved server reply
				// is read without its first line; lines for which GameStat.FromString returns
				// false are dropped.
				if (line != string.Empty && !line.Contains("http://") && !line.Contains("https://")) {
					GameStat gs = new GameStat();
					bool res = gs.FromString(line);
					i++;
					if (res) {
						gameStats.stats.Add(gs);
						j++;
					}
				}
			}
		}
	}

	public IEnumerator crLoadPlay(float delay) {
		yield return new WaitForSeconds(delay);
		LoadLevel("Play");
	}
	


	// utilities
	public float ToPercent (float max, float val) {
		// Example: max 8 and val 2 give 25; max 0 gives infinity under float division.
		return (100 / max) * val;
	}

	// per user sound settings
	public void LoadSoundPrefs() {
		string setting = ReadDataFromLocal("Sound"); // misc
		if (setting != null && setting != string.Empty) {
			// Only the exact text "0" mutes; a missing, empty or any other value turns sound on.
			if (setting == "0") {
				SetSoundOn(false);
			} else {
				SetSoundOn(true);
			}
		} else {
			SetSoundOn(true);
		}
	}

	public void DoSoundSwitch() {
		if (soundOn) {
			SetSoundOn(false);
			SaveDataToLocal("Sound", "0"); // misc
		} else {
			SetSoundOn(true);
			SaveDataToLocal("Sound", "1"); // misc
		}
	}

	/// <summary>
	/// Muting sets the volume to 0 rather than stopping playback, so clips keep playing silently.
	/// </summary>
	public void SetSoundOn(bool on) {
		if (on) {
			soundOn = true;
			sound.volume = 1;
		} else {
			soundOn = false;
			sound.volume = 0;
		}
	}

	public void LogOutFacebook() {
		PlayerPrefs.SetString("Facebook", "logout");
	}
	
	public void PostScoreToFacebook() {
		if(currentScore != null) {
			TextAsset txt = (TextAsset) Resources.Load("TextTemplates/FacebookBeatGame");
			string strData = txt.text;

			strData = strData.Replace("{GAMENAME}", Localise.Translate(GameInfo.GetNameString(currentScore.gameId)));
			strData = strData.Replace("{1}", currentScore.attempts.ToString());
			// Example: accuracy 5 gives "05.0%" and time 12.3 gives "12.30".
			strData = strData.Replace("{2}", String.Format("{0:00.0}%", currentScore.accuracy));
			strData = strData.Replace("{3}", String.Format("{0:0.00}", currentScore.time));

			// Empty lines are dropped, so template lines are indexed by content: 0 title, 1 or 2
			// caption for practice or challenge, 3 or 4 description for one attempt or more.
			string[] lines = strData.Split(new string[]{"\n", "\r\n"}, StringSplitOptions.RemoveEmptyEntries);

			string str = "{";
			str += "\"title\" : \"" + lines[0] + "\", ";
			str += "\"caption\" : \"" + (currentScore.practice == true ? lines[1] : lines[2]) + "\", ";
			str += "\"description\" : \"" + (currentScore.attempts == 1 ? lines[3] : lines[4]) + "\", ";
			str += "\"media\" : \"" + Localise.Translate("http://www.the-cube.tv/images/TheCubeAvatar.png") + "\"";
			str += "}";

			// The JSON-like text is left in PlayerPrefs under "Facebook"; this class does nothing
			// further with it.
			PlayerPrefs.SetString("Facebook", str);
		}
	}
	
	public void PostMoneyToFacebook() {
		// Example: currentGameNumber 5 gives 3; game 7 with the last game won gives 6; the image
		// index is moneyDone + 1.
		int moneyDone  = gameState.currentGameNumber - 2;
		if(gameState.currentGameNumber == 7 && gameState.lastGameWasWon) {
			moneyDone = 6;
		}
		
		char GB = Convert.ToChar(163);
	
		TextAsset txt = (TextAsset) Resources.Load("TextTemplates/FacebookTookMoney");
		string strData = txt.text;

		strData = strData.Replace("{MONEY}", Localise.Translate(GB + GameInfo.GetMoneyString(moneyDone)));
		strData = strData.Replace("{LIVES}", gameState.lives.ToString());
		strData = strData.Replace("{GAMENAME}", Localise.Translate(GameInfo.GetNameString(currentScore.gameId)));
		strData = strData.Replace("{1}", currentScore.attempts.ToString());
		strData = strData.Replace("{2}", String.Format("{0:00.0}%", currentScore.accuracy));
		strData = strData.Replace("{3}", String.Format("{0:0.00}", currentScore.time));

		string[] lines = strData.Split(new string[]{"\n", "\r\n"}, StringSplitOptions.RemoveEmptyEntries);

		string str = "{";
		str += "\"title\" : \"" + lines[0] + "\", ";
		str += "\"caption\" : \"" + (gameState.lives == 1 ? lines[1] : lines[2]) + "\", ";
		str += "\"description\" : \"" + (currentScore.attempts == 1 ? lines[3] : lines[4]) + "\", ";

		str += "\"media\" : \"" + Localise.Translate("http://www.the-cube.tv/images/gb/money/") + (moneyDone + 1) + ".png\"";
		str += "}";

		PlayerPrefs.SetString("Facebook", str);
	}

	public void InAppPurchase() {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			NativeToolkitBinding.setAnimationTypeAndSubtype(AnimationType.Fade, AnimationSubtype.FromRightAnimation);
			NativeToolkitBinding.activateUIWithController("InAppPurchaseController");
		}
	}

	public void UnlockPurchasedGames() {
		Debug.Log("Unity got Unlocking purchased games");
		foreach (InAppGamePack pack in GameInfo.inAppPacks) {
			Debug.Log("Pack: " + pack.appStoreProductId);
			pack.CheckIsPurchasedAndActivate();
		}
	}

	public void HandleInAppPurchaseClose() {
		Debug.Log("Unity got HandleInAppPurchaseClose");
	}

	public void HandleInAppPurchase(string productId) {
		Debug.Log("Storing purchase of: " + productId);
		// The purchase is stored as a PlayerPrefs flag under the lower-cased product id, then
		// every pack is checked again.
		PlayerPrefs.SetInt(productId.ToLower(), 1);
		UnlockPurchasedGames();
	}
	
	public void Quit() {
		// Does nothing on any platform other than Android.
		if (Application.platform == RuntimePlatform.Android) {
			Application.Quit();
		}
	}
}
