/*
 * On touch, sets Master's skill level to this button's skillLevel.
 */
using UnityEngine;

public class ButtonSetLevel : MonoBehaviour {
	
	private Master master;
	public int skillLevel;
	
	
	
	void Start () {
		master = (Master)FindObjectOfType(typeof(Master));
	}
	
	
	
	public void OnGUITouch () {
		master.SetSkillLevel(skillLevel);
	}
}
