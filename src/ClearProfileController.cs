/*
 * A profile button that clears in two presses. The first press shows a localised "Clear ?" prompt
 * and opens a three-second window, and a second press inside that window asks Master to clear
 * profileNumber. When the window lapses, Update puts back the "Profile" label with the translated
 * profile name.
 */
using UnityEngine;

public class ClearProfileController : Button3D
{

    public string profileName;
    public int profileNumber;
    public TextMesh buttonText;

    bool confirm;
    float timeOut;

    string profileButtonName;
    string profileButtonNumber;
	string clearButtonName;
    string clearedButtonName;

    // Use this for initialization
    void Start()
    {
        profileButtonName = Localise.Translate("Profile");
        profileButtonNumber = Localise.Translate(profileName);
        clearButtonName = Localise.Translate("Clear");
        clearedButtonName = Localise.Translate("Cleared");
        buttonText.text = profileButtonName + "\n" + profileButtonNumber;


    }

    // Update is called once per frame
    void Update()
    {
        if (confirm)
        {
            if (Time.time >= timeOut + 3f)
            {
                confirm = false;
                buttonText.text = profileButtonName + "\n" + profileButtonNumber;
            }
        }
    }

    public override void DoSendMessage(string message)
    {
        // Once the window lapses, Update has reset confirm, so the next press counts as a first
        // press again.
        if (!confirm)
        {
            timeOut = Time.time;
            confirm = true;
            buttonText.text = "\n" + clearButtonName + "   ?";
        }
        else
        {
            // confirm is cleared here, so Update never restores the label and "Cleared" stays
            // shown.
            confirm = false;
            buttonText.text = "\n" + clearedButtonName;
            master.ClearProfile(profileNumber);
        }
    }
}
