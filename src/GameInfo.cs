/*
 * Static catalogue of the games: the GameId enum, one GameMetaData row per game, in-app pack
 * definitions, and lookups by id or name. Most lookups index gameMetaData directly with the enum
 * value, so the array order must match the enum order, from Balance at 0 to Chase at 28. The
 * Active flags in that shared array decide what GetGamesInAlphaOrder returns and what GetIsActive
 * reports. ActivateGame and the inAppPacks getter change those flags at run time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class GameInfo
{
	public enum GameId
	{
		Balance,
		Cylinder,
		Descent,
		DropZone,
		Focus,
		Quantity,
		Revolution,
		Shatter,
		Stabilise,
		StopZone,
		TimeFreeze,
		Reaction,
		Precision,
		Multisphere,
		Perimeter,
		Exact,
		Invert,
		Pathfinder,
		Pulse,
		Succession,
		Calculate,
		Composure,
		Navigate,
		Totalise,
		Tower,
		Axis,
		Eliminate,
		Symmetry,
		Chase,
		/// <summary>
		/// Unset has no row. GetMinimumGameNumber returns 999 for it, and GetIsActive returns
		/// false.
		/// </summary>
		Unset = -1

	}
	/// <summary>
	/// While this is true, ActivateGame can clear Active. While it is false, requests to deactivate
	/// are ignored.
	/// </summary>
	static bool lockInAppPurchases = true;
	/// <summary>
	/// GetMoneyString indexes this array directly, so valid game numbers are 0 to 6.
	/// </summary>
	public static string[] MoneyString = {
		"1000",
		"2000",
		"10,000",
		"20,000",
		"50,000",
		"100,000",
		"250,000"
	};
	public static int dataVersionNumber = 2;

	/// <summary>
	/// The second argument is DatabaseId, one more than the enum value. GameStat.FromString
	/// subtracts one to map back.
	/// </summary>
	public static GameMetaData[] gameMetaData = new GameMetaData[]
	{
		new GameMetaData(GameId.Balance, 1, "Balance", false, 1, true),
		new GameMetaData(GameId.Cylinder, 2, "Cylinder", true, 3, true),
		new GameMetaData(GameId.Descent, 3, "Descent", true, 1, true),
		new GameMetaData(GameId.DropZone, 4, "Drop Zone", true, 1, true),
		new GameMetaData(GameId.Focus, 5, "Focus", true, 3, true),
		new GameMetaData(GameId.Quantity, 6, "Quantity", true, 1, true),
		new GameMetaData(GameId.Revolution, 7, "Revolution", true, 1, true),
		new GameMetaData(GameId.Shatter, 8, "Shatter", true, 1, true),
		new GameMetaData(GameId.Stabilise, 9, "Stabilise", true, 3, true),
		new GameMetaData(GameId.StopZone, 10, "Stop Zone", false, 1, true),
		new GameMetaData(GameId.TimeFreeze, 11, "Time Freeze", false, 1, true),
		new GameMetaData(GameId.Reaction, 12, "Reaction", false, 1, true),
		new GameMetaData(GameId.Precision, 13, "Precision", true, 1, true),
		new GameMetaData(GameId.Multisphere, 14, "Multisphere", true, 3, true),
		new GameMetaData(GameId.Perimeter, 15, "Perimeter", true, 1, true),

		new GameMetaData(GameId.Exact, 16, "Exact", false, 1, true),
		new GameMetaData(GameId.Invert, 17, "Invert", true, 1, true),
		new GameMetaData(GameId.Pathfinder, 18, "Pathfinder", true, 1, true),
		new GameMetaData(GameId.Pulse, 19, "Pulse", true, 1, true),
		new GameMetaData(GameId.Succession, 20, "Succession", true, 1, true),
		new GameMetaData(GameId.Calculate, 21, "Calculate", true, 1, true),
		new GameMetaData(GameId.Composure, 22, "Composure", true, 1, true),
		new GameMetaData(GameId.Navigate, 23, "Navigate", true, 1, true),
		new GameMetaData(GameId.Totalise, 24, "Totalise", false, 1, true),
		new GameMetaData(GameId.Tower, 25, "Tower", true, 1, true),
		new GameMetaData(GameId.Axis, 26, "Axis", false, 1, true),
		new GameMetaData(GameId.Eliminate, 27, "Eliminate", true, 1, true),
		new GameMetaData(GameId.Symmetry, 28, "Symmetry", true, 1, true),
		new GameMetaData(GameId.Chase, 29, "Chase", true, 1, true)		
	};
	
	/// <summary>
	/// Builds a new array on every read. In Spanish it returns one pack of eight games and, as a
	/// side effect, deactivates Eliminate on each read. In other languages it returns two packs of
	/// four, with the product identifiers passed through Localise.Translate.
	/// </summary>
	public static InAppGamePack[] inAppPacks
	{
		get
		{
			//temp locale stuff
			if(Localise.currentLanguage == Localise.Language.Spanish)
			{
				ActivateGame(GameInfo.GameId.Eliminate, false);
				
				return new InAppGamePack[]
					{
						new InAppGamePack("es.mironex.elcubo.gamepack1", new GameId[]{GameId.Exact, GameId.Pathfinder, GameId.Totalise, GameId.Tower, GameId.Invert, GameId.Composure, GameId.Calculate, GameId.Navigate})
					};
			}
			else
			{
				return new InAppGamePack[]
					{
						new InAppGamePack(Localise.Translate("com.ixvizo.thecube.gamepack1"), new GameId[]{GameId.Exact, GameId.Pathfinder, GameId.Totalise, GameId.Tower}),
						new InAppGamePack(Localise.Translate("com.ixvizo.thecube.gamepack2b"), new GameId[]{GameId.Invert, GameId.Composure, GameId.Calculate, GameId.Navigate})
					};
				
			}
		}
	}
	
	public static void ActivateGame(GameId id, bool active)
	{
		foreach (GameMetaData nextGameMetaData in gameMetaData)
			if (nextGameMetaData.GameId == id)
			{
				if (active)
					nextGameMetaData.Active = true;
				else if (lockInAppPurchases)
					nextGameMetaData.Active = false;
			}
	}

	public static string GetNameString(GameId id)
	{
		return gameMetaData[(int) id].Name;
	}

	public static string GetLevelNameString(GameId id)
	{
		// Removes spaces, so "Drop Zone" becomes "DropZone". GetGameIdFromGameName accepts either
		// form and returns Unset when nothing matches.
		return gameMetaData[(int) id].Name.Replace(" ", string.Empty);
	}
	
	public static GameId GetGameIdFromGameName(string levelName)
	{
		foreach (GameMetaData nextGameMetaData in gameMetaData)
			if (nextGameMetaData.Name == levelName || nextGameMetaData.Name.Replace(" ", string.Empty) == levelName)
				return nextGameMetaData.GameId;

		return GameId.Unset;
	}

	public static bool GetHasTime(GameId id)
	{
		return gameMetaData[(int) id].HasTime;
	}

	public static List<GameId> GetGamesInAlphaOrder()
	{
		List<string> strings = new List<string>();
		foreach (GameMetaData nextGameMetaData in gameMetaData)
		{
			if(nextGameMetaData.Active)
			{
				// Each entry is the translated name, a '~' and the numeric id, such as "Axis~25".
				// Sorting therefore orders by name, and the id is recovered by the split below.
				strings.Add(Localise.Translate(nextGameMetaData.Name) + "~" + (int) nextGameMetaData.GameId);
			}
		}
		
		strings.Sort();
		
		List<GameId> returnList = new List<GameId>();
		foreach (string nextString in strings)
			returnList.Add((GameId) Convert.ToInt16(nextString.Split('~')[1]));

		return returnList;
	}

	public static string GetMoneyString(int gameNumber)
	{
		return MoneyString[gameNumber];
	}

	public static int GetMinimumGameNumber(GameId id)
	{
		if ((int) id < 0)
			return 999;
		else
			return gameMetaData[(int) id].MinimumGameNumber;
	}
	
	public static bool GetIsActive(GameId id)
	{
		if ((int) id < 0)
			return false;
		else
			return gameMetaData[(int) id].Active;
	}

	public static int GetTotalGameCount()
	{
		// Counts the enum values except Unset, so 30 values give 29.
		return System.Enum.GetValues(typeof(GameId)).Length - 1;
	}
}
