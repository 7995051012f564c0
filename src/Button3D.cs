/*
 * A 3D menu button that reacts to a touch ending inside its allowed zone. It plays a short press
 * animation, then either loads a level or forwards a message to Master. Press records the rest
 * position and starts a ping-pong fade and move. crUnPress waits 0.15 s, then either loads the
 * level, storing gameId for practice when it is set, or resets the tweens and sends the message.
 * pressed blocks repeat presses until the message path clears it.
 */
using UnityEngine;
using System.Collections;

public class Button3D : MonoBehaviour {
	
	public Master master;
	public bool pressed = false;
	private Vector3 startPos;
	public bool messageIsLevelName;
	public string message;
	public float maskBottom;
	public Texture offState;
	public bool disabled;
	public bool inZone = true;
	public GameInfo.GameId gameId = GameInfo.GameId.Unset;
	
	// Use this for initialization
	void Awake () {
		master = (Master)FindObjectOfType(typeof(Master));
		pressed = false;
	}
	
	public void OnTouch(Touch touch) {


		// A nonzero maskBottom accepts only touches below that screen y. When it is zero, inZone
		// keeps its last value.
		if (maskBottom !=0){
			inZone = touch.position.y < maskBottom;
		}

		
		if(!disabled && !pressed && gameObject.activeSelf && inZone){ // the button shouldn't be pressed already if we've been invoked
			
			// Alpha must be exactly 1, so a button partly faded by a tween or greyed to 0.2
			// ignores touches.
			if(gameObject.renderer.material.color.a == 1.0f &&(touch.phase == TouchPhase.Ended)){ // don't do anything if the button is faded out
				Press();
				
			}
		}
	}
	
	public void Press () {
		
		startPos = gameObject.transform.localPosition;
		
		pressed = true;
		
		//do animation, with case to finish button press:
		iTween.stop(gameObject);
		
		Vector3 downPos = startPos + Vector3.forward*10.0f;
		
		iTween.fadeTo(gameObject, 0.15f, 0.0f, 0.7f, iTween.EasingType.easeInSine, iTween.LoopType.pingPong);
		iTween.moveTo(gameObject, 0.15f, 0.0f, downPos, iTween.EasingType.easeInOutSine, iTween.LoopType.pingPong);
		
		StartCoroutine(crUnPress());
		
	}
	
	IEnumerator crUnPress() {
		
		// Matches the 0.15 s press tween, so the action follows the downward half of the
		// animation.
		yield return new WaitForSeconds(0.15f);
		
	
		if(messageIsLevelName){
			if (gameId != GameInfo.GameId.Unset){
				master.gameState.practiceGameId = gameId;
				
			}
			// pressed is not cleared on this path, so the button stays locked while the level
			// loads.
			master.LoadLevel(message);
		}else{
            pressed = false;
            UntweenChildren(gameObject);
		    DoSendMessage(message);
		}
			
	}
	
	/// <summary>
	/// Virtual, so subclasses can change where the message goes.
	/// </summary>
	public virtual void DoSendMessage(string message){

        master.SendMessage(message);
	}
	
	
	/// <summary>
	/// Stops the ping-pong tweens and snaps the button back to full alpha at startPos; its direct
	/// children are restored to full alpha.
	/// </summary>
	protected void UntweenChildren (GameObject parent) {
		
		iTween.stop(parent);
		iTween.fadeTo(parent, 0.0f, 0.0f, 1.0f);
		iTween.moveTo(parent, 0.0f, 0.0f, startPos);
			
		for (int i = 0; i < parent.transform.childCount; i++){	
			GameObject child = parent.transform.GetChild(i).gameObject;
			
			iTween.stop(child);
			iTween.fadeTo(child, 0.0f, 0.0f, 1.0f);
		}

	}
	
	public void StateOff(){
		if(offState != null){
			gameObject.renderer.material.mainTexture = offState;
		}
		disabled = true;
	}
    public void StateGrey(){
        gameObject.renderer.material.color = new Color(1,1,1,0.2f);
        disabled = true;
    }
	public void StateAlt(){
		if(offState != null){
			gameObject.renderer.material.mainTexture = offState;
		}
	}
}
