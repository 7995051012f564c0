/*
 * Initialises the game on start, and on touch switches the floor controller to floorMode.
 */
using UnityEngine;

public class ButtonFloorMode : MonoBehaviour {
	
	private Master master;
	public int floorMode;
		
		
	void Start () {
		master = (Master)FindObjectOfType(typeof(Master));
		master.InitialiseGame();
	}
	
	
	
	public void OnGUITouch () {
		master.floorController.switchMode(floorMode);
	}
}
