/*
 * A button that, when a touch begins, calls TriggerExpander on the scene's StopZone, found in
 * Start, and dips 0.03 units for half a second.
 */
using UnityEngine;
using System.Collections;

public class StopZoneButtonController : MonoBehaviour {
	private StopZone stopZone;
	/// <summary>
	/// Stays true while the button is down, so repeat touches are ignored until crUnPress lifts the
	/// button.
	/// </summary>
	private bool pressed;
	
	void Start () {
		stopZone = (StopZone)FindObjectOfType(typeof(StopZone));
		pressed = false;
	}
	
	public void OnTouch (Touch touch){
		if(!pressed && touch.phase == TouchPhase.Began){
			stopZone.TriggerExpander();
			Press();
		}
	
	}
	
	void Press (){
		pressed = true;
		
		Vector3 pos = transform.position;
		transform.position = new Vector3(pos.x, pos.y - 0.03f, pos.z);
		
		StartCoroutine(crUnPress());
	}
	
	IEnumerator crUnPress () {
		yield return new WaitForSeconds(0.5f);
		
		Vector3 pos = transform.position;
		transform.position = new Vector3(pos.x, pos.y + 0.03f, pos.z);
		
		pressed = false; 
	}
}
