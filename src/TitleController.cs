/*
 * Swaps this object's texture for the Resources image at titles/ followed by the game's level
 * name.
 */
using UnityEngine;

public class TitleController : MonoBehaviour
{	
	public Texture[] titles;
	
	public void UpdateGameName (GameInfo.GameId gameId)
	{
		// Apply game title to gameobject
		renderer.material.mainTexture = (Texture) Resources.Load("titles/" + GameInfo.GetLevelNameString(gameId));
	}
}
