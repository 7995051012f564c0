/*
 * A pedestal button that sends its message string to the linked Game on a touch's first frame. It
 * dips 0.03 units and rises again after unpressSpeed seconds. BackLink must supply the game and
 * message before the first touch.
 */
using UnityEngine;
using System.Collections;

public class PedestalButtonController : MonoBehaviour {
	
	private Game game;
	private string message;
	private bool pressed;
	private float unpressSpeed;
	
	public bool quickPressMode;
	
	public bool canInteract = true;

	private float animDistance = 0.03f;

	void Start () {
		pressed = false;
		// Start forces normal mode, so quick presses need quickPressMode set afterwards and
		// initialiseButton called again.
		quickPressMode = false;
		
		initialiseButton();
	}
	
	public void initialiseButton (){
		if(quickPressMode){
			unpressSpeed = 0f;
		}else{
			unpressSpeed = 0.05f;	
		}
	}
	
	public void OnTouch (Touch touch){
		// In quick mode a press is not blocked while the button is down. Each press queues its own
		// raise by the same distance, so the button is back at its height once all raises have
		// run.
		if(!pressed || quickPressMode ){
				if (canInteract && touch.phase == TouchPhase.Began) {
				game.SendMessage(message);
				Press();
			}
		}
	}
	
	public void BackLink (Game passedGame, string passedMessage) {
		game = passedGame;
		message = passedMessage;
	}
	
	void Press (){
		pressed = true;
		
		Vector3 pos = transform.position;
		transform.position = new Vector3(pos.x, pos.y - animDistance, pos.z);
		
		StartCoroutine(crUnPress());
	}
	
	IEnumerator crUnPress () {
		yield return new WaitForSeconds(unpressSpeed);
		
		Vector3 pos = transform.position;
		transform.position = new Vector3(pos.x, pos.y + animDistance, pos.z);
		
		pressed = false; 
	}
}
