/*
 * Sets up and runs the intro screen shown before a game. Start loads this game's title,
 * instructions, sound and stats text, hides every panel and then takes one of three paths:
 * practice eases the title and instructions in at once, a set skip flag jumps straight to the
 * options screen, and otherwise the camera pans first. iTween completion callbacks chain the
 * steps: the camera rotation calls AnimateTitleAndInstructions, and the title move calls a
 * PlayTitleHit variant. ShowOptions, ShowInstructions and ShowHelp switch panels by fading one set
 * out and another in through HideAndDeactivate and Activate. gameId, set in
 * InitialiseDisplayItems, selects every per-game resource, so it must be set before UpdateDisplay
 * or ShowHelp runs.
 */
using System.Collections;
using UnityEngine;

public class GameIntro : Game
{
	public GameObject title;
	public GameObject instructions;
	public GameObject gameOptions;

	public TextMesh gameStatsText;

	public GameObject enterButton;
	public GameObject backgroundFader;
	public GameObject lives;

	public GameObject simplifyButton;
	public GameObject trialRunButton;
	public GameObject takeTheMoneyButton;

	public GameObject helpPanel;
	public GameObject helpGraphic;
	public TextMesh instructionsText;
	public TextMesh helpText;

	private Button3D enterButtonController;

	private TextAsset statsTemplateAsset;
	private string statsTemplate;

	private GameInfo.GameId gameId;

	private string simplifiedPhrase;
	private string trialRunPhrase;

	/// <summary>
	/// Fade time in seconds used when ShowOptions, ShowInstructions and ShowHelp swap panels.
	/// </summary>
	private float globalFadeSpeed = 0.3f;

	// Use this for initialization
	void Start()
	{
		// Prevent start()s from awaking prematurely
		gameName = GameInfo.GameId.Unset;

		// These must be set before InitialiseDisplayItems, because it calls UpdateDisplay, which
		// appends them to the stats line.
		simplifiedPhrase = Localise.Translate("Simplified");
		trialRunPhrase = Localise.Translate("Trial Run");

		InitialiseDisplayItems();

		// Runs after the display setup so every panel starts hidden and the title sits offscreen
		// before any animation moves it in.
		DeactivateAll();

		if (master.currentPlayMode == Master.PlayMode.Practice)
		{
			// Call this before animate so practice puzzle instructions dont override
			// think instructions
			master.MoodThink();

			AnimateTitleAndInstructions();
		}
		else
		{
			master.MoodCrazy();

			if (master.challengeController.skipIntroAnimation)
			{
				// The flag is cleared as soon as it is read, so only this one intro skips and
				// later intros animate again.
				master.challengeController.skipIntroAnimation = false;
				SkipAnimation();
			}
			else
			{
				AnimatePan();
			}
		}
	}

	void InitialiseDisplayItems()
	{
		if (master != null)
		{
			if (master.currentPlayMode == Master.PlayMode.Practice)
			{
				gameId = master.gameState.practiceGameId;
			}
			else
			{
				// Outside practice the numeric game id in the game state is cast to the enum.
				gameId = (GameInfo.GameId)master.gameState.gameId;
			}

			enterButtonController = (Button3D) enterButton.GetComponent(typeof(Button3D));

			enterButtonController.messageIsLevelName = true;
			enterButtonController.message = GameInfo.GetLevelNameString(gameId);

			// Set puzzle title text
			TitleController titleController = (TitleController) title.GetComponent(typeof(TitleController));
			titleController.UpdateGameName(gameId);

			// Replace the standard audio with one for this game
			sfx[2] = (AudioClip) Resources.Load("titlessfx/" + GameInfo.GetLevelNameString(gameId));

			// Set the instructions text
			TextAsset instructionsTextAsset = (TextAsset) Resources.Load("instructions/" +
				GameInfo.GetLevelNameString(gameId));

			// Resources.Load returns null when this level has no instructions file, and the
			// instructions text is then left unchanged.
			if (instructionsTextAsset != null)
			{
				// The text is wrapped to a width set by the current locale and then enclosed in
				// quote marks.
				instructionsText.text = "\"" +
					LineWrap(instructionsTextAsset.ToString(), Localise.GetInstructionLineWrapLength()) + "\"";
				instructionsText.characterSize = Localise.GetTextCharacterSize();
			}

			if (lives != null)
			{
				LivesController livesController = (LivesController) lives.
					GetComponent(typeof(LivesController));

				livesController.DisplayNumber(master.gameState.lives);
			}

			if (gameStatsText != null)
			{
				UpdateDisplay();
			}

			PlayBed(sfx[0]);
		}
	}

	void DeactivateAll()
	{
		if (gameOptions != null)
		{
			HideAndDeactivate(gameOptions, 0);
		}

		// A zero duration makes HideAndDeactivate switch the objects off immediately rather than
		// through the coroutine.
		HideAndDeactivate(backgroundFader, 0);
		HideAndDeactivate(helpPanel, 0);
		HideAndDeactivate(instructions, 0);

		// Move the title offscreen.
		iTween.moveTo(title, 0, 0, new Vector3(-20f, -200f, -2000f), iTween.EasingType.easeInOutSine,
			iTween.LoopType.none);
	}

	void AnimatePan()
	{
		// The camera moves for 3 seconds after a 3 second delay, so the mood switch at 4.4 seconds
		// lands partway through the pan. When the rotation finishes at 6 seconds, it calls
		// AnimateTitleAndInstructions.
		StartCoroutine(crSwitchFloorMode(4.4f));
		iTween.moveTo(Camera.main.gameObject, 3, 3, new Vector3(-4.923784f, 2.648577f, 0));
		iTween.rotateTo(Camera.main.gameObject, 3, 3, new Vector3(0, 90, 0), iTween.EasingType.easeInOutSine,
			"AnimateTitleAndInstructions", null, gameObject);
	}

	IEnumerator crSwitchFloorMode(float delay)
	{
		yield return new WaitForSeconds(delay);
		master.MoodThink();
	}

	void AnimateTitleAndInstructions()
	{
		float delay = 2f;
		float duration = 2f;

		// Practice: the title takes 1 second to reach its resting height after a 0.5 second delay,
		// and the instructions start fading in at 0 + 0.5×2 = 1 second. Otherwise: the title drops
		// to centre after 2 seconds, and the instructions fade starts at 2 + 2×2 = 6 seconds.
		if (master.currentPlayMode == Master.PlayMode.Practice)
		{
			delay = 0f;
			duration = 0.5f;

			iTween.moveTo(title, 1, delay + duration, new Vector3(-20f, 128, 0f),
				iTween.EasingType.easeInOutSine, "PlayTitleHit", null, gameObject);
		}
		else
		{
			iTween.moveTo(title, 2, delay, new Vector3(-20f, 0, 0f), iTween.EasingType.easeInOutSine,
				"PlayTitleHitWithAnim", null, gameObject);
		}

		Activate(instructions);
		iTween.fadeTo(instructions, 0.5f, delay + (duration * 2), 1, iTween.EasingType.easeInSine,
			iTween.LoopType.none);
	}

	public void PlayTitleHit()
	{
		// sfx[1] is a shared hit sound. sfx[2] is this game's own clip, loaded in
		// InitialiseDisplayItems, and it is null when the level has no such clip.
		audio.PlayOneShot(sfx[1]);
		
		if (sfx[2] != null)
		{
			audio.PlayOneShot(sfx[2]);
		}
	}

	public void PlayTitleHitWithAnim()
	{
		audio.PlayOneShot(sfx[1]);

		if (sfx[2] != null)
		{
			audio.PlayOneShot(sfx[2]);
		}

		// Second stage: from the centre the title rises to height 128, the resting spot that
		// practice and SkipAnimation also use.
		iTween.moveTo(title, 1f, 0, new Vector3(-20f, 128, 0f), iTween.EasingType.easeInOutSine);
	}

	public void HideAndDeactivate(GameObject objectToHide, float duration)
	{
		// Fades to alpha 0 over the given duration with no delay.
		iTween.fadeTo(objectToHide, duration, 0, 0);

		if (duration == 0)
		{
			ActiveChildren(objectToHide, false);
		}
		else
		{
			// Deactivation waits for the fade to finish so that the fade stays visible.
			StartCoroutine(crDeactivate(objectToHide, duration));
		}
	}

	public IEnumerator crDeactivate(GameObject objectToDeactivate, float delay)
	{
		yield return new WaitForSeconds(delay);
		ActiveChildren(objectToDeactivate, false);
	}

	public void Activate(GameObject objectToActivate)
	{
		ActiveChildren(objectToActivate, true);
	}

	/// <summary>
	/// Affects only the parent and its direct children, not grandchildren. Every direct child needs
	/// a renderer.
	/// </summary>
	public void ActiveChildren(GameObject parent, bool active)
	{
		parent.SetActive(active);

		for (int i = 0; i < parent.transform.childCount; i++)
		{
			GameObject child = parent.transform.GetChild(i).gameObject;

			// Multiplying by (1,1,1,0) keeps the colour but zeroes alpha, so the objects start
			// invisible and callers fade them in afterwards.
			Color newColour = child.renderer.material.color	* new Color(1, 1, 1, 0);
			child.renderer.material.color = newColour;

			child.SetActive(active);
		}
	}

	void InitialiseTextDisplay()
	{
		if (GameInfo.GetHasTime(gameId))
		{
			statsTemplateAsset = (TextAsset) Resources.Load("TextTemplates/GameIntroStatistics");
		}
		else
		{
			statsTemplateAsset = (TextAsset) Resources.Load("TextTemplates/GameIntroStatisticsNoTime");
		}

		// ToUpper turns {a}, {b} and {c} into {A}, {B} and {C}, which is why UpdateDisplay lowers
		// them again. The digit placeholders {0} to {2} are not affected.
		statsTemplate = statsTemplateAsset.text.ToUpper();
	}

	public void UpdateDisplay()
	{
		// The template is reloaded on every call because Replace uses up the placeholders in
		// statsTemplate. A second call without reloading would find none to fill.
		InitialiseTextDisplay();

		bool isPractice = master.currentPlayMode == Master.PlayMode.Practice;

		GameStat stats = master.gameStats.GetGame(gameId, isPractice, master.gameState.skillLevel);

		statsTemplate = statsTemplate.Replace("{A}", "{a}");
		statsTemplate = statsTemplate.Replace("{B}", "{b}");
		statsTemplate = statsTemplate.Replace("{C}", "{c}");

		// The attempt number is shown counting from one: attempts 0 displays "1".
		statsTemplate = statsTemplate.Replace("{a}", (master.gameState.attempts + 1).ToString());

		// For example, a simplified game adds ",  Simplified" after the attempt number. Otherwise
		// the placeholder is simply removed.
		statsTemplate = statsTemplate.Replace("{b}", master.gameState.isSimplified ? ",  " + simplifiedPhrase : string.Empty);

		statsTemplate = statsTemplate.Replace("{c}", master.gameState.isTrialRun ? ",  " + trialRunPhrase : string.Empty);
		
		// If there are no stats, use 'N/A' in their place.
		if (stats.averageAccuracy == -1)
		{
			// An averageAccuracy of -1 marks a game with no recorded stats, and all three stat
			// fields then show the translated n/a.
			string na = Localise.Translate("n/a");

			statsTemplate = statsTemplate.Replace("{0}", na);
			statsTemplate = statsTemplate.Replace("{1}", na);
			statsTemplate = statsTemplate.Replace("{2}", na);
		}
		else
		{
			// For example, accuracy 7.5 shows as "07.5%" and an average time of 3.456 shows as
			// "3.46".
			statsTemplate = statsTemplate.Replace("{0}", string.Format("{0:00.0}%", stats.averageAccuracy));
			statsTemplate = statsTemplate.Replace("{1}", string.Format("{0:0.00}", stats.averageTime));
			statsTemplate = statsTemplate.Replace("{2}", string.Format("{0:0.00}", stats.averageAttempts));
		}

		gameStatsText.text = statsTemplate;
	}

	// Called when the title or instuctions page are clicked on, shows the options screen.
	public void SkipAnimation()
	{
		// With zero durations and delays, the mood, camera and title jump straight to where the
		// full pan would leave them.
		StartCoroutine(crSwitchFloorMode(0));
		iTween.moveTo(Camera.main.gameObject, 0, 0, new Vector3(-4.923784f, 2.648577f, 0));
		iTween.rotateTo(Camera.main.gameObject, 0, 0, new Vector3(0, 90, 0), iTween.EasingType.easeInOutSine);
		iTween.moveTo(title, 0, 0, new Vector3(-20f, 128, 0f),
			iTween.EasingType.easeInOutSine);

		ShowOptions();
	}

	// Shows the available buttons for this game and shows them as available.
	public void ShowOptions()
	{
		HideAndDeactivate(helpPanel, globalFadeSpeed);
		HideAndDeactivate(instructions, globalFadeSpeed);

		Button3D simplifyButtonController = (Button3D) simplifyButton.GetComponent(typeof(Button3D));

		// Simplify is offered only when the game allows it, it is not already simplified and it is
		// not a trial run.
		if (master.gameState.isSimplified || !master.gameState.simplify || master.gameState.isTrialRun)
		{
			simplifyButtonController.StateOff();
		}

		Button3D trialRunButtonController = (Button3D) trialRunButton.GetComponent(typeof(Button3D));

		if (master.gameState.isSimplified || master.gameState.isTrialRun || !master.gameState.trialRun ||
			master.gameState.currentGameNumber == 1)
		{
			trialRunButtonController.StateOff();
		}
		else
		{
			// When a trial run is still possible but the player has already made an attempt, the
			// trial run and take-the-money buttons are removed.
			if (master.gameState.attempts >= 1)
			{
				Destroy(trialRunButton);
				Destroy(takeTheMoneyButton);
			}
		}

		// In the first game, none of the three option buttons exist.
		if (master.gameState.currentGameNumber == 1)
		{
			Destroy(simplifyButton);
			Destroy(trialRunButton);
			Destroy(takeTheMoneyButton);
		}

		iTween.fadeTo(instructions, 0.5f, 0, 0, iTween.EasingType.easeInSine, "HideAndDeactivate", instructions,
			iTween.LoopType.none);

		// Deactivates the instructions after the 0.5 second fade above has finished.
		StartCoroutine(crDeactivate(instructions, 0.5f));

		Activate(backgroundFader);
		Activate(gameOptions);

		// Both fades wait 0.5 seconds so that the instructions have gone first. The fader settles
		// at half alpha and the options at full alpha, each over 1 second.
		iTween.fadeTo(backgroundFader, 1, 0.5f, 0.5f, iTween.EasingType.easeInSine, iTween.LoopType.none);
		iTween.fadeTo(gameOptions, 1, 0.5f, 1, iTween.EasingType.easeInSine, iTween.LoopType.none);
	}

	// Shows the game instructions from the game options page.
	public void ShowInstructions()
	{
		HideAndDeactivate(helpPanel, globalFadeSpeed);
		HideAndDeactivate(backgroundFader, globalFadeSpeed);

		// The title may have been deactivated by ShowHelp, so it is reactivated here.
		Activate(title);
		iTween.fadeTo(title, 0.5f, 0, 1, iTween.EasingType.easeInSine, iTween.LoopType.none);

		Activate(instructions);
		iTween.fadeTo(instructions, 0.5f, 0, 1, iTween.EasingType.easeInSine, iTween.LoopType.none);

		if (master.currentPlayMode == Master.PlayMode.Practice)
		{
			Activate(enterButton);
			iTween.fadeTo(enterButton, 0.5f, 0, 1, iTween.EasingType.easeInSine, iTween.LoopType.none);
		}
	}

	// Shows the help resource page.
	public void ShowHelp()
	{
		HideAndDeactivate(title, globalFadeSpeed);
		HideAndDeactivate(instructions, globalFadeSpeed);

		if (master.currentPlayMode == Master.PlayMode.Practice)
		{
			HideAndDeactivate(enterButton, globalFadeSpeed);
		}

		// Only display the help once to save on garbage collection
		if (helpGraphic.renderer.material.mainTexture == null)
		{
			// Set the help graphic
			helpGraphic.renderer.material.mainTexture = (Texture)Resources.Load("help/" +
				GameInfo.GetLevelNameString(gameId));

			TextAsset helpTextAsset = (TextAsset) Resources.Load("help text/" +
				GameInfo.GetLevelNameString(gameId));

			helpText.text = LineWrap(helpTextAsset.ToString(), Localise.GetHelpLineWrapLength());
			helpText.characterSize = Localise.GetTextCharacterSize();
		}

		// Didn't find any help graphics, hide the renderer
		if (helpGraphic.renderer.material.mainTexture == null)
		{
			// The renderer is disabled so that the graphic is not drawn when no texture exists.
			helpGraphic.renderer.enabled = false;
		}
		
		Activate(helpPanel);
		iTween.fadeTo(helpPanel, 0.5f, 0, 1, iTween.EasingType.easeInSine, iTween.LoopType.none);

		Activate(backgroundFader);
		// The fader is darker here (0.8) than behind the options (0.5).
		iTween.fadeTo(backgroundFader, 0.5f, 0, 0.8f, iTween.EasingType.easeInSine, iTween.LoopType.none);
	}

	// Wraps a string onto lines of at most chars characters.
	private string LineWrap(string toTrunc, int chars)
	{
		string wrapped = string.Empty;
		string team;

		// Example with chars 5 and "the cat sat": the scan back from index 5 finds the space at 3,
		// giving "the". The rest trims to "cat sat", which splits the same way, and the result is
		// "the\ncat\nsat".
		while (toTrunc.Length > chars)
		{
			int space = chars;

			while (toTrunc.ToCharArray()[space] != ' ' && space > 0)
			{
				space -= 1;
			}

			// If no space is found within the first chars characters, the line is cut hard at
			// chars.
			if (space == 0)
			{
				space = chars;
			}

			team = toTrunc.Substring(0, space);

			// A newline before the break point ends the line there instead. That newline is
			// removed from the remainder by the second TrimStart.
			if (team.Contains("\n"))
			{
				space = team.IndexOf("\n");
				team = toTrunc.Substring(0, space);
			}

			wrapped += team + "\n";
			toTrunc = toTrunc.Substring(space, toTrunc.Length - space).TrimStart(new char[] {' '})
				.TrimStart(new char[] {'\n'});
		}

		wrapped += toTrunc;
		return wrapped;
	}
}
