/*
 * Toggles sound from a 3D button and labels it with localized text, such as Sound: On.
 */
using UnityEngine;

public class SoundButtonController : Button3D
{
	public TextMesh buttonText;
    private bool soundOn = false;
	private string soundText;
	private string onText;
	private string offText;
	
	private void Start ()
	{
		soundText = Localise.Translate("Sound");
		onText = Localise.Translate("On");
		offText = Localise.Translate("Off");
		
		// Without a Master, the label starts as on.
		if (master != null)
		{
			soundOn = master.soundOn;
		}
		else
		{
			soundOn = true;
		}
		
		UpdateButtonText();
	}
	
	/// <summary>
	/// The message is ignored. Each press flips the local flag, relabels the button, then has
	/// Master switch its own sound state.
	/// </summary>
	public override void DoSendMessage(string message)
	{
		if (soundOn)
		{
			soundOn = false;
		}
		else
		{
			soundOn = true;
		}
		
		UpdateButtonText();
		master.DoSoundSwitch();
	}
	
	private void UpdateButtonText ()
	{
		buttonText.text = soundText + ": " + ( (soundOn) ? onText : offText);
	}
}
