using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Two bars grow over random durations, and each button press freezes one bar. The player wins only
/// if both bars stop inside the target fraction of their own duration.
/// </summary>
public class Axis : Game 
{
	// Scenery
	public GameObject floorColourChanger;
	
	// Red expander variables
	public GameObject redZoneMarkerStart;
	public GameObject redZoneMarkerEnd;
	public GameObject redExpander;
	
	private float redExpanderDuration;
	private float redStep;
	
	// Blue expander variables
	public GameObject blueZoneMarkerStart;
	public GameObject blueZoneMarkerEnd;
	public GameObject blueExpander;
	
	private float blueExpanderDuration;
	private float blueStep;
	
	// Other variables
	private float half;
	private float zoneStart;
	private float zoneEnd;
	private float animTime;
	private bool redIn;
	private bool blueIn;
	
	/// <summary>
	/// Full bar length. Half of it is the offset that keeps one end fixed while the bar grows.
	/// </summary>
	private float expanderBaseSize = 3.6f;
	
	/// <summary>
	/// Each duration is 3.5 s minus up to this amount, so between 2.5 and 3.5 s.
	/// </summary>
	private float maxRandomDifference = 1f;
	
	// Buttons
	public GameObject blueButtonGameObject;
	public GameObject redButtonGameObject;
	private PedestalButtonController redButton;
	private PedestalButtonController blueButton;
	
	// Game variables
	private float redAccuracy;
	private float blueAccuracy;
	
	// State machine
	private enum State
	{
		Start,
		Countdown,
		CountdownComplete,
		Running,
		RedStopped,
		BlueStopped,
		RedAndBlueStopped,
		End
	}
	private State state;

	private enum Button
	{
		red,
		blue,
		none
	}

	private static Dictionary<string, int> cx;
	
	// Standard Unity video functions
	void Start()
	{
		gameName = GameInfo.GameId.Axis;
		
		if (master!=null){
			master.InitialiseGame ();
		}
		
		InitialiseGame();
	}
	
	void Update()
	{
		switch(state)
		{
		case State.Start:			
			if (master!=null){
				master.ShowCountdown (gameObject);
			}

			
			// Countdown waits for the CountdownComplete message. The random pause and floor flash
			// then set CountdownComplete.
			state = State.Countdown;
			break;
			
		case State.Countdown:
			break;
			
		case State.CountdownComplete:
			PlayHit(sfx[2]);
			
			// Start the game
			redButton.canInteract = true;
			blueButton.canInteract = true;
			
			StartGameTimer();
			state = State.Running;
			break;
			
		case State.Running:
		case State.RedStopped:
		case State.BlueStopped:
			
			// animTime keeps running after one bar stops, but UpdateAnimation leaves a stopped bar
			// frozen.
			animTime += Time.deltaTime;
			
			UpdateAnimation();
			
			
			// Check for one button lost
			if((animTime >= redExpanderDuration && state!=State.RedStopped)
				||
				(animTime >= blueExpanderDuration && state!=State.BlueStopped))
			{
				state = State.End;
				StopSound();
				
				GameFailInstant();
			}
			break;
			
		// Set by the second press and resolved on the next frame.
		case State.RedAndBlueStopped:
			state = State.End;
			if(redIn && blueIn)
			{
				GameSuccess();
			}
			else
			{
				GameFail();
			}
			break;
		
		// End the game
		case State.End:
			break;
		}
	}
	
	public void CountdownComplete()
	{
		PlayBed(sfx[3]);
		StartWait();
	}
	
	public void StartWait()
	{
		// A random 0.5–2 s pause before the red flash, so the start cannot be timed from the
		// countdown.
		float waitTime = Random.Range(0.5f,2.0f);
		StartCoroutine(crStartWait (waitTime));
	}

	public IEnumerator crStartWait (float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		
		ChangeFloorColour("red");
		PlayHit(sfx[0]);
		StartCoroutine(crResetFloor(0.1f));
	}

	public IEnumerator crResetFloor (float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		
		ChangeFloorColour("white");
		state = State.CountdownComplete;
	}
	
	// Initialisation
	public void InitialiseGame()
	{
		ChangeFloorColour("white");
		
		// Initialise buttons
		redButton = (PedestalButtonController)redButtonGameObject.GetComponent(typeof(PedestalButtonController));
		redButton.BackLink(this, "HitRedButton");
		redButton.quickPressMode = false;
		redButton.canInteract = false;
		redButton.initialiseButton();
		
		blueButton = (PedestalButtonController)blueButtonGameObject.GetComponent(typeof(PedestalButtonController));
		blueButton.BackLink(this, "HitBlueButton");
		blueButton.quickPressMode = false;
		blueButton.canInteract = false;
		blueButton.initialiseButton();
		
		StartGameTimer();
		
		
		float r = Random.Range(0f,maxRandomDifference);
		float b = Random.Range(0f,maxRandomDifference);
		
		// level must be 1, 2 or 3. Any other value leaves the durations and zone unset.
		switch(level)
		{
			case 1: // Level one
				redExpanderDuration = 3.5f-r;
				blueExpanderDuration = 3.5f-b;
				// Zones are 80–92%, 80–90% and 80–87% of each bar's duration for levels 1 to 3.
				zoneStart = 0.8f; // 80% of the way through the animation time, then 20% of the way through the animation time
				zoneEnd = 0.92f;
				break;
			case 2: // Level two
				redExpanderDuration = 3.5f-r;
				blueExpanderDuration = 3.5f-b;
				zoneStart = 0.8f; // 80% of the way through the animation time, then 20% of the way through the animation time
				zoneEnd = 0.90f;
				break;
			case 3: // Level three
				redExpanderDuration = 3.5f-r;
				blueExpanderDuration = 3.5f-b;
				zoneStart = 0.8f; // 80% of the way through the animation time, then 20% of the way through the animation time
				zoneEnd = 0.87f;
				break;
		}
		
		GameReset();
	}
	
	// Set the increase steps
	private void SetExpanderParams()
	{		
		// calculate increase / decrese steps
		redStep = 1f / redExpanderDuration;
		blueStep = 1f / blueExpanderDuration;
		
		half = -(expanderBaseSize / 2f);
	}
	
	// Set the zone markers in the correct positions
	private void PlaceZoneMarkers()
	{
		// Calculate positions
		// red is up side and blue is on the right side
		// (calculated to match red expander position which faces back direction, same direction as expander position - under expanded)
		// remove starting point
		float rPos = expanderBaseSize * zoneStart - expanderBaseSize / 2f;
		float bPos = expanderBaseSize * zoneEnd - expanderBaseSize / 2f;
		
		redZoneMarkerStart.transform.position = new Vector3(0f, 0.612f, -rPos);
		redZoneMarkerEnd.transform.position = new Vector3(0f, 0.612f, -bPos);
		blueZoneMarkerStart.transform.position = new Vector3(rPos, 0.613f, 0f);
		blueZoneMarkerEnd.transform.position = new Vector3(bPos, 0.613f, 0f);
	}
	
	// Increases size
	private void UpdateAnimation()
	{
		// A stopped bar is no longer updated, so it stays at the length it had when pressed.
		if(state!=State.RedStopped && state!=State.RedAndBlueStopped)
		{
			redExpander.transform.localScale = new Vector3(0.11f, 1f, redStep*animTime);
			// The centre moves from 1.8 toward 0 by half the grown length, keeping the back end at
			// 1.8.
			redExpander.transform.localPosition = new Vector3(0.5f, 0.611f, 1.8f+half*(redStep*animTime));
		}
		
		if(state!=State.BlueStopped && state!=State.RedAndBlueStopped)
		{
			blueExpander.transform.localScale = new Vector3(0.11f, 1f, blueStep*animTime);
			blueExpander.transform.localPosition = new Vector3(-1.8f-half*(blueStep*animTime), 0.612f, 1.3f);
		}
	}
	
	// Checks if the red button was pressed (from PedestalButtonController)
	public void HitRedButton()
	{
		// Accepted only while red is still growing. If blue has already stopped, this is the
		// second press and ends the round.
		if(state == State.Running || state == State.BlueStopped)
		{
			if(state != State.Running)
			{
				state = State.RedAndBlueStopped;
				StopSound();
			}
			else
			{
				state = State.RedStopped;
			}

			CheckInZone(Button.red);
		}
	}
	
	// Checks if the blue button was pressed (from PedestalButtonController)
	public void HitBlueButton()
	{
		if(state == State.Running || state == State.RedStopped)
		{
			if(state != State.Running)
			{
				state = State.RedAndBlueStopped;
				StopSound();
			}
			else
			{
				state = State.BlueStopped;
			}
			CheckInZone(Button.blue);
		}
	}
	
	// Checks the current state and changes accordingly
	private void CheckInZone(Button pressedButton)
	{
		// Red button was pressed
		if(pressedButton == Button.red)
		{	
			PlayHit(sfx[1]);
			// Checking for redIn
			redIn = animTime >= zoneStart*redExpanderDuration && animTime <= zoneEnd*redExpanderDuration;
			
			// If the button was pressed within the given timeframe
			if(redIn)
			{
				// Calculate the accuracy
				float halfZone = (zoneEnd*redExpanderDuration - zoneStart*redExpanderDuration) / 2f;
				float middle = (zoneEnd*redExpanderDuration + zoneStart*redExpanderDuration) / 2f;
				float difference = Mathf.Abs(middle - animTime);
				
				redAccuracy = master.ToPercent(halfZone, Mathf.Abs(halfZone - difference));
			}
		}
		
		// Blue button was pressed
		if(pressedButton == Button.blue)
		{
			PlayHit(sfx[1]);
			// Checking for blueIn
			blueIn = animTime >= zoneStart*blueExpanderDuration && animTime <= zoneEnd*blueExpanderDuration;
			
			// If the button was pressed within the given timeframe
			if(blueIn)
			{
				// Calculate the accuracy
				float halfZone = (zoneEnd*blueExpanderDuration - zoneStart*blueExpanderDuration) / 2f;
				float middle = (zoneEnd*blueExpanderDuration + zoneStart*blueExpanderDuration) / 2f;
				float difference = Mathf.Abs(middle - animTime);
				
				blueAccuracy = master.ToPercent(halfZone, Mathf.Abs(halfZone - difference));
			}
		}
		
		// If in both zones calculate end accuracy and end the game successfully
		if(redIn && blueIn)
		{
			SetAccuracy((redAccuracy + blueAccuracy) / 2f);
		}
	}
	
	// Standard Game functions
	private void GameReset()
	{
		// Reset variables
		animTime = 0f;
		
		// Initialise zone markers and expander duration and increase / decrease step(s)
		SetExpanderParams();
		
		// Set the zone and end marker game objects in the correct positions
		PlaceZoneMarkers();

		// Update the expander in the right position
		UpdateAnimation();
	}
	
	private void ChangeFloorColour(string color)
	{	
		// Names outside the four cases keep the changer's active state and set white with full
		// alpha.
		Color col = new Color(1f, 1f, 1f, 1f);
		
		switch(color)
		{
			case "white":
				floorColourChanger.SetActive (false);
				col = new Color(1f, 1f, 1f, 0f);
				break;
			case "blue":
				floorColourChanger.SetActive (true);
				col = new Color(0f, 0.5f, 1f, 0f);
				break;
			case "green":
				floorColourChanger.SetActive (true);
				col = new Color(0f, 1f, 0f, 0f);
				break;
			case "red":
				floorColourChanger.SetActive (true);
				col = new Color(1f, 0f, 0f, 0f);
				break;
		}
		
		floorColourChanger.renderer.material.SetColor("_Emission", col);
	}
	
	private void GameSuccess()
	{
		// Results show after 2 s, while a timeout fails with no delay.
		StartCoroutine(crGameSuccess(2f));
	}
	
	private IEnumerator crGameSuccess(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		HideMarkers();
		PedestalColour("green");
			
		EndGame(true, 0f);
	}
	
	private void GameFail()
	{
		StartCoroutine(crGameFail(2f));		
	}
	
	private void GameFailInstant()
	{
		StartCoroutine(crGameFail(0f));		
	}
	
	private IEnumerator crGameFail(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		HideMarkers();
		PedestalColour("red");
			
		EndGame(false, 0f);
	}
	
	private void HideMarkers()
	{
		redZoneMarkerStart.renderer.enabled = false;
		redZoneMarkerEnd.renderer.enabled = false;
		redExpander.renderer.enabled = false;
		
		blueZoneMarkerStart.renderer.enabled = false;
		blueZoneMarkerEnd.renderer.enabled = false;
		blueExpander.renderer.enabled = false;
	}

}
