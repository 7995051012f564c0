/*
 * Fills the attached TextMesh with a text asset, wrapped to lineLength. When no asset is assigned,
 * it is loaded from Resources by path.
 */
using System;
using UnityEngine;

public class TextResourceController : MonoBehaviour
{
	public string resouceLocation;
	public TextAsset copy;
	public int lineLength;
	public bool singleSpace;
	private TextMesh mesh;
	
	private void Awake ()
	{
		mesh = (TextMesh) GetComponent(typeof(TextMesh));

		if (copy == null)
		{
			copy = (TextAsset) Resources.Load(resouceLocation);
		}
		
		if (copy != null && mesh != null)
		{
			mesh.text = LineWrap(copy.text, lineLength);
		}
	}
	
	private string LineWrap(string toTrunc, int chars)
	{
		string output = string.Empty;

		// Each pass breaks at the last space at or before index chars, or cuts hard at chars if
		// there is none. With chars 10, "hello there world" yields hello, there and world on
		// separate lines.
		while (toTrunc.Length > (chars))
		{
			int i = chars;
			
			while (toTrunc.ToCharArray()[i] != ' ' && i > 0)
			{
				i--;
			}
			
			if (i == 0)
			{
				i = chars;
			}
			
			string br = toTrunc.Substring(0, i);
			
			// A newline inside the chunk ends the line there instead. Unless singleSpace is set,
			// an extra newline keeps the blank line.
			if (br.Contains("\n"))
			{
				i = br.IndexOf("\n");
				br = toTrunc.Substring(0, i) + ((!singleSpace) ? "\n" : string.Empty);
			}
			
			output += br + "\n";
			
			toTrunc = toTrunc.Substring(i, toTrunc.Length - i)
				.TrimStart(' ')
				.TrimStart('\n');
		}
		
		output += toTrunc;
		
		return output;
	}
}
