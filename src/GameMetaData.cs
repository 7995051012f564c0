/*
 * Plain record of one game's catalogue entry. GameInfo.gameMetaData holds one per game, and Active
 * is the only property the shown code changes after construction.
 */
using UnityEngine;

public class GameMetaData
{
	public GameMetaData(GameInfo.GameId gameId, int databaseId, string name, bool hasTime, int minimumGameNumber, bool active)
	{
		GameId = gameId;
		DatabaseId = databaseId;
		Name = name;
		HasTime = hasTime;
		MinimumGameNumber = minimumGameNumber;
		Active = active;
	}
	
	public GameInfo.GameId GameId {get;set;}

	public int DatabaseId {get;set;}

	public string Name {get;set;}
	
	public bool HasTime {get;set;}
	
	public int MinimumGameNumber {get;set;}
	
	public bool Active {get;set;}
}
