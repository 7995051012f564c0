/*
 * Collects an email address on a screen with three buttons: 1 is the sales button, 2 opens the
 * touch keyboard, and 3 stores the address and shows a thank-you message. ButtonPressed gates them
 * through buttonCanPress, which is set again after a sales press, a finished keyboard entry or a
 * finish with no address. Addresses are kept in PlayerPrefs under keys eMail0 to eMail4, and on
 * wake the last filled key is displayed.
 */
using UnityEngine;
using System.Collections;

public class EnterEMailAddress : MonoBehaviour
{
	public GameObject eMailAddress;
	public GameObject buttons;
	public GameObject thankyou;
	public TouchScreenKeyboard keyboard;
	
	public Master master;
	
	bool enteringAddress;
	bool buttonCanPress;
	int maxEMailAddresses;
	string eMail;
	
    // Use this for initialization
    void Awake ()
    {
		master = (Master)FindObjectOfType(typeof(Master));
		maxEMailAddresses = 5;
		ShowLatestAddress();
		
		buttonCanPress = true;
    }
	
	void Update()
	{
		if(enteringAddress)
		{
			HandleKeyboard();
		}
	}
	
	void SalesButtonPressed()
	{
		buttonCanPress = true;
		Debug.Log("sales");
	}
	
	void FinishedEntering()
	{
		if(string.IsNullOrEmpty(eMail))
		{
			buttonCanPress = true;
			return;
		}
			
		buttons.SetActive(false);
		thankyou.SetActive(true);
		StoreAddress();
	}
	
	void StoreAddress()
	{
		// Writes to the first free slot and stops early if the address is already stored. When all
		// five slots are full and none match, it overwrites the last slot, eMail4.
		for(int i = 0; i < maxEMailAddresses; i ++)
		{
			//if a key exists
			if(PlayerPrefs.HasKey("eMail" + i))
			{
				// if this mail address already exists
				if(PlayerPrefs.GetString("eMail" + i) == eMail)
				{
					break;
				}
				if(i == maxEMailAddresses-1)
				{
					PlayerPrefs.SetString("eMail" + i, eMail);
				}
			}else{
				// store this key and mail address
				PlayerPrefs.SetString("eMail" + i, eMail);
				break;
			}
		}
	}
	
	void ShowLatestAddress()
	{
		// Stops at the first missing key, so eMail holds the highest address in an unbroken run of
		// keys, or stays null when eMail0 is absent.
		for(int i = 0; i < maxEMailAddresses; i ++)
		{
			//if a key exists
			if(PlayerPrefs.HasKey("eMail" + i))
			{
				eMail = PlayerPrefs.GetString("eMail" + i);
			}else{
				break;
			}
		}
		eMailAddress.gameObject.GetComponent<TextMesh>().text = eMail;
	}
	
	void EnterAddress()
	{
		RequestInput();
		enteringAddress = true;
    }
	
    void RequestInput()
    {
		master.FreeKeyboardRotation();
		// Forget the last, finished keyboard so the wait below is not read as a new entry.
		keyboard = null;
		StartCoroutine(crRequestInput());
    }

    IEnumerator crRequestInput()
    {
        // The keyboard opens after 0.25 seconds; until then HandleKeyboard sees null and does
        // nothing.
        yield return new WaitForSeconds(0.25f);
        keyboard = TouchScreenKeyboard.Open("", TouchScreenKeyboardType.EmailAddress, false, false, false);
    }
	
	void HandleKeyboard()
    {
        if (keyboard != null)
        {
            if (keyboard.done)
            {
				enteringAddress = false;
				master.LockKeyboardRotation();
				eMailAddress.gameObject.GetComponent<TextMesh>().text = keyboard.text;
                
                eMail = keyboard.text;
				buttonCanPress = true;
            }
		}
    }
	
	public void ButtonPressed(int buttonNo)
    {
		if(buttonCanPress)
		{
			buttonCanPress = false;
			if(buttonNo == 1)
			{
				SalesButtonPressed();
			}else if(buttonNo == 2)
			{
				EnterAddress();
			}else if(buttonNo == 3)
			{
				FinishedEntering();
			}
		}
	}
}
