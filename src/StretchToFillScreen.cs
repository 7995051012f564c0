/*
 * Holds a scaleHeight flag that defaults to true; Awake does nothing.
 */
using UnityEngine;

public class StretchToFillScreen : MonoBehaviour
{
	public bool scaleHeight = true;
	
	private void Awake ()
	{
		
	}
}
