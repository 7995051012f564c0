/*
 * Builds a seven-row money ladder under this object at scene start, taking the current game number
 * once from the Master's game state. Example with game 3: rows 0 and 1 get onState textures, row 2
 * nextState, and rows 3 to 6 offState, each row 0.5 units above the previous.
 */
using UnityEngine;

public class MoneyLadderController : MonoBehaviour {

	public Master master;

	public GameObject moneyRowPrefab;

	// eligbility
	public Texture[] onState; // what has been won
	public Texture[] offState; // what has not yet been won
	public Texture[] nextState; // the next game to win

	int currentGame;
	
	void Start () {
		master = (Master) FindObjectOfType(typeof(Master));
		currentGame = master.gameState.currentGameNumber;
		UpdateDisplay();
	}

	void UpdateDisplay() {
		float gap = 0.5f;

		for (int c = 0 ; c < 7 ; c++) {

			GameObject go = (GameObject) Instantiate(moneyRowPrefab, (this.gameObject.transform.position + (Vector3.up * gap * c)), this.gameObject.transform.localRotation);
			go.transform.parent = this.gameObject.transform;

			if (c == currentGame - 1) {
				go.renderer.material.mainTexture = nextState[c];
			} else {
				if (c < currentGame - 1) {
					go.renderer.material.mainTexture = onState[c];
				} else {
					go.renderer.material.mainTexture = offState[c];
				}
			}
		}
	}
}
