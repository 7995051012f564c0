/*
 * A button that, when a touch begins, calls TriggerReact on the scene's Reaction, found in Start,
 * and dips 0.03 units for 0.3 seconds.
 */
using UnityEngine;
using System.Collections;

public class ReactionButtonController : MonoBehaviour {
	
	private Reaction reaction;
	/// <summary>
	/// Blocks repeat triggers until the coroutine lifts the button, which allows at most one
	/// reaction per 0.3 seconds.
	/// </summary>
	private bool pressed;
	
	void Start () {
		reaction = (Reaction)FindObjectOfType(typeof(Reaction));
		pressed = false;
	}
	
	public void OnTouch (Touch touch){
		if(!pressed && touch.phase == TouchPhase.Began){
			reaction.TriggerReact();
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
		yield return new WaitForSeconds(0.3f);
		
		Vector3 pos = transform.position;
		transform.position = new Vector3(pos.x, pos.y + 0.03f, pos.z);
		
		pressed = false; 
	}
}
