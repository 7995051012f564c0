using UnityEngine;

/// <summary>
/// One of Eliminate's 45 buttons. A touch during play presses it and calls Eliminate.ButtonPressed
/// once; it stays down until Eliminate sends UnPress. The colours come from Eliminate's buttonMat
/// and lightCol (0 white when pressed, 1 red when up, 2 green on a win).
/// </summary>
public class EliminateButtonController : MonoBehaviour {
	
	private Eliminate eliminate;
	private bool pressed;
	
	private float animDistance = 0.03f;
	
	void Start () {
		eliminate = (Eliminate)FindObjectOfType(typeof(Eliminate));
	}
	
	public void OnTouch (Touch touch){
		if(!pressed && touch.phase == TouchPhase.Began && eliminate.running){
			eliminate.ButtonPressed();
			Press();
		}
	}
	
	void Press () {
		pressed = true;
		
		Vector3 pos = transform.position;
		transform.position = new Vector3(pos.x, pos.y - animDistance, pos.z);
		
		SetColour(0);
	}
	
	public void UnPress () {
		if(pressed){
			Vector3 pos = transform.position;
			transform.position = new Vector3(pos.x, pos.y + animDistance, pos.z);
		}
		pressed = false;
		
		SetColour(1);
	}
	
	public void LightGreen () {
		SetColour(2);
	}
	
	void SetColour (int colour) {
		// Eliminate unpresses its buttons from its own Start, which may come before this one's.
		if(eliminate == null) eliminate = (Eliminate)FindObjectOfType(typeof(Eliminate));
		
		if(renderer != null && eliminate.buttonMat != null && colour < eliminate.buttonMat.Length)
			renderer.material = eliminate.buttonMat[colour];
		
		Light buttonLight = (Light)GetComponent(typeof(Light));
		if(buttonLight != null && eliminate.lightCol != null && colour < eliminate.lightCol.Length)
			buttonLight.color = eliminate.lightCol[colour];
	}
}
