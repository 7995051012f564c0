/*
 * A 3D button that asks Master to calibrate when pressed, shows the localised "Done" label, and
 * lets Update switch back to the "Calibrate" label three seconds later.
 */
using UnityEngine;

public class CalibrateButtonController : Button3D
{
	
	public TextMesh buttonText;
	
	bool confirm;
	float timeOut;
	
	string calibrateText;
	string doneText;
	
	// Use this for initialization
	void Start () 
	{

		calibrateText = Localise.Translate("Calibrate");
		doneText = Localise.Translate("Done");
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(confirm)
		{
			if(Time.time >= timeOut + 3f)
			{
				confirm = false;
				buttonText.text = calibrateText;
			}
		}
	}

    public override void DoSendMessage(string message)
    {
        // Update compares Time.time against this press time plus 3 seconds, so a new press
        // restarts the window.
        timeOut = Time.time;
        confirm = true;
        buttonText.text = doneText;
        master.DoCalibrate();
    }

}
