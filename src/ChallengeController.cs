/*
 * Runs challenge mode as a state machine: a caller sets challengeGameState and calls
 * UpdateChallengeGameState, which reloads gameState from Master, updates progress flags, saves
 * through Master and loads the matching scene. Trial-run results and NextGame reach Intro through
 * goto case, so several states share Intro's logic. Most outcome states set the field back to
 * Intro, so the next call starts the cycle again.
 */
using UnityEngine;

public class ChallengeController
{
	Master master;
	public GameState gameState;
	public ChallengeGameState challengeGameState;
	public bool skipIntroAnimation;
	
	public enum ChallengeGameState
	{
		Intro,
		Instructions,
		Help,
		Options,
		Simplify,
		TrialRun,
		Play,
		GameFail,
		GameWin,
		NextGame,
		TotalWin,
		TotalFail,
		TakeTheMoney
	};
	
	public ChallengeController(Master passedMaster)
	{
		master = passedMaster;
		challengeGameState = ChallengeGameState.Intro;
	}
	
	public void UpdateChallengeGameState()
	{
		
		// gameState is read from Master again on every call, so changes made elsewhere between
		// calls are picked up.
		gameState = master.gameState;
		
		switch(challengeGameState)
		{
		case ChallengeGameState.Intro:
			
			// The next game is chosen only when there is no current game, no lives are left, the
			// last game was won or the money was taken. Otherwise Intro replays the same game, for
			// example after a non-final fail with lives left.
			if(gameState.gameId <= 0 || gameState.lives <= 0 || gameState.lastGameWasWon || gameState.moneyWasTaken)
            	gameState.NextGame();
			
			master.SaveCurrentScoreAndProgress();
			master.LoadLevel("Game Intro");
			break;
			
		case ChallengeGameState.Instructions:
			master.gameController.SendMessage("ShowInstructions");
			break;
			
		case ChallengeGameState.Help:
			master.gameController.SendMessage("ShowHelp");
			break;
			
		case ChallengeGameState.Options:
			master.gameController.SendMessage("ShowOptions");
			break;
			
		case ChallengeGameState.Simplify:
			gameState.isSimplified = true;
			gameState.simplify = false;
			// Skill level is lowered only from 2 or more, so this path never takes it below 1.
			if(gameState.skillLevel >= 2)
				gameState.skillLevel--;
			master.SaveCurrentScoreAndProgress();
			master.LoadLevel("Challenge simplify");
			break;
			
		case ChallengeGameState.TrialRun:
			gameState.isTrialRun = true;
			gameState.trialRun = false;
			master.SaveCurrentScoreAndProgress();
			master.LoadLevel(GameInfo.GetLevelNameString(((GameInfo.GameId)master.gameState.gameId)));
			break;
			
		case ChallengeGameState.Play:
			master.LoadLevel(GameInfo.GetLevelNameString(((GameInfo.GameId)master.gameState.gameId)));
			break;
			
		case ChallengeGameState.GameFail:
			// A trial run never changes lives or progress: the flag is cleared and control returns
			// to Intro with the intro animation skipped.
			if(gameState.isTrialRun)
			{
				gameState.isTrialRun = false;
				master.SaveCurrentScoreAndProgress();
				skipIntroAnimation = true;
				goto case ChallengeGameState.Intro; // no step in trial game
			}else{
				
				master.SaveCurrentScoreAndProgress();
				// With lives left the state goes back to Intro so the same game can be retried;
				// with none it falls through to TotalFail.
				if(gameState.lives > 0)
				{
					challengeGameState = ChallengeGameState.Intro;
					master.LoadLevel("Challenge fail");
				}else{
					goto case ChallengeGameState.TotalFail;
				}
			}
			break;
			
		case ChallengeGameState.GameWin:
			
			if(gameState.isTrialRun)
			{
				gameState.isTrialRun = false;
				master.SaveCurrentScoreAndProgress();
				skipIntroAnimation = true;
				goto case ChallengeGameState.Intro; // no step in trial game
			}else{
				
				challengeGameState = ChallengeGameState.NextGame;
				gameState.lastGameWasWon = true;
				master.SaveCurrentScoreAndProgress();
				
				// Game 7 is the last game: winning it goes to TotalWin, which sets the state to
				// Intro instead of NextGame.
				if(gameState.currentGameNumber == 7)
				{
					goto case ChallengeGameState.TotalWin;
				}else{
					master.LoadLevel("Challenge win");
				}
			}
			
			break;
			
		// NextGame has no logic of its own; Intro sees lastGameWasWon and advances the game.
		case ChallengeGameState.NextGame:
			goto case ChallengeGameState.Intro;
			
		case ChallengeGameState.TotalFail:
			challengeGameState = ChallengeGameState.Intro;
			master.LoadLevel("Challenge fail");
			break;
			
		case ChallengeGameState.TotalWin:
			challengeGameState = ChallengeGameState.Intro;
			master.LoadLevel("Challenge win");
			break;
			
		case ChallengeGameState.TakeTheMoney:
			// The current game is unmarked as played unless the player has just won game 7.
			if(gameState.currentGameNumber != 7 || !gameState.lastGameWasWon)
				gameState.UnSetGamePlayed();
			gameState.moneyWasTaken = true;
			master.SaveCurrentScoreAndProgress();
			challengeGameState = ChallengeGameState.Intro;
			master.LoadLevel("Challenge money");
			break;
		}
	}
}
