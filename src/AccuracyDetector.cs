using UnityEngine;

/// <summary>
/// Set on a game through Game.accuracyDetector; keeps the game it is linked to.
/// </summary>
public class AccuracyDetector : MonoBehaviour {
	
	public GameObject game;
	
	public void BackLink (GameObject passedGame) {
		game = passedGame;
	}
}
