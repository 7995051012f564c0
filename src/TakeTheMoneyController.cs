using UnityEngine;

public class TakeTheMoneyController : Game
{
	public GameObject lives;
	public GameObject money;
	
	private void Start ()
	{
		// The money shown is two below the current game number.
		int level = master.gameState.currentGameNumber - 2;
		
		// Due to shift in challenge order, you need to display the same as when you win this game
		if (master.gameState.currentGameNumber == 7 && master.gameState.lastGameWasWon)
		{
			// Game 7 reached by a win shows 6, matching the win screen.
			level = 6;
		}
		
		// Display money
		if (money != null)
		{
			MoneyController mc = (MoneyController) money.GetComponent(typeof(MoneyController));
			mc.DisplayNumber(level);
		}
		
		// Display lives
		if (lives != null)
		{
			LivesController lc = (LivesController) lives.GetComponent(typeof(LivesController)); 
			lc.DisplayNumber(master.gameState.lives);
		}

		PlayBed(sfx[0]);
	}
}
