/*
 * Plays the first sfx clip as a bed, then after four seconds loads the level named for the stored
 * game id.
 */
using System.Collections;
using UnityEngine;

public class SimplifySplashController : Game
{	
	private void Start ()
	{
		PlayBed(sfx[0]);
		StartCoroutine(crLoadLevel());
	}
	
	private IEnumerator crLoadLevel ()
	{
		yield return new WaitForSeconds(4.0f);
		master.LoadLevel(GameInfo.GetLevelNameString( (GameInfo.GameId) master.gameState.gameId));
	}
}
