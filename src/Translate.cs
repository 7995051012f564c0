/*
 * On Awake, replaces an attached TextMesh's text with its localized translation.
 */
using UnityEngine;

public class Translate : MonoBehaviour
{
	private void Awake ()
	{
		TextMesh mesh = GetComponent<TextMesh>();
		
		if (mesh != null)
		{
			string text = mesh.text.ToString();
			mesh.text = Localise.Translate(text);
		}
	}
}
