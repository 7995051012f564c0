/*
 * Runs a counting round. Two hidden numbers are each shown as five quick flashes of lit markers on
 * a 5x5 grid, and the player types their sum. Update steps an enum state machine from the
 * countdown through the flashing to keyboard input. Coroutines do the timed flashes and set the
 * delayed flag so that Update starts only one at a time. Initialise picks the numbers, looks up
 * five-step patterns whose entries add up to them, and builds the marker grid that both flash
 * phases reuse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Calculate : Game
{
	public int patternSwitchA, patternSwitchB;
	public int numberCountA, numberCountB;
	public int markerCount;
	public int waveDisplay;
	
	public GameObject marker;
	public GameObject display;
	
	
	public bool wavingA, wavingB;
	
	private int minNumber, maxNumber;
	
	public bool delayed;
	
	public  float flashTime;
	
	
	/// <summary>
	/// Indexed as [number - 8][variant]. Each row GetPattern stores holds five counts in 1..4 that
	/// sum to 8 plus the first index.
	/// </summary>
	public int[][][] pattern = new int[7][][];
	
	public int[] gridA = new int[5], gridB = new int[5];
	
	/// <summary>
	/// Thirty five-slot rows grouped by how many slots are true: rows 0–4 have one, 5–14 two, 15–24
	/// three and 25–29 four. The wave coroutines rely on these ranges.
	/// </summary>
	public bool[][] wave = new bool[30][];
	
	public bool[] gridPattern = new bool[5];
	public List<GameObject> markerList = new List<GameObject>();
	
	private TextMesh displayText;
	
	
	enum State {Start, Countdown, CountdownComplete, Running, Keyboard, End}
		State state;

	
	void  Start()
	{
	gameName = GameInfo.GameId.Calculate;
	if (master != null)
	{
	    	master.InitialiseGame();
	}
	
	Initialise();

	}
	
	void  Update()
	{
		    switch(state)
		    {
		    case State.Start:
				// Requests the countdown once, then idles in Countdown until CountdownComplete
				// changes state.
				if(master != null)
					master.ShowCountdown(this.gameObject);
			state = State.Countdown;
		    break;
			
		    case State.Countdown:
				
		    break;
			
		    case State.CountdownComplete:
				// crInitialise sets wavingA only after flashTime, so Running idles for the first
				// second.
				StartCoroutine(crInitialise());
				
				state = State.Running;
		    break;
			
		    case State.Running:
		    
		    	if(wavingA)
		    		{
					// The coroutine sets delayed before its first yield, so the flag is already
					// true when the next frame checks it.
					if(!delayed)
						StartCoroutine(crStartWaveA());
		    		
		    		}
		    	else if(wavingB)
		    		if(!delayed)
						StartCoroutine(crStartWaveB());
		    
		    break;
			
		    case State.Keyboard:
		    
		    	if(keyboard != null)
		    		{
		    		if(keyboard.done)
		    			{
		    			// Every possible sum is at least 16, so input shorter than two characters
		    			// reopens the keyboard.
		    			if(keyboard.text.Length < 2)
		    				{
							RequestInput();
		    				}
		    			else
		    				{
							// Non-numeric text makes Convert.ToInt32 throw, and the catch reopens
							// the keyboard instead of ending the round.
							try
							{
							int guessedNumber = Convert.ToInt32(keyboard.text);
							master.LockKeyboardRotation();
							StartCoroutine(crCheckAnswer(guessedNumber));
							// Leaving Keyboard at once stops later frames from reading the same
							// finished keyboard again.
							state = State.End;
							}
							catch
							{
							RequestInput();
							}
		    				}
		    			
		    			}
		    		
		    		}
		    
		    break;
		    
		    case State.End:
		    
		    break;
		    }
	}
	
	public void  CountdownComplete()
	{
		    PlayBed(sfx[0]);
		    state = State.CountdownComplete;
	}
	

	
	IEnumerator  crCheckAnswer(int guessedNumber)
	{
		    displayText.text = "" + guessedNumber;
		    
		yield return new WaitForSeconds(2f);
		    
		    // Each pattern sums to its number, so the markers lit over both phases add up to
		    // exactly this total.
		    if(guessedNumber == numberCountA + numberCountB)
		    GameSuccess();
		    else
		    GameFail();
	}
	
	void  GameSuccess()
	{
		    display.renderer.enabled = false;
		    doUpdate = false;
		    SetAccuracy(100f);
		    EndGame(true, 0f);
	}
	
	void  GameFail()
	{
		    display.renderer.enabled = false;
		    doUpdate = false;
		    EndGame(false, 0f);
	}
	
	
	public void  Initialise()
	{
		    displayText = (TextMesh)display.GetComponent(typeof(TextMesh));
		    displayText.text = "";

		    // Creates the two variant slots for each number before GetPattern fills them.
		    for(int i = 0; i < 7; i++)
		    pattern[i] = new int[2][];
		    
		    	GetPattern();
		    	GetWave();
		    
				switch (level)
				{
						case 1:
						minNumber = 8;
						maxNumber = 10;
						break;
						
						case 2:
						minNumber = 10;
						maxNumber = 12;
						break;
						
						case 3:
						minNumber = 12;
						maxNumber = 14;
						break;
				}
				
		    // Integer Random.Range excludes its upper bound, hence the +1; level 1 yields 8, 9 or
		    // 10.
		    numberCountA = UnityEngine.Random.Range(minNumber, maxNumber + 1);
		    numberCountB = UnityEngine.Random.Range(minNumber, maxNumber + 1);
		    
		    patternSwitchA = UnityEngine.Random.Range(0,2);
		    
		    patternSwitchB = UnityEngine.Random.Range(0,2);
		    
    		    // Subtracting 8 turns the number into a pattern index, so 8..14 covers indices
    		    // 0..6. For example, 11 with variant 1 gives {2,1,3,2,3}.
    		    gridA = pattern[numberCountA - 8][patternSwitchA];
    		    gridB = pattern[numberCountB - 8][patternSwitchB];
    		    
					float firstX = 1f;
		    		float firstY = -0.6f;
	    			float offset = 0.5f;
			    		
	    			GameObject item;
		    		markerCount = 0;
		    		
		    		// Builds 25 hidden markers, starting with row z=4, so each run of five
		    		// consecutive list entries forms one row that a single flash lights.
		    		for(int z = 4; z > -1; z--)
		    			{
		    			for(int x = 0; x < 5; x++)
		    				{
		    			markerList.Add(item = (GameObject)Instantiate(marker, new Vector3(firstY+offset*z,0.611f, firstX - offset * x), Quaternion.identity));
						item.renderer.enabled = false;
						item.transform.Rotate(new Vector3(90,0,0));
						markerCount++;
					    		
		    				}
		    			}
		    			
		    			flashTime = 1.0f;
		    			wavingA = false;
		    			wavingB = false;
		    			delayed = false;
	}
	
    	public IEnumerator  crInitialise()
    	{
    	yield return  new WaitForSeconds (flashTime);
    		
    		// Restarts both indices, since markerCount reached 25 while the grid was built.
    		waveDisplay = 0;
    		markerCount = 0;
    		wavingA = true;
    	}

    	public IEnumerator  crStartWaveA()
    	{
    	delayed = true;
    	
	    // A step count of n picks a random wave row with exactly n true slots.
	    if(gridA[waveDisplay] == 1)
    		{
    		int switchGrid = UnityEngine.Random.Range(0,5);
    		
    		gridPattern = wave[switchGrid];
    		
    		}
    	else if(gridA[waveDisplay] == 2)
    		{
    		int switchGrid;
    		switchGrid = UnityEngine.Random.Range(5,15);
    		
    		gridPattern = wave[switchGrid];
    		
    		}
    	else if(gridA[waveDisplay] == 3)
    		{
    		int switchGrid;
    		switchGrid = UnityEngine.Random.Range(15, 25);
    		
    		gridPattern = wave[switchGrid];
    		}
    	else if(gridA[waveDisplay] == 4)
    		{
    		int switchGrid;
    		switchGrid = UnityEngine.Random.Range(25,30);
    		
			gridPattern = wave[switchGrid];
    		}
    		
    		// Lights the next row of five markers; markerCount ends five higher, which the hide
    		// loop below relies on.
    		for(int i = 0; i < 5; i++)
    			{
			    		markerList[markerCount].renderer.enabled = gridPattern[i];
			    		markerCount++;
    			}
    		
		PlayHit(sfx[1]);
		
    		yield return new WaitForSeconds (flashTime);
    		
    		// Hides the same five markers that were just lit.
    		for(int i = markerCount - 5; i < markerCount; i++)
    			{
			    	markerList[i].renderer.enabled = false;
			    
    			}
    		
    		waveDisplay++;
    		
    		// After five flashes phase A has used all 25 markers, so the indices reset and phase B
    		// reuses the same ones.
    		if(waveDisplay == 5)
    			{
    			wavingA = false;
    			wavingB = true;
    			markerCount = 0;
    			waveDisplay = 0;
    			}

    	delayed = false;
    	}
    	
    	public IEnumerator  crStartWaveB()
    	{
    	delayed = true;
    		
	    if(gridB[waveDisplay] == 1)
    		{
    		int switchGrid;
    		switchGrid = UnityEngine.Random.Range(0,5);
    		
    		gridPattern = wave[switchGrid];
    		}
    	else if(gridB[waveDisplay] == 2)
    		{
    		int switchGrid;
    		switchGrid = UnityEngine.Random.Range(5,15);
    		
			gridPattern = wave[switchGrid];
    		}
    	else if(gridB[waveDisplay] == 3)
    		{
    		int switchGrid;
    		switchGrid = UnityEngine.Random.Range(15,25);
    		
    		gridPattern = wave[switchGrid];
    		
    		}
    	else if(gridB[waveDisplay] == 4)
    		{
    		int switchGrid;
    		switchGrid = UnityEngine.Random.Range(25,30);
    		
    		gridPattern = wave[switchGrid];
    		}
    		
    		for(int i = 0; i < 5; i++)
    			{
			    		markerList[markerCount].renderer.enabled = gridPattern[i];
			    		markerCount++;
			    
    			}
    		
		PlayHit(sfx[1]);
		
    		yield return new WaitForSeconds (flashTime);
    		
    		for(int i = markerCount - 5; i < markerCount; i++)
    			{
			    	markerList[i].renderer.enabled = false;
			    
    			}
    		
    		waveDisplay++;
    		
    		// After B's fifth flash, the display, sound, keyboard and game timer take over from
    		// the flashing.
    		if(waveDisplay == 5)
    			{
    			wavingB = false;
    			
    			displayText.text = "??";
    			
    			PlayHit(sfx[2]);
    			
    			RequestInput();
    			StartGameTimer();
    			
    			state = State.Keyboard;
    			
    			}
    			
    	delayed = false;		

    	}
	
	public void  GetPattern()
	{
		    		// For example, {2,1,2,2,1} flashes 2, 1, 2, 2 and 1 markers, 8 in all.
		    		pattern[0][0] = new int[]{2,1,2,2,1};
		    		pattern[0][1] = new int[]{1,3,2,1,1};
		    		
		    		pattern[1][0] = new int[]{2,1,3,2,1};
		    		pattern[1][1] = new int[]{1,1,4,1,2};
		    		
		    		pattern[2][0] = new int[]{1,4,2,2,1};
		    		pattern[2][1] = new int[]{2,1,2,1,4};
		    		
		    		pattern[3][0] = new int[]{4,2,1,2,2};
		    		pattern[3][1] = new int[]{2,1,3,2,3};
		    		
		    		pattern[4][0] = new int[]{2,4,2,1,3};
		    		pattern[4][1] = new int[]{3,2,2,3,2};
		    		
		    		pattern[5][0] = new int[]{2,1,4,2,4};
		    		pattern[5][1] = new int[]{3,2,2,3,3};
		    		
		    		pattern[6][0] = new int[]{4,3,2,4,1};
		    		pattern[6][1] = new int[]{4,2,2,2,4};
		    		
	}
	
	public void  GetWave()
	{
		    		wave[0] = new bool[]{true, false, false, false, false};
		    		wave[1] = new bool[]{false, true, false, false, false};
		    		wave[2] = new bool[]{false, false, true, false, false};
		    		wave[3] = new bool[]{false, false, false, true, false};
		    		wave[4] = new bool[]{false, false, false, false, true};
		    		
		    		wave[5] = new bool[]{true, true, false, false, false};
		    		wave[6] = new bool[]{true, false, true, false, false};
		    		wave[7] = new bool[]{true, false, false, true, false};
		    		wave[8] = new bool[]{true, false, false, false, true};
		    		
		    		wave[9] = new bool[]{false, true, true, false, false};
		    		wave[10] = new bool[]{false, true, false, true, false};
		    		wave[11] = new bool[]{false, true, false, false, true};
		    		
		    		wave[12] = new bool[]{false, false, true, true, false};
		    		wave[13] = new bool[]{false, false, true, false, true};
		    		wave[14] = new bool[]{false, false, false, true, true};
		    		
		    		wave[15] = new bool[]{true, true, true, false, false};
		    		wave[16] = new bool[]{true, true, false, true, false};
		    		wave[17] = new bool[]{true, true, false, false, true};
		    		wave[18] = new bool[]{true, false, true, true, false};
		    		wave[19] = new bool[]{true, false, true, false, true};
		    		wave[20] = new bool[]{true, false, false, true, true};
		    		wave[21] = new bool[]{false, true, false, true, true};
		    		wave[22] = new bool[]{false, false, true, true, true};
		    		wave[23] = new bool[]{false, true, true, false, true};
		    		wave[24] = new bool[]{false, true, true, true, false};
		    		wave[25] = new bool[]{false, true, true, true, true};
		    		wave[26] = new bool[]{true, false, true, true, true};
		    		wave[27] = new bool[]{true, true, false, true, true};
		    		wave[28] = new bool[]{true, true, true, false, true};
		    		wave[29] = new bool[]{true, true, true, true, false};
		    		
	}

		}
