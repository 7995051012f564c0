/*
 * Runs a button-chasing round in which one of nine buttons turns red at a time and the player must
 * press it before time runs out. Any wrong press ends the round. CountdownComplete starts the
 * three timer bars and lights the first button. After that, ButtonPressed either advances or
 * fails, and Update fails the round once animTimer reaches timeAllowed.
 */
using UnityEngine;

public class Chase : Game
{

	private int buttonsLeft;
	private int buttonsTotal;
	private int currentButton;

	private float timeAllowed;
	private float animTimer;

	public GameObject buttons;
	public Material[] buttonMat;
	public Color[] lightCol;

	public GameObject[] buttonArray;
	public GameObject[] timerObject;
	private TimerBarController[] timerController = new TimerBarController[3];
	
	/// <summary>
	/// When true, Start turns off tilt and turn on the player controller, and Update keeps the
	/// player facing the world origin at its own height.
	/// </summary>
	private bool simplifyControls = true;


	void  Start()
	{
	gameName = GameInfo.GameId.Chase;
	if (master != null)
	{
		master.InitialiseGame();
	}
	
	
	for(int i = 0; i < 3; i++)
		timerController[i] = (TimerBarController)timerObject[i].GetComponent(typeof(TimerBarController));
		
		if(simplifyControls)
		{
			master.playerController.disableTilt = true;
			master.playerController.disableTurn = true;
			
		}
	
		InitialiseGame();
	}
	
	void  Update()
	{
			if(simplifyControls)
				player.transform.LookAt(new Vector3(0, player.transform.position.y, 0), Vector3.up);		
		
			if(doUpdate && running)
			{
	    		animTimer += Time.deltaTime;
	    		
	    		if(animTimer >= timeAllowed)
	    			{
					running = false;
	    			GameFail();
	    			}
			}
	}
	
	
	void  InitialiseGame()
	{
			switch (level)
			{
					case 1:
					timeAllowed = 25f;
					buttonsLeft = 35;
					break;
					
					case 2:
					timeAllowed = 20f;
					buttonsLeft = 35;
					break;
					
					case 3:
					timeAllowed = 20f;
					buttonsLeft = 40;
					break;
			}
			// Kept so the accuracy sums can count presses made, as the total minus those left.
			buttonsTotal = buttonsLeft;
	    buttons.BroadcastMessage("ResetButton");

		
		master.ShowCountdown(this.gameObject);
	}
	
	
	public void  CountdownComplete()
	{
	for(int i = 0; i < 3; i++)
		{
	    timerController[i].duration = timeAllowed;
	    timerController[i].reverse = true;
		timerController[i].ResetTimer();
		timerController[i].StartTimer();
		}
		
		StartGameTimer();
		
		animTimer = 0;
		LightRandomButton();
		doUpdate = true;
		running = true;
		
		PlayBed(sfx[1]);

	}
	
	void  LightRandomButton()
	{
	    // Redraws until the index differs from the current one, so no button lights twice in a
	    // row; Range(0, 9) gives 0–8.
	    int newButton = currentButton;
	    while(newButton == currentButton)
	    newButton = UnityEngine.Random.Range(0, 9);
	    
	    currentButton = newButton;
	    
	    buttonArray[currentButton].SendMessage("ButtonRed");
	}
	
	public void  ButtonPressed(GameObject pressed)
	{
	
	    PlayHit(sfx[0]);
	    
	    // Only the lit button counts, and any other press fails the round at once.
	    if(pressed == buttonArray[currentButton])
	    	{
	    	buttonsLeft--;
	    	buttonArray[currentButton].SendMessage("ButtonWhite");
	    	
	    	if(buttonsLeft > 0)
	    		LightRandomButton();
	    	else
	    		{
				running = false;
				GameSuccess();
	    		}
	    	}
	    else
	    	{
			running = false;
			GameFail();
	    	}

	}
	
	void  HideTimers()
	{
	for(int i = 0; i < 3; i++)
			timerController[i].renderer.enabled = false;
	}
	
		void  GameSuccess()
		{
				doUpdate = false;
				
				// On success buttonsLeft is 0, so this passes buttonsTotal twice. GameFail uses
				// the same formula with the presses made so far.
				SetAccuracy(master.ToPercent(buttonsTotal, buttonsTotal - buttonsLeft));

				buttons.BroadcastMessage("ButtonGreen");
				
				HideTimers();
				
				PedestalColour("green");
				EndGame(true, 0);
		}
		
		void  GameFail()
		{
				doUpdate = false;

				SetAccuracy(master.ToPercent(buttonsTotal, buttonsTotal - buttonsLeft));

				buttons.BroadcastMessage("ButtonRed");
				
				HideTimers();
				
				PedestalColour("red");
				EndGame(false, 0);
		}
		
}
