using UnityEngine;

/// <summary>
/// Sends message to gameController on touch; with no controller linked the touch does nothing.
/// </summary>
public class ButtonTakeStep : MonoBehaviour {
	
	public string message;
	public GameObject gameController;
	
	private GUITexture gui;
	
	void Start () {
		gui = (GUITexture)GetComponent(typeof(GUITexture));
		
		//fix for high res displays:
		if(Screen.width * Screen.height == 614400 /* pixel count of a high-res display */){
			gui.pixelInset = new Rect(gui.pixelInset.x*2,gui.pixelInset.y*2,gui.pixelInset.width*2,gui.pixelInset.height*2);;
		}

	}
	
	
	
	public void OnGUITouch () {
		if(gameController != null){
			gameController.SendMessage(message);
		}
		
	}
}
