using System.Collections.Generic;
using System;

/// <summary>
/// Stores and accesses a player's personal best score for each game, used when subsequent scores are achieved to see whether a
/// higher score has been accumulated.
/// </summary>
public class HighScore
{
    /// <summary>
    /// Each non-empty line of the scores file that parses becomes one Score.
    /// </summary>
    public HighScore(string scoresFile, Master passedMaster)
    {
		master = passedMaster;
		scores = new List<Score>();
		
		string fileContent = passedMaster.ReadDataFromLocal(scoresFile);
		
		if(fileContent != null && fileContent != string.Empty)
		{
			string[] lines = fileContent.Split(new Char[] {'\n'});
			
			for(int i = 0; i < lines.Length; i++)
			{
				if(lines[i] != null && lines[i] != string.Empty)
				{
					Score score = new Score();
					if(score.FromString(lines[i]))
					{
						scores.Add(score);
					}
				}
			}
		}
    }
	
	public List<Score> scores;
	Master master;
	
	/// <summary>
	/// Compare the specified score.
	/// </summary>
	/// <param name='score'>
	/// Accumulate the result of a completed game play through into the personal best table.
	/// If the score is greater than the already held score for the given game the passed in one will overwrite
	/// the existing one.
	/// </param>
	public bool Compare(Score score)
	{					
		bool alreadyExists = false;
		bool updateDone = false;
		int count = 0;
		
		foreach(Score existingScore in scores)
		{
			// GetScore matches on the practice flag and not on level, so the two lookups can find
			// different entries of one mode.
			if(existingScore.gameId == score.gameId && existingScore.profileNumber == score.profileNumber && existingScore.level == score.level && existingScore.practice == score.practice)
			{			
				alreadyExists = true;
				
				GameStat gameStat = master.gameStats.GetGame(score.gameId, score.practice, score.level);		
				int existingAggregate = gameStat.GetAggregatedStars(existingScore);
				int passedInAggregate = gameStat.GetAggregatedStars(score);
				
				updateDone = passedInAggregate > existingAggregate;
				
				if(updateDone)
				{
					scores[count] = score;
				}
				else if(passedInAggregate == existingAggregate)
				{
					if(score.accuracy > existingScore.accuracy)
					{
						scores[count] = score;
						updateDone = true;
					}
					
					if(score.accuracy == existingScore.accuracy && score.time <= existingScore.time)
					{
						scores[count] = score;
						updateDone = true;
					}
				}
				
				// Only the first matching entry is compared.
				break;
			}
			
			count++;
		}
		
		if(!alreadyExists)
		{
			scores.Add(score);
			updateDone = true;
		}
		
		return updateDone;
	}
	
	/// <summary>
	/// Gets the score.
	/// </summary>
	/// <returns>
	/// The score.
	/// </returns>
	/// <param name='gameId'>
	/// Game identifier.
	/// </param>
	/// <param name='profileNumber'>
	/// Profile number.
	/// </param>
	/// <param name='isPractice'>
	/// Is practice.
	/// </param>
	public Score GetScore(GameInfo.GameId gameId, int profileNumber, bool isPractice)
	{					
		foreach(Score existingScore in scores)
		{
			if(existingScore.gameId == gameId && existingScore.profileNumber == profileNumber && existingScore.practice == isPractice)
			{							
				return existingScore;
			}
		}
		
		// Returns null when this profile has no score for the game, which callers must check.
		return null;
	}
	
	/// <summary>
	/// Each Score supplies its own line, so the result splits back into lines in the constructor.
	/// </summary>
	override public string ToString()
    {
        string returnValue = string.Empty;
        
        foreach(Score score in scores)
        {
			returnValue += score.ToString();
        }
		
		return returnValue;
    }
}
