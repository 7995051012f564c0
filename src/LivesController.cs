using UnityEngine;

/// <summary>
/// Simply functionality on the cube to handle display of the lives remaining like a mugshot on the front of the cube.
/// </summary>
public class LivesController : MonoBehaviour
{
	/// <summary>
	/// Clamps to 0 through 9 because only those textures are loaded from Resources under lives/.
	/// </summary>
	public void DisplayNumber(int number)
	{
		if(number < 0)
		{
			number = 0;
		}
		
		if(number > 9)
		{
			number = 9;
		}

		base.renderer.material.mainTexture = (Texture)Resources.Load("lives/" + number);
	}
}
