/*
 * Shows Master's feedback string in a GUI box for five seconds after it last changed, then clears
 * it on Master. Android and doubleRes screens use wider margins.
 */
using UnityEngine;

public class FeedbackGUI : MonoBehaviour
{
	public Master master;
	
	public Font font;
	
	string currentMessage;
	float changeTime;
	
	void Start()
	{
		master = (Master)FindObjectOfType(typeof(Master));
	}
	
	void OnGUI () 
	{
		// changeTime restarts whenever the text differs from the last text seen here.
		if(currentMessage != master.feedback)
		{
			currentMessage = master.feedback;
			changeTime = Time.time;
		}
		if(master.feedback != null && master.feedback != string.Empty && Time.time < changeTime + 5f)
		{
			GUI.skin.font = font;
			if(Application.platform == RuntimePlatform.Android || master.doubleRes)
			{
				GUI.Box(new Rect(140,10,master.screenBounds.x-280,40), master.feedback);
			}else{
				GUI.Box(new Rect(70,10,master.screenBounds.x-80,40), master.feedback);
			}
		}else{
			master.feedback = string.Empty;
		}
	}
	
}
