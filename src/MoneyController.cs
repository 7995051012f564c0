/*
 * Clamps a number to 0–7 and shows the matching "money" texture, numbered one to eight.
 */
using UnityEngine;

public class MoneyController : MonoBehaviour {

	public void DisplayNumber(int number) {
		if (number < 0) { number = 0; }
		if (number > 7) { number = 7; }

		renderer.material.mainTexture = (Texture) Resources.Load("money/" + (number + 1));
	}
}
