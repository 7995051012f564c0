/*
 * On touch, asks Master to start the game named by gameName.
 */
using UnityEngine;

public class ButtonStartGame : MonoBehaviour {
	
	private Master master;
	public string gameName;
	
	
	
	void Start () {
		master = (Master)FindObjectOfType(typeof(Master));
	}
	
	
	
	public void OnGUITouch () {
		master.StartGame(gameName);
	}
}
