using System;
using UnityEngine;

public class StarsController : MonoBehaviour
{
	public GameObject[] stars;
	public Texture[] textures;
	
	/// <summary>
	/// starScore counts half stars: each star covers two points. With 3, star one is full, star two
	/// is half, star three is hidden.
	/// </summary>
	public void DisplayStars (int starScore)
	{
		int display = 0;
		
		foreach(GameObject go in stars)
		{
			// We are showing the stars now
			go.renderer.enabled = true;
			
			// display is the upper point of the current star: 2, 4, 6.
			display += 2;
			
			// Fill up full stars
			go.renderer.material.mainTexture = textures[0];
			
			// Hide stars not reached
			if ((display - 1) > starScore)
			{
				go.renderer.enabled = false;
			}
			
			// Half star
			if ((display - 1) == starScore)
			{
				go.renderer.material.mainTexture = textures[1];;
			}
		}
	}
}
