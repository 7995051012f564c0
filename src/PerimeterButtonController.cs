/*
 * A button that, on a touch's first frame, calls TriggerTime on the scene's Perimeter, found in
 * Start, and dips 0.03 units for half a second.
 */
using UnityEngine;
using System.Collections;

public class PerimeterButtonController : MonoBehaviour {
	private Perimeter perimeter;
	/// <summary>
	/// Stays true while the button is down, so touches are ignored until crUnPress raises the
	/// button again.
	/// </summary>
	private bool pressed;
	
	void Start () {
		perimeter = (Perimeter)FindObjectOfType(typeof(Perimeter));
		pressed = false;
	}
	
	public void OnTouch (Touch touch){
		if(!pressed && touch.phase == TouchPhase.Began){
			perimeter.TriggerTime();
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
