/*
 * Parses one serialised stat record into a game, level, practice flag, three ten-step star ladders
 * and three averages. It then maps a Score onto 0 to 10 stars per ladder and averages the three
 * results.
 */
using UnityEngine;
using System;
using System.Globalization;

public class GameStat
{
	public GameInfo.GameId gameId;
	public int level;
	public bool isPractice;
	public System.ArraySegment<float> starLadderAccuracy;
	public System.ArraySegment<float> starLadderTime;
	public System.ArraySegment<float> starLadderAttempts;
	public float averageAccuracy;
	public float averageTime;
	public float averageAttempts;

	public bool FromString(string inputData)
	{
		//split into three ie outer, middle, inner
		string[] blockSplit = inputData.Split('{');
		int s=0;
		//trim ending  comma
		foreach(string nextString in blockSplit)
		{
			string pruned = nextString.TrimEnd(',');
			pruned = pruned.Replace("}", string.Empty);
			blockSplit[s] = pruned;
			s++;
		}
		
		try
		{
		
			//get game type
			string[] gameTypeSplit = blockSplit[0].Split(',');
			// Stored ids are one-based. For example, "5,2,1" gives enum value 4 (Focus), level 2
			// and practice true.
			gameId = (GameInfo.GameId) (Convert.ToInt16(gameTypeSplit[0]) - 1);
			
			level = Convert.ToInt16(gameTypeSplit[1]);
			
			isPractice = gameTypeSplit[2] == "1";
			
			//get star ladders and parse them
			string[] starSplit = blockSplit[1].Split(',');
			float[] starLadders = new float[starSplit.Length];
			
			int s2 = 0;
			foreach(string nextString in starSplit)
			{
				starLadders[s2] = (float) Convert.ToDouble(nextString, CultureInfo.InvariantCulture);
				s2++;
			}
			
			// At least 30 ladder values are needed. With fewer, the ArraySegment constructor
			// throws and FromString returns false.
			starLadderAccuracy = new System.ArraySegment<float>(starLadders, 0, 10);
			starLadderTime = new System.ArraySegment<float>(starLadders, 10, 10);
			starLadderAttempts = new System.ArraySegment<float>(starLadders, 20, 10);
			
			//get average stats
			string[] averages = blockSplit[2].Split(',');
			averageAccuracy = (float) Convert.ToDouble(averages[0], CultureInfo.InvariantCulture);
			averageTime = (float) Convert.ToDouble(averages[1], CultureInfo.InvariantCulture);
			averageAttempts = (float) Convert.ToDouble(averages[2], CultureInfo.InvariantCulture);
			
			return true;
		}
		catch
		{
			// Fields assigned before the failing step keep their new values.
			return false;
		}
	}
	
	public int GetAccuracyStars(float accuracy)
	{
		if(accuracy == 0 || starLadderAccuracy.Array == null)
		{
			return 0;
		}
		// A first rung of -1 disables this ladder and awards the full 10.
		if(starLadderAccuracy.Array[starLadderAccuracy.Offset] == -1)
		{
			return 10;
		}
		
		for(int s=0; s<10; s++)
		{
			//find a star position that the score exceeeds
			if(accuracy < starLadderAccuracy.Array[starLadderAccuracy.Offset + s])
			{
				// Higher accuracy is better: the star count is the index of the first rung not
				// reached. With rungs 10, 20, up to 100, an accuracy of 35 stops at 40 and gives
				// 3.
				return s;
			}
		}
		return 10;
	}
	
	//contrast with attempts
	public int GetTimeStars(float time)
	{
		if(time == 0 || starLadderTime.Array == null)
		{
			return 0;
		}
		
		if(starLadderTime.Array[starLadderTime.Offset] == -1)
		{
			return 10;
		}

		for(int s=0; s<10; s++)
		{
			//find a star position that the score exceeeds
			if(time > starLadderTime.Array[starLadderTime.Offset + s])
			{
				// Lower time is better: the star count is the index of the first rung exceeded.
				// With rungs 60, 50 and so on, a time of 55 exceeds 50 and gives 1.
				return s;
			}
		}
		return 10;
	}
	
	//contrast with time
	public int GetAttemptsStars(float attempts)
	{
		if(attempts == 0 || starLadderAttempts.Array == null)
		{
			return 0;
		}
		
		if(starLadderAttempts.Array[starLadderAttempts.Offset] == -1)
		{
			return 10;
		}
		
		for(int s=0; s<10; s++)
		{
			//find a star position that the score exceeeds
			if(attempts > starLadderAttempts.Array[starLadderAttempts.Offset + s])
			{
				return s;
			}
		}
		return 10;
	}
	
	public int GetAggregatedStars(Score score)
	{
		int accStars = GetAccuracyStars(score.accuracy);
		int timeStars = GetTimeStars(score.time);
		int attStars = GetAttemptsStars(score.attempts);
		
		int totalStars = accStars + timeStars + attStars;
		
		if(totalStars > 0)
		{
			// Integer division rounds down, so 3, 1 and 10 stars sum to 14 and average to 4.
			return totalStars / 3;
		}
		else
		{
			return 0;
		}
			
	}
}
