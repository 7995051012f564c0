/*
 * Sets up the result screen after a game. It picks a stats template, arranges buttons and titles
 * by play mode and lives left, and plays loss or win audio. It then fills in stats, stars, lives
 * and money. Awake reads the game id from Master's current score, and the rest of the screen
 * relies on it. UpdateDisplay overwrites statsTemplate in place, so its placeholders are filled
 * only on the first call.
 */
using System;
using UnityEngine;

public class WinFailController : MonoBehaviour
{
	private Master master;
	public TextMesh gameStatsText;
	public GameObject stars;
	public GameObject playAgainButton;
	public GameObject simplifyButton;
	public GameObject menuButton;
	public GameObject lives;
	public GameObject money;
	public GameObject titleFail;
	public GameObject titleDefeated;
	private StarsController starsController;
	private Button3D repeatGameButtonController;
	private TextAsset statsTemplateAsset;
	private string statsTemplate;
	private GameInfo.GameId gameId;
	
	
	private void Awake ()
	{
		master = (Master) FindObjectOfType(typeof(Master));
		
		gameId = master.currentScore.gameId;
		
		if (stars != null)
		{
			starsController = (StarsController) stars.GetComponent(typeof(StarsController));
		}
		
		// Which template?
		if (GameInfo.GetHasTime(gameId))
		{
			statsTemplateAsset = (TextAsset) Resources.Load("TextTemplates/WinFail");
		}
		else
		{
			statsTemplateAsset = (TextAsset) Resources.Load("TextTemplates/WinFailNoTime");
		}
		
		// The template is uppercased before any values are put in, so numbers and the n/a text
		// keep their own case.
		statsTemplate = statsTemplateAsset.text.ToUpper();
		gameStatsText.text = statsTemplate;
		
		// This runs in Awake, so Start already has an AudioSource set to Master's volume.
		AudioInit();
		
		// Practice mode: play again reloads the same level by name.
		if (master.currentPlayMode == Master.PlayMode.Practice)
		{
			repeatGameButtonController = (Button3D) playAgainButton.GetComponent(typeof(Button3D));
            repeatGameButtonController.messageIsLevelName = true;
            repeatGameButtonController.message = GameInfo.GetLevelNameString(gameId);

		}
		else
		{
			// Check if player is defeated
			if (master.gameState.lives <= 0)
			{
				// You cannot play again or simplify the game, NO WAY
				Destroy(playAgainButton);
				Destroy(simplifyButton);
				
				if (titleFail != null)
				{
					Destroy(titleFail);
				}
			}
			else if (titleDefeated != null)
			{
				Destroy(titleDefeated);
			}
		}
	}
	
	private void Start ()
	{
		if (master.currentPlayMode == Master.PlayMode.Challenge)
		{
			// Lost?
			if (!master.gameState.lastGameWasWon)
			{
				// Play Loser's Audio
				if (audio != null)
				{
					// The clip is picked by lives left, so 2 lives loads livesSFX/2lives. If no
					// clip is found, nothing plays.
					AudioClip lifeBasedClip = (AudioClip) Resources.Load("livesSFX/" + master.gameState.lives + "lives");
					
					if (lifeBasedClip != null)
					{
						audio.PlayOneShot(lifeBasedClip);
					}
				}
				
				Button3D sButton = (Button3D) simplifyButton.GetComponent(typeof(Button3D));
				
				// Lighten the load
				if (master.gameState.isSimplified || !master.gameState.simplify)
				{
					sButton.StateOff();
				}
				
				// You cannot simplify game 1 in go for gold mode
				if (master.gameState.currentGameNumber == 1)
				{
					Destroy(simplifyButton);
				}
				
			}
			// Won
			else
			{
				// Final Round
				if (master.gameState.currentGameNumber == 7)
				{
					Button3D pButton = (Button3D) playAgainButton.GetComponent(typeof(Button3D));
					pButton.message = "ChallengeTakeTheMoney";
					pButton.messageIsLevelName = false;
					pButton.StateAlt();
					
					Destroy(menuButton);
					
					AudioClip winClip = (AudioClip) Resources.Load("WinMusic/TCWinnersBAlt");
					
					if (winClip != null)
					{
						audio.Stop();
						
						audio.clip = winClip;
						audio.Play();
					}
				}
			}
		}
		
		UpdateDisplay();
	}
	
	public void UpdateDisplay ()
	{
		HighScore highScore = master.highScore;
		GameStat stats = master.gameStats.GetGame(gameId, master.currentScore.practice, master.currentScore.level);
		
		// Accuracy shows at least two whole digits and one decimal, so 5 becomes 05.0%. Time shows
		// two decimals, so 12.3 becomes 12.30.
		statsTemplate = statsTemplate.Replace("{0}", string.Format("{0:00.0}%", master.currentScore.accuracy));
		statsTemplate = statsTemplate.Replace("{1}", string.Format("{0:0.00}", master.currentScore.time));
		statsTemplate = statsTemplate.Replace("{2}", master.currentScore.attempts.ToString());
		
		// The stored score for this profile, game and mode fills {3} and {4}. If there is none,
		// both show the translated n/a.
		Score profileScore = highScore.GetScore(gameId, master.gameState.profileNumber, master.currentScore.practice);
		
		if (profileScore != null)
		{
			statsTemplate = statsTemplate.Replace("{3}", string.Format("{0:00.0}%", profileScore.accuracy));
			statsTemplate = statsTemplate.Replace("{4}", string.Format("{0:0.00}", profileScore.time));
		}
		else
		{
			string na = Localise.Translate("n/a");
			statsTemplate = statsTemplate.Replace("{3}", na);
			statsTemplate = statsTemplate.Replace("{4}", na);
		}
		
		gameStatsText.text = statsTemplate;
		
		// Star Score
		if (stars != null)
		{
			starsController.DisplayStars(stats.GetAggregatedStars(master.currentScore));
		}
		
		if (lives != null)
		{
			LivesController tl = (LivesController) lives.GetComponent(typeof(LivesController));
			// Display the lives left
			tl.DisplayNumber(master.gameState.lives);
		}
		
		if (money != null)
		{
			// With currentGameNumber 4, this shows 3.
			MoneyController tm = (MoneyController) money.GetComponent(typeof(MoneyController));
			// Display the Game you have won
			tm.DisplayNumber(master.gameState.currentGameNumber - 1);
		}
	}
	
	private void AudioInit ()
	{
		// If no AudioSource exists, one is added, so the next check can set its volume.
		if (audio == null)
		{
			gameObject.AddComponent(typeof(AudioSource));
		}
		
		if (audio != null)
		{
			audio.volume = master.sound.volume;
		}
	}
}
