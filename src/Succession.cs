/*
 * Runs a memory game in which a single marker shows a random red or blue value, the player answers
 * each with the matching button, and the next value appears only after a correct press. Update
 * drives a state machine: Start asks for a countdown, the CountdownComplete state unlocks the
 * buttons and starts the timer, Running launches crFlash whenever no marker is showing, and End
 * keeps the marker hidden. CheckPress grades each press as it arrives, CheckSequence re-checks the
 * whole run once numberCount presses are in, and a mismatch or running out of time sets failed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
 * --------------------------------------------------------
 *			SUCCESSION
 *			A series of numbers will appear that the player has to remember
 *
 * INPUTS
 * 
 * 
 * --------------------------------------------------------
 */

public class Succession : Game
{
    private enum State { Start, Countdown, CountdownComplete, Running, End };

    private State state;

	public GameObject timerObject;
    public GameObject marker; // colour changes to red for 1 on and blue for 0 off
    public Texture[] markerText = new Texture[2];
    public List<GameObject> markerList = new List<GameObject>();

    public GameObject blueButtonGameObject;
    public GameObject redButtonGameObject;

    public int numberCount; // initial int to fill the flash and pressed arrays with
    public int flashCount; // amount of numbers shown in the game
    public int pressActual; // amount of numbers pressed by the player
    public int[] flashArray; // array of numbers rendered out to the player
    public int[] pressedArray; // hit result from the player

    public float flashTime; // the flash rate of the marker
    public bool markerOn; // say if the marker is on
    public bool flashing; // the game is flashing
    /// <summary>
    /// True from the start of crFlash until a correct press clears it, so Update cannot start a
    /// second flash while one is pending or showing.
    /// </summary>
    public bool delayed; // display delay after each flash

    public bool failed; // game has failed
    public bool pressed; // say if the button has been pressed;

	private TimerBarController timerController;
    private PedestalButtonController redButton;
    private PedestalButtonController blueButton;

    private int minNumber; // Level 1 = 9, Level 2 = 12, Level 3 = 14
    private int maxNumber;
    private float duration; // Level 1 = 10 seconds, Level 2 = 10 seconds, Level 3 = 10 seconds

    private float animTime;         // Elapsed time while the game is running

    void Start()
    {
        gameName = GameInfo.GameId.Succession;
		
        // Assign master
        if (master != null)
        {
            master.InitialiseGame(); 
        }
		
        InitialiseGame();
    }

    void Update()
    {
        switch (state)
        {
            // Without a master no countdown is shown, and the game waits in Countdown until
            // CountdownComplete is called.
            case State.Start:
                if (master != null)
                    master.ShowCountdown(this.gameObject);
                state = State.Countdown;
                break;

            case State.Countdown:
                break;

            // Runs for a single frame: starts the looping audio, unlocks both buttons and resets
            // the timer bar to count up over duration, then moves to Running.
            case State.CountdownComplete:
                PlayBedLoop(sfx[0]);
                redButton.canInteract = true;
                blueButton.canInteract = true;
                StartGameTimer();
                timerController.duration = duration;
                timerController.reverse = false;
                timerController.ResetTimer();
				timerController.StartTimer();
                flashing = true;            
                state = State.Running;
                break;

            case State.Running:
                
                // Failure is tested before completion, so a wrong final press that also fills the
                // count ends as a failure.
                if (failed)
                {
                    Failed();
                }
                else if (pressActual == numberCount)
                {
                    CheckSequence();
                }
                else
                {
                    if (flashing)
                    {
                        // A new flash starts only while fewer than numberCount values have been
                        // shown, no marker is visible and no flash is pending; after the last
                        // value, flashing turns off.
                        if (flashCount < numberCount)
                        {
                            if (!markerOn)
                            {
                                if (!delayed)
                                {
                                    StartCoroutine("crFlash");
                                }
                            }
                        }
                        else
                        {
                            flashing = false;
                        }
                    }

                    // The clock only advances while answers remain, so reaching duration seconds
                    // here sets failed and Failed runs on the next frame.
                    animTime += Time.deltaTime;

                    // If the time has run past the duration
                    if (animTime >= duration)
                    {
                        // Game over man! Game over!
                        failed = true;
                    }
                }
                break;

            case State.End:
                markerList[0].renderer.enabled = false;
                break;
        }
        
    }

    public void CheckSequence()
    {
        // Every position is compared; with no mismatch Success runs at once, otherwise failed is
        // set and Update calls Failed on the next frame.
        for (int i = 0; i < numberCount; i++)
        {
            if (pressedArray[i] != flashArray[i])
            {
                failed = true;
            }
        }

        if (!failed)
        {
            Success();
        }
    }

    public void Success()
    {        
        state = State.End;
		timerObject.renderer.enabled = false;
        redButton.canInteract = false;
        blueButton.canInteract = false;
        flashing = false;
        PedestalColour("green");
        SetAccuracy(100);
        EndGame(true, 0);
    }

    public void Failed()
    {
        state = State.End;
        timerObject.renderer.enabled = false;
        redButton.canInteract = false;
        blueButton.canInteract = false;

        flashing = false;
        markerList[0].renderer.enabled = false;

        PedestalColour("red");
        EndGame(false, 0);
    }

    public void HitRedButton()
    {
        if (state == State.Running)
        {
            PlayHit(sfx[1]);

            // Red records 1 and blue records 0, the same values crFlash stores and uses to pick
            // the marker texture.
            pressedArray[pressActual] = 1;

            CheckPress();
        }
    }

    public void HitBlueButton()
    {
        if (state == State.Running)
        {
            PlayHit(sfx[2]);

            pressedArray[pressActual] = 0;

            CheckPress();
        }
    }

    public void CheckPress()
    {
        // A press made before crFlash has shown the next value also fails: after three flashes
        // flashCount is 3, and a fourth press makes pressActual 4, which is greater than 3.
        if (pressedArray[pressActual] != flashArray[pressActual])
        {
            failed = true;
        }

        pressActual ++;

        if (pressActual > flashCount)
        {
            failed = true;
        }

        // Only a correct press hides the marker and clears markerOn and delayed, which is what
        // lets Update start the next flash.
        if (!failed)
        {
            markerList[0].renderer.enabled = false;
            markerOn = false;
            delayed = false;
        }
    }

    public void CountdownComplete()
    {
        state = State.CountdownComplete;
    }

    public void InitialiseGame()
    {
        timerController = (TimerBarController)timerObject.GetComponent(typeof(TimerBarController));

        redButton = (PedestalButtonController)redButtonGameObject.GetComponent(typeof(PedestalButtonController));
        redButton.BackLink(this, "HitRedButton");
        redButton.quickPressMode = true;
        redButton.canInteract = false;
        redButton.initialiseButton();

        blueButton = (PedestalButtonController)blueButtonGameObject.GetComponent(typeof(PedestalButtonController));
        blueButton.BackLink(this, "HitBlueButton");
        blueButton.quickPressMode = true;
        blueButton.canInteract = false;
        blueButton.initialiseButton();

        flashing = false;
        markerOn = false;
        delayed = false;
        failed = false;

        switch (level)
        {
            case 1:
                minNumber = 9;
                maxNumber = 9;
                duration = 10f;
                break;

            case 2:
                minNumber = 12;   
                maxNumber = 12;
                duration = 10f;
                break;

            case 3:
                minNumber = 14;   
                maxNumber = 14;
                duration = 10f;
                break;
        }

        // minNumber and maxNumber are equal on every level, and the integer Random.Range returns
        // min when the two are equal, giving 9, 12 or 14 values per game.
        numberCount = Random.Range(minNumber, maxNumber);
        flashArray = new int[numberCount];
        pressedArray = new int[numberCount];

        // One marker instance is created and reused for every flash; markerList[0] is the only
        // entry the rest of the code touches.
        markerList.Add((GameObject)Instantiate(marker, new Vector3(0.45f, 0.614f, 0f), Quaternion.identity));

        markerList[0].renderer.enabled = false;
        markerList[0].transform.Rotate(new Vector3(90, 45, 0));
 
        flashTime = 0.2f;
    }

    public IEnumerator crFlash()
    {        
        delayed = true;

        // The wait comes before the value is chosen, so each value appears flashTime, 0.2 s, after
        // the press that cleared the previous one.
        yield return new WaitForSeconds(flashTime);

        // Integer Random.Range(0, 2) yields 0 or 1, which also indexes markerText.
        flashArray[flashCount] = Random.Range(0, 2);        
        markerList[0].renderer.material.mainTexture = markerText[flashArray[flashCount]];
        flashCount ++;
        markerOn = true;
        markerList[0].renderer.enabled = true;
    }
}
