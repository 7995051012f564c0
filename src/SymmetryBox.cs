/*
 * A touchable box that starts hidden and toggles its renderer on each completed touch. The
 * HandleTouchState override moves objectTouchState from TouchStarted to Touched and from
 * TouchEnded to Untouched. When messagesActive is set, it sends messages[0] at the start of a
 * touch and messages[1] with the new visibility at the end.
 */
using UnityEngine;

public class SymmetryBox : ObjectTouch {
	
	public bool boxOn;
	public bool canInteract;
	
	void Awake () {
		boxOn = false;
		transform.renderer.enabled = false;
		canInteract = true;
	}
		
	override public void HandleTouchState () {
		if (canInteract) {
			switch (objectTouchState) {
				case TouchState.TouchStarted:
					if(messagesActive){
						game.SendMessage(messages[0]);
						
					}
					objectTouchState = TouchState.Touched;
					break;
				case TouchState.Touched:
					break;
				case TouchState.TouchEnded:
					boxOn = !boxOn;
					transform.renderer.enabled = boxOn;
					if(messagesActive){
						game.SendMessage(messages[1], boxOn);
						
					}
					objectTouchState = TouchState.Untouched;
					break;
				case TouchState.Untouched:
					break;
			}
		}
    }
}
