using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Quantitiy.
/// 
/// Using a keyboard, find out how many spots there are on the board when they disappear
/// </summary>
public class Quantity : Game 
{		
	public GameObject 	markerPrefab;
	public int			markerCount;
	public GameObject	timerObject;
	
	private int 	timeAllowed;
	private int 	minMarkers;
	private int		maxMarkers;
	
	private float 	timeBarGap = 0.16f;
	
	private Vector2 gridExtent 		= new Vector2 (1.7f, 1.5f);
	
	private int gridWidth;
	
	private Vector2 cellSize;
	
	private Vector2 safeJitterSize;
	
	private List<int> deadSpot;
	
	private List<int> noJitter;
	
	private List<MarkerController> allMarkers = new List<MarkerController>();
	
	private TimerBarController timerController;
	
	
	// Use this for initialization
	void Start () 
	{
		gameName = GameInfo.GameId.Quantity;
		timerController = (TimerBarController)timerObject.GetComponent(typeof(TimerBarController));
		master.InitialiseGame();
		doUpdate = false;
		InitialiseGame();

	}
	
	// Update is called once per frame
	void Update () 
	{
		if (doUpdate)
		{
			if (running)
			{
				// Once the timer's expired, it's time to hide the markers and get the user input
				if (timerController.expired)
				{
					running = false;
					HideMarkers();
					RequestInput();
				}
			}
			else 
			{
				HandleKeyboard ();
			}
		}
	}
	
	private void HandleKeyboard ()
	{
		if (keyboard != null && keyboard.done) 
		{
			// Single-character entries are asked for again, so an answer must have at least two
			// characters. Text that does not parse also brings the keyboard back.
			if (keyboard.text.Length < 2)
			{
				RequestInput();
			}
			else
			{
				try
				{
					int guessedNumber = Convert.ToInt32(keyboard.text);
					
					doUpdate = false;
					master.LockKeyboardRotation ();
					CheckAnswer (guessedNumber);
				}
				catch 
				{
					RequestInput ();
				}
				
			}
		}
    }
	
    // Check the users' answer with the actual amount of markers generated	
    private void CheckAnswer(int guessedNumber)
    {
		if (guessedNumber == markerCount)
        {
			GameSuccess();
        }
        else
        {
			GameFail();
        }
    }
	
	// Work out how many markers to generate from level number 
	public void InitialiseGame()
	{	
		switch (level)
		{
			case 1 : 
				minMarkers 		= 12;
				maxMarkers 		= 16;
				timeAllowed		= 10;
				break;
			case 2:
				minMarkers		= 16;
				maxMarkers		= 25;
				timeAllowed		= 12;
				break;
			case 3:
				minMarkers		= 25;
				maxMarkers		= 36;
				timeAllowed		= 15;
				break;
		}
		
		// Pick how many markers to show
		markerCount	= UnityEngine.Random.Range (minMarkers, maxMarkers);
		
		master.ShowCountdown(gameObject);
		
	}
	
	public void CountdownComplete()
	{
		StartCoroutine (crInitialiseGame());
		PlayBed(sfx[0]);
	}
	
	private IEnumerator crInitialiseGame()
	{
		// For 7x7 arrays, do the following first
		gridWidth = 7;
		// The centre 3x3 block of the 7x7 grid (indices run row by row) is kept exactly on its
		// grid points.
		noJitter = new List<int> {16, 17, 18, 
								  23, 24, 25, 
								  30, 31, 32};
		// Cells 24 (the centre) and 31 are always left empty, and more are added at random.
		// Example: 14 markers hide 49 - 14 = 35 cells.
		deadSpot = new List<int>{24, 31};
		safeJitterSize	= new Vector2 (0.24f, 0.19f);

		
		
		// Create the grid
		cellSize 		= gridExtent * 2 / gridWidth;
		// Example: a 3.4 by 3.0 extent over 7 cells gives cells about 0.486 by 0.429 in size.
		Vector2 gridOffset	= new Vector2 (-gridExtent.x, -gridExtent.y) + (cellSize / 2);
		// Jitter is limited to a fraction of a cell so that neighbouring markers stay apart.
		Vector2 jitter		= new Vector2 (cellSize.x * safeJitterSize.x, cellSize.y * safeJitterSize.y);
		
		int totalGridCells		 	= gridWidth * gridWidth;
		int totalMarkersToHide		= totalGridCells - markerCount;
		
		// Generate random dead spots until enough cells are hidden
		while (deadSpot.Count < totalMarkersToHide)
		{
			int randomHide	= UnityEngine.Random.Range (0, totalGridCells);
			if (!deadSpot.Contains(randomHide))
			{
				deadSpot.Add(randomHide);
			}
		}
		
		// All cell choices are made before the wait. Markers are created only after 2 seconds.
		yield return new WaitForSeconds(2.0f);
		
		//generate markers
		for (int index = 0; index < totalGridCells; index++)
		{
			// If it's a deadSpot, don't create a marker
			bool placeCell = true;
			bool doJitter	= true;
			
			if (noJitter.Contains(index))
			{
				doJitter = false;
			}
			
			if (deadSpot.Contains(index))
			{
				placeCell = false;
			}
			
			if (placeCell)
			{
				// Generate row and rank locations within the grid
				int cellY		= index / gridWidth;
				int cellX		= index - (cellY * gridWidth);
				
				// Generate a random jitter amount
				Vector2 jitterAmount = new Vector2(0, 0);
				
				if (doJitter)
				{
					jitterAmount = new Vector2 (UnityEngine.Random.Range (-jitter.x, jitter.x),
												UnityEngine.Random.Range (-jitter.y, jitter.y));
				}
				
				// Create the marker
				float cellLocX	= (cellX * cellSize.x) + gridOffset.x + jitterAmount.x;
				float cellLocY	= (cellY * cellSize.y) + gridOffset.y + jitterAmount.y;
				// The grid's y value goes to world z, shifted back by timeBarGap to make room for
				// the timer bar.
				Vector3 markerLocation = new Vector3(cellLocX, 0.612f, cellLocY - timeBarGap);
				
				// Generate the marker
				GameObject marker = (GameObject)Instantiate(markerPrefab, markerLocation, Quaternion.identity);
				MarkerController markerController = (MarkerController)marker.GetComponent("MarkerController");

				allMarkers.Add(markerController);
			}
		}
		
		// All the markers have been created. Now fade them in
		ShowMarkers();
		
		// Reset and start the timebar countdown
		timerController.duration = timeAllowed;
		timerController.reverse = true;
		timerController.ResetTimer();
		timerController.StartTimer();
		
		// doUpdate and running are only set once the markers are on screen and the timer has
		// started.
		doUpdate = true;
		running = true;
		StartGameTimer();
	}
	
	private void ShowMarkers()
	{
		foreach (MarkerController marker in allMarkers)
		{
			marker.PlayIn();
		}
	}
	
	private void HideMarkers()
	{
		PlayHit(sfx[1]);
		foreach (MarkerController marker in allMarkers)
		{
			marker.PlayOut ();
		}	
	}
	
	private void DisableMarkers(bool state)
    {
		timerObject.renderer.enabled = !state;
		foreach (MarkerController p in allMarkers)
        {
            p.renderer.enabled = !state;
        }
    }
	
	private void GameSuccess()
    {
		doUpdate = false;
		DisableMarkers(true);
		SetAccuracy(100);
		EndGame(true, 0);
    }

    private void GameFail()
    {
		doUpdate = false;
		DisableMarkers (true);
        EndGame(false, 0);
    }
}
