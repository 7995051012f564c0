/*
 * Forwards a touch to the scene's EnterEMailAddress, passing this button's number.
 */
using UnityEngine;

public class EnterEMailAddButton : MonoBehaviour
{

	public int buttonNo;
	EnterEMailAddress master;

	// Use this for initialization
	void Start ()
    {	
		master = (EnterEMailAddress)FindObjectOfType(typeof(EnterEMailAddress));
    }
	
	public void OnTouch()
	{
		master.ButtonPressed(buttonNo);
	}
}
