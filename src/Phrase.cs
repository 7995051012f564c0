using UnityEngine;

// basic hook for any on screen returnables
public class Phrase  {
	public string[] languages = new string[3];

	public Phrase(string english, string italian, string spanish) {
		// Index order is English 0, Italian 1, Spanish 2.
		languages[0] = english;
		languages[1] = italian;
		languages[2] = spanish;
	}
}
