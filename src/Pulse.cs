/*
 * Plays a timing round in which an expander pulses between 0.15 and full scale; the first pedestal
 * press starts the pulse and the second stops and scores it. PulseIn and PulseOut name each other
 * as iTween completion callbacks, so the pulse loops until iTween.stop, while Update tints the
 * pedestal light from the current scale. Success needs the scale to be exactly 1 when stopped, and
 * either result waits two seconds before ending the game.
 */
using UnityEngine;
using System.Collections;

public class Pulse : Game {
	
	public GameObject expander;
	
	private float pulseSize;
	private float pulseTime;
	private bool canTrigger = true;
	
	// Use this for initialization
	void Start () {
		
		gameName = GameInfo.GameId.Pulse;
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
			// Red stays at 1 while green and blue fall as the expander grows: at scale 0.15 the
			// light is (1, 0.85, 0.85), and at 1 it is pure red.
			pulseSize = expander.transform.lossyScale.x;
			pedestalLight.color = new Color(1f, (1f - pulseSize), (1f - pulseSize), 0);
		}
	}
	
	public void InitialiseGame()
	{
		PedestalColour("white");
		PedestalButtonController pedestalButtonController = (PedestalButtonController)FindObjectOfType(typeof(PedestalButtonController));
		// Pedestal button presses are routed to TriggerExpander by name.
		pedestalButtonController.BackLink(this, "TriggerExpander");	
		expander.AddComponent(typeof(AudioSource));
		expander.audio.volume = master.audio.volume;
		PlayBedLoop(sfx[0]);
		StartGameTimer();
		
		switch (level)
		{
			case 1:
				pulseTime = 3.35f;
				break;
			case 2:
				pulseTime = 3.10f;
				break;
			case 3:
				pulseTime = 2.9f;
				break;
		}
		
		GameReset();
	}
	
	private void GameReset()
	{
		expander.transform.localScale = new Vector3(0.15f, 1, 0.15f);
		// Pitch follows the pulse speed relative to level 1: 3.35 / 3.35 = 1 at level 1, and 3.35
		// / 2.9 ≈ 1.16 at level 3.
		expander.audio.pitch = 3.35f / pulseTime;
	}
	
	private void PulseIn()
	{
		iTween.scaleTo(expander, pulseTime, 0, new Vector3(1, 1, 1), iTween.EasingType.easeInExpo, "PulseOut", null, gameObject, iTween.LoopType.none);
		expander.audio.PlayOneShot(sfx[1]);
	}
	
	private void PulseOut()
	{
		// The shrink starts after 0.15 s and takes 0.15 s less, so one in-and-out cycle lasts
		// twice pulseTime.
		iTween.scaleTo(expander, pulseTime - 0.15f, 0.15f, new Vector3(0.15f, 1, 0.15f), iTween.EasingType.easeOutExpo, "PulseIn", null, gameObject, iTween.LoopType.none);
	}
	
	public void TriggerExpander()
	{
		if (doUpdate && canTrigger)
		{
			if (!running)
			{
				PulseIn();
				running = true;
			}
			else 
			{
				// canTrigger is never set back to true, so each round is checked once.
				canTrigger = false;
				running = false;
				iTween.stop(expander);
				CheckInZone();
			}
		}
	}
	
	private void CheckInZone()
	{
		pulseSize = expander.transform.localScale.x;
		if (pulseSize == 1)
		{
			SetAccuracy(master.ToPercent(1, pulseSize));
			GameSuccess();
		}
		else 
		{
			GameFail();
		}
	}
	
	private void GameSuccess()
	{
		doUpdate = false;
		StartCoroutine(crGameSuccess());
	}
	
	private IEnumerator crGameSuccess()
	{
		yield return new WaitForSeconds(2.0f);
		expander.renderer.enabled = false;
		PedestalColour("green");
		EndGame(true, 0);
	}
	
	private void GameFail()
	{
		doUpdate = false;
		StartCoroutine(crGameFail());
	}
	
	private IEnumerator crGameFail()
	{
		yield return new WaitForSeconds(2.0f);
		expander.renderer.enabled = false;
		PedestalColour("red");
		EndGame(false, 0);
	}
}
