/*
 * Runs a reaction-time round. After the countdown, a random 4 to 7 s wait turns the floor red and
 * starts the clock, and a press stops it. The press is judged two seconds later against a level
 * tolerance, with the measured time shown beside the margin. Pressing during the wait fails at
 * once, and not pressing within tolerance plus 5 s fails by timeout. canTrigger allows one
 * decisive press per round, and doUpdate halts further updates once an outcome is reached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Reaction : Game {
	// Public references
	public GameObject	clockDisplay;
	public GameObject	marginDisplay;
	public GameObject	floorColourChanger;
	
	// Private variables
	private float 		tollerance;
	private float		animTime;
	private bool 		canTrigger;
	private TextMesh	clockText;
	private TextMesh	marginText;
	
	private static Dictionary<string, int> cz;
	
	// Use this for initialization
	void Start () {
		
		gameName = GameInfo.GameId.Reaction;
		if (master != null)
        {
            master.InitialiseGame();
        }
		InitialiseGame();
	
	}
	
	// Update is called once per frame
	void Update () {
	
		if (doUpdate && running)
		{
			// animTime counts only from the red floor, because running is set there, and it
			// freezes once a press clears running.
			animTime += Time.deltaTime;
			
			// At level 1 this timeout fires 5.45 s after the floor turns red.
			if (animTime >= tollerance + 5)
			{
				UpdateAnimation();
				GameFail(0);
			}
		}
	}
	
	public void InitialiseGame()
	{
		switch (level)
		{
			case 1:
				tollerance = 0.45f;				
				break;
			case 2:
				tollerance = 0.35f;
				break;
			case 3:
				tollerance = 0.25f;
				break;
		}
		
		GameReset();
		master.ShowCountdown(gameObject);
	}
	
	public void CountdownComplete()
	{
		PlayBed(sfx[0]);
		StartWait();
	}
	
	public void StartWait()
	{
		canTrigger = true;
		// canTrigger opens here, before the floor turns red, so that an early press can be caught.
		float waitTime = UnityEngine.Random.Range(4f, 7f);
		StartCoroutine(crStartWait(waitTime));
	}
	
	public IEnumerator crStartWait(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		
		ChangeFloorColour("red");
		running = true;
		StartGameTimer();
	}
	
	private void UpdateAnimation()
	{
		string time = string.Format("{0:0.000}", animTime);
		clockText.text = time;
	}
	
	public void TriggerReact()
	{
		if (doUpdate && canTrigger && running)
		{
			ChangeFloorColour("white");
			running = false;
			PlayBed(sfx[1]);
			canTrigger = false;
			TensionDelay();
		}
		else if (!running && canTrigger)
		{
			canTrigger = false;
			GameFail(0);
		}
	}
	
	private void CheckTime()
	{
		UpdateAnimation();
		
		if (animTime <= tollerance)
		{
			// Example: at level 2, a tolerance of 0.35 and a 0.20 s reaction pass 0.35 and the
			// remaining margin of 0.15 to ToPercent.
			SetAccuracy(master.ToPercent(tollerance, (tollerance - animTime)));
			GameSuccess();
		}
		else 
		{
			GameFail(3.0f);
		}
	}
	
	private void TensionDelay()
	{
		StartCoroutine(crTensionDelay());
	}
	
	private IEnumerator crTensionDelay()
	{
		clockDisplay.renderer.enabled = true;
		marginDisplay.renderer.enabled = true;
		
		// The real time stays hidden during the two-second delay; CheckTime writes it afterwards.
		clockText.text = "?.???";
		
		string prettyText = string.Format("{0:0.000}", tollerance);
		marginText.text = "< " + prettyText;
		
		yield return new WaitForSeconds(2.0f);		
		StopSound();
		PlayHit(sfx[2]);
		
		CheckTime();
	}
	
	
	private void GameReset()
	{
		animTime = 0;
		// The TextMesh references are fetched here, so GameReset must run before any
		// UpdateAnimation call.
		clockText = (TextMesh)clockDisplay.GetComponent(typeof(TextMesh));
		clockDisplay.renderer.enabled = false;
		marginText = (TextMesh)marginDisplay.GetComponent(typeof(TextMesh));
		marginDisplay.renderer.enabled = false;
		ChangeFloorColour("white");
		UpdateAnimation();
	}
	
	private void ChangeFloorColour(string color)
	{
		// An unmatched name leaves this opaque white, while each named colour uses alpha 0.
		Color colour = new Color(1f, 1f, 1f, 1f);
		 switch (color)
		{
			case "white" : colour = new Color(1f, 1f, 1f, 0f);
				break;
			case "blue": colour = new Color(0f, 0.5f, 1f, 0f);
				break;
			case "green": colour = new Color(0f, 1f, 0f, 0f);
				break;
			case "red": colour = new Color(1f, 0f, 0f, 0f);
				break;
		}
		
		// The same colour goes to the floor emission and to the pedestal light.
		floorColourChanger.renderer.material.SetColor("_Emission", colour);
		pedestalLight.color = colour;
	}
	
	private void HideFloorItems()
	{
		clockDisplay.renderer.enabled = false;
		marginDisplay.renderer.enabled = false;
		floorColourChanger.renderer.enabled = false;
	}
	
	private void GameSuccess()
	{
		doUpdate = false;
		StartCoroutine(crGameSuccess());
	}
	
	private IEnumerator crGameSuccess()
	{
		yield return new WaitForSeconds(2.0f);
		HideFloorItems();
		PedestalColour("green");
		EndGame(true, 0);
	}
	
	private void GameFail(float delay)
	{
		doUpdate = false;
		StartCoroutine(crGameFail(delay));
	}
	
	private IEnumerator crGameFail(float delay)
	{
		yield return new WaitForSeconds(delay);
		HideFloorItems();
		PedestalColour("red");
		EndGame(false, 0);
	}
}
