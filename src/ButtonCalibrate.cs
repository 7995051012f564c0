/*
 * Asks Master to calibrate when its GUI element is touched.
 */
using UnityEngine;

public class ButtonCalibrate : MonoBehaviour {
	
	private Master master;

	void Start () {
		master = (Master)FindObjectOfType(typeof(Master));
	}
	
	public void OnGUITouch () {
		master.DoCalibrate();				
	}
}
