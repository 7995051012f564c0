using System.Collections.Generic;
using UnityEngine;
                               
/// <summary>
/// Contains all the details stored locally of the state of every game in the entire system
/// Not to be confused with Score which stores the personal best score, i.e. the result of a completed play through of a game
/// Read only
/// </summary>
public class GameStats
{
	/// <summary>
	/// When several entries match, GetGame returns the first one.
	/// </summary>
	public List<GameStat> stats = new List<GameStat>();
	
	/// <summary>
	/// Gets a single game's details from the local store here
	/// </summary>
	/// <returns>
	/// A game.
	/// </returns>
	/// <param name='gameId'>
	/// Game identifier.
	/// </param>
	/// <param name='isPractice'>
	/// Is practice.
	/// </param>
	/// <param name='level'>
	/// Which levels to retrieve. 1 is 'Simple', 2 is 'Full'.
	/// </param>
	public GameStat GetGame(GameInfo.GameId gameId, bool isPractice, int level)
	{
		foreach(GameStat candidate in stats)
		{
			if(candidate.gameId == gameId && candidate.isPractice == isPractice && candidate.level == level)
			{
				return candidate;
			}
		}
		
		// No match yields a new default GameStat rather than null, so callers can use the result
		// without checking.
		return new GameStat();
	}
}
