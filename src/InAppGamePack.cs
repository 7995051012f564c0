using UnityEngine;

/// <summary>
/// In app game pack is used to group Apple's product items together so they apply onto the games available on this device
/// </summary>
public class InAppGamePack
{
	public InAppGamePack(string packId, GameInfo.GameId[] gameIds)
	{
		this.appStoreProductId = packId;		
		this.games = gameIds;
	}
	
	// This is the unique ID for the product for Apple's App Store, e.g. com.ixvizo.thecube.gamepack1
	// An in-app product list is also configured in iTunes Connect
	
	public string appStoreProductId {get;set;}
	
	// Array of games that this product will unlock

	public GameInfo.GameId[] games {get;set;}
		
	/// <summary>
	/// A stored PlayerPrefs value of 1 under the lowercased product id unlocks the pack's games;
	/// any other value, including a missing key, which reads as 0, locks them again.
	/// </summary>
	public void CheckIsPurchasedAndActivate()
	{
		int i = PlayerPrefs.GetInt(appStoreProductId.ToLower());
		
		if(i == 1)
		{
			foreach(GameInfo.GameId thisGame in games)
			{
				GameInfo.ActivateGame(thisGame, true);
			}
		}		
		else
		{
			foreach(GameInfo.GameId thisGame in games)
			{
				GameInfo.ActivateGame(thisGame, false);
			}
		}
	}
}
