using UnityEngine;
using System;

/// <summary>
/// This class is responsible for remembering what game the player is currently on
/// It also provides methods for loading and saving that data
/// </summary>
public class GameState
{
    /// <summary>
    /// Loads the saved line for this profile; when the file is missing, empty or fails to parse,
    /// the field defaults stand and only the profile number is set.
    /// </summary>
    public GameState(int passedProfileNumber, Master passedMaster)
    {
		string fileContent = passedMaster.ReadDataFromLocal("Profile" + passedProfileNumber);
		
		bool loadedSuccessfully = false;
		if(fileContent != null && fileContent != string.Empty)
		{
			loadedSuccessfully = FromString(fileContent);
		}
		
		// FromString may have assigned some fields before it failed, so a bad file can leave a mix
		// of loaded and default values.
		if(!loadedSuccessfully)		
		{			
			this.profileNumber = passedProfileNumber;
		}
    }
	
	public int profileNumber;
	public string profileId = "unset";
	public int gameId = 0;
	public int lives = 9;
	public bool simplify = true;
	public bool isSimplified = false;
	public bool trialRun = true;
	public bool isTrialRun = false;
	public int skillLevel = 1;
	public int attempts = 0;
	public int currentGameNumber = 0;
	public int averageStars = 0;
	public string profileName = string.Empty;
	public string playedGames = "00000000000000000000000000000000000000000000000000";
	public bool lastGameWasWon;
	public bool moneyWasTaken = false;
	public int practiceAttempts = 0;
	public GameInfo.GameId practiceGameId;
	public bool practiceSuccess = false;
	public int practiceSkillLevel = 2;
		
	override public string ToString()
	{
		string fileContent = string.Empty;
		
		// Field order here must match the part indexes in FromString; commas in the profile name are
		// written as "&#44;" so they cannot shift the later fields on reload.
		fileContent += profileNumber + ",";
		fileContent += profileId + ",";
		// gameId is stored one higher and FromString subtracts one, so a gameId of 0 is written as
		// 1.
		fileContent += (gameId+1) + ",";
		fileContent += lives + ",";
		fileContent += simplify + ",";
		fileContent += isSimplified + ",";
		fileContent += trialRun + ",";
		fileContent += isTrialRun + ",";
		fileContent += skillLevel + ",";
		fileContent += attempts + ",";
		fileContent += currentGameNumber + ",";
		fileContent += averageStars + ",";
		fileContent += profileName.Replace(",", "&#44;") + ",";
		fileContent += playedGames + ",";
		fileContent += lastGameWasWon + ",";
		fileContent += moneyWasTaken + ",";
		// Only trailing commas are trimmed, so the line stays parseable; an empty playedGames
		// followed by trailing commas would lose those trailing fields too.
		fileContent = fileContent.TrimEnd(new Char[] {','});
		fileContent += "\n";
		return fileContent;
	}
	
	/// <summary>
	/// Returns false on a short or malformed line; Convert.ToInt16 throws above 32767, so larger
	/// ints saved by ToString would not load back.
	/// </summary>
	public bool FromString(string inputData)
	{
		string[] parts = inputData.Split(new Char[] {','});
							
	    try
		{					
			profileNumber = Convert.ToInt16(parts[0]);
			profileId = parts[1];
			gameId = Convert.ToInt16(parts[2])-1;
			lives = Convert.ToInt16(parts[3]);
			simplify = Convert.ToBoolean(parts[4]);
			isSimplified = Convert.ToBoolean(parts[5]);
			trialRun = Convert.ToBoolean(parts[6]);
			isTrialRun = Convert.ToBoolean(parts[7]);
			skillLevel = Convert.ToInt16(parts[8]);
			attempts = Convert.ToInt16(parts[9]);		
			currentGameNumber = Convert.ToInt16(parts[10]);		
			averageStars = Convert.ToInt16(parts[11]);		
			profileName = parts[12].Replace("&#44;", ",");	
			playedGames = parts[13];	
			lastGameWasWon = Convert.ToBoolean(parts[14]);
			// Older saves have 15 parts without moneyWasTaken, so a missing value reads as false.
			if(parts.Length >= 16)
			{
				moneyWasTaken = Convert.ToBoolean(parts[15]);
			}
			else
			{
				moneyWasTaken = false;
			}
			return true;
		}
		catch
		{
			return false;
		}
	}
	
	/// <summary>
	/// Averages, over every game with a saved score for this profile, the mean of its three star
	/// ratings, always using the level 2 star thresholds. For example, games scoring 3,3,3 and
	/// 1,2,0 give 3 and 1, so the result is 2.
	/// </summary>
	public int GetGlobalStarAverage(Master master, bool isPractice)
	{
		int returnValue = 0;
		float totalStarsAggregated = 0;
		
		foreach(GameInfo.GameId gameId in Enum.GetValues(typeof(GameInfo.GameId)))
	  	{	
	  		int level = 2;
	  		GameStat stat = master.gameStats.GetGame(gameId, isPractice, level);

			Score score = master.highScore.GetScore(gameId, profileNumber, isPractice);
			
			if(score != null)
			{
				int accuracyStars = stat.GetAccuracyStars(score.accuracy);
				int timeStars = stat.GetTimeStars(score.time);
				int attemptsStars = stat.GetAttemptsStars(score.attempts);
				
				float currentTotalStarsAggregated = (accuracyStars + timeStars + attemptsStars);
				
				// A game with zero stars still counts towards the number of games and lowers the
				// average.
				if(currentTotalStarsAggregated > 0)
				{
					currentTotalStarsAggregated = (currentTotalStarsAggregated/3);
				}
			
				totalStarsAggregated += currentTotalStarsAggregated;
				returnValue++;
			}
		}
		
		// Divides only when some score was counted; with no scores the result is 0.
		if(totalStarsAggregated != 0 || returnValue != 0)
		{
			totalStarsAggregated = (totalStarsAggregated/returnValue);
		}
		else
		{
			totalStarsAggregated = 0;
		}
		
		// The cast truncates, so 2.9 becomes 2.
		return (int)totalStarsAggregated;
	}
	
	/// <summary>
	/// Advances to the next round of a challenge, resetting first when lives are gone, round 7 is
	/// done or the money was taken.
	/// </summary>
	public void NextGame()
	{		
		bool isFinalGame = false;		
		lastGameWasWon = false;
		
		if(lives <= 0 || currentGameNumber >= 7 || moneyWasTaken)
		{
			// we're resetting back to the beginning of a challenge because the user has lost all their lives or finished the last game and taken the money
			// or in the case of a re-start
			ResetState();
		}
					
		currentGameNumber++;
		attempts = 0;
		isTrialRun = false;
		isSimplified = false;
		
		// Round 1 is skill level 1, rounds 2 to 6 are level 2 and round 7 is level 3.
		if(currentGameNumber >= 2)
		{
			skillLevel = 2;
		}
		else
		{
			skillLevel = 1;
		}
		
		if(currentGameNumber == 7)
		{
			skillLevel = 3;
			isFinalGame = true;
		}

		int totalGames = GameInfo.GetTotalGameCount();

		// Starting at -1 forces at least one draw in the loop below.
		int nextGameInt = -1;
		GameInfo.GameId nextGameId = (GameInfo.GameId)nextGameInt;
		bool alreadyPlayed = false;

		// The game played next should not be the same game twice in a row
		// So keep looking until we find a game that hasn't been played yet (for the final game, one that has)
		// Also, check whether the game is active (as in, purchased)
		// Also, do not play a game that has a minimum game number higher than the one we're on now

		while((alreadyPlayed != isFinalGame) || nextGameInt == -1 || (currentGameNumber < GameInfo.GetMinimumGameNumber(nextGameId)) || !(GameInfo.GetIsActive(nextGameId))  )
		{			
			// random.range for ints never returns the max number given
			nextGameInt = UnityEngine.Random.Range(1, totalGames);
			// Ids are drawn from 1 to totalGames-1, so id 0 is never picked; the loop never ends
			// if no active, eligible game has the required played state.
			nextGameId = (GameInfo.GameId)nextGameInt;
			
			// playedGames must be longer than the highest id drawn, or this index throws.
			alreadyPlayed = playedGames.ToCharArray()[nextGameInt] == '1';
		}

		gameId = nextGameInt;
		
		// Marks the chosen game so later rounds avoid it, until the final round, which picks from
		// games already played.
		SetGamePlayed();
	}
	
	/// <summary>
	/// Clears the challenge and practice progress; profileNumber and profileId are left as they
	/// are.
	/// </summary>
	public void ResetState()
	{
	   	gameId = 0;
		lives = 9;
		simplify = true;
		isSimplified = false;
		trialRun = true;
		isTrialRun = false;
		skillLevel = 1;
		attempts = 0;
		currentGameNumber = 0;
		averageStars = 0;
		profileName = string.Empty;

		playedGames = "00000000000000000000000000000000000000000000000000";
		lastGameWasWon = false;
		moneyWasTaken = false;
		
		practiceAttempts = 0;
		practiceGameId = GameInfo.GameId.Unset;
		practiceSuccess = false;
		practiceSkillLevel = 2;
	}
	
	/// <summary>
	/// Sets the flag for the current gameId; gameId must be within the length of playedGames.
	/// </summary>
	public void SetGamePlayed()
	{
	    char[] charArray = playedGames.ToCharArray();
		charArray[gameId] = '1';
		playedGames = string.Empty;
		foreach(char ch in charArray)
		{
			playedGames += ch;
		}
	}
	
	public void UnSetGamePlayed()
	{
	    char[] charArray = playedGames.ToCharArray();
		charArray[gameId] = '0';
		playedGames = string.Empty;
		foreach(char ch in charArray)
		{
			playedGames += ch;
		}
	}
	
	/// <summary>
	/// Wipes the profile back to its defaults with the id unset and returns the line to save.
	/// </summary>
	public string BlitzProfile()
	{
		ResetState();
		profileId = "unset";
		return ToString();
	}
	
	/// <summary>
	/// Lists the names of played games, comma separated, with the trailing separator removed;
	/// returns an empty string when none are played.
	/// </summary>
	public string GetGamesPlayed()
	{
		char[] charArray = playedGames.ToCharArray();
		string returnString = string.Empty;
		
		int indexBeingCounted = 0;
		
		foreach(char ch in charArray)
		{
			if(ch == '1')
			{
				returnString += GameInfo.GetNameString((GameInfo.GameId)indexBeingCounted) + ", ";
			}
			
			indexBeingCounted ++;
		}

		return returnString.TrimEnd(new Char[] {',', ' '});
	}
}
