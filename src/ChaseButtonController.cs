using UnityEngine;

/// <summary>
/// One of Chase's nine buttons. Every touch during play goes to Chase.ButtonPressed, which decides
/// whether it was the lit one; the colours come from Chase's buttonMat and lightCol (0 white,
/// 1 red, 2 green).
/// </summary>
public class ChaseButtonController : MonoBehaviour {
	
	private Chase chase;
	
	void Start () {
		chase = (Chase)FindObjectOfType(typeof(Chase));
	}
	
	public void OnTouch (Touch touch){
		// Touches before the countdown ends or after the game is over are ignored.
		if(touch.phase == TouchPhase.Began && chase.running){
			chase.ButtonPressed(gameObject);
		}
	}
	
	public void ResetButton () {
		SetColour(0);
	}
	
	public void ButtonWhite () {
		SetColour(0);
	}
	
	public void ButtonRed () {
		SetColour(1);
	}
	
	public void ButtonGreen () {
		SetColour(2);
	}
	
	void SetColour (int colour) {
		// Chase resets its buttons from its own Start, which may come before this one's.
		if(chase == null) chase = (Chase)FindObjectOfType(typeof(Chase));
		
		if(renderer != null && chase.buttonMat != null && colour < chase.buttonMat.Length)
			renderer.material = chase.buttonMat[colour];
		
		Light buttonLight = (Light)GetComponent(typeof(Light));
		if(buttonLight != null && chase.lightCol != null && colour < chase.lightCol.Length)
			buttonLight.color = chase.lightCol[colour];
	}
}
