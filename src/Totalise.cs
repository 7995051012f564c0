/*
 * A counting game. After Master's countdown a marker flashes numberCount times, and the player
 * types the total on the touch keyboard. Update runs the flash loop, starting one crFlash at a
 * time through the delayed flag. Once crEndFlash sets doUpdate and running, Update requests
 * keyboard input and then polls it. An answer equal to numberCount wins with full accuracy; any
 * other answer fails.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Totalise : Game
{

    public int numberCount;
	
	public int flashCount;
	
	public List<GameObject> flashList = new List<GameObject>();
	
	int minNumber;
	int maxNumber;

	public GameObject flash;
	public GameObject display;
	
	public bool markerOn;
	public bool flashing;
	public bool delayed;

	private TextMesh displayText;
	
	// Use this for initialization
	void Start ()
	{	
        gameName = GameInfo.GameId.Totalise;
        if (master != null)
           master.InitialiseGame();
        doUpdate = false;
        InitialiseGame();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(doUpdate)
		{
			if(running)
			{
				// running is cleared at once so the keyboard is requested only once; later frames
				// poll it instead.
				running = false;
				RequestInput();
			}else{
				HandleKeyboard();
            }

        }else{
			if(flashing)
			{
				// Each crFlash toggles the marker, and only the off-to-on toggle is counted, so
				// one counted flash takes two 0.2-second steps.
				if(flashCount < numberCount)
				{
					// delayed is true while a crFlash is waiting, which stops a new coroutine from
					// starting on every frame.
					if(!delayed)
					{
						StartCoroutine(crFlash());
					}
				}else{
					flashing = false;
					StartCoroutine(crEndFlash());
				}
			}
		}

    }

    IEnumerator crEndFlash()
    {
        PlayHit(sfx[2]);
        yield return new WaitForSeconds(0.2f);
        flashList[0].renderer.enabled = false;
        displayText.text = "??";
        doUpdate = true;
        running = true;
        StartGameTimer();
    }

    void HandleKeyboard()
    {
        if (keyboard != null)
        {
            if (keyboard.done)
            {

                // Answers shorter than two characters, or that do not parse as an integer, reopen
                // the keyboard; every possible total has two digits.
                if (keyboard.text.Length < 2)
                {
                    RequestInput();
                }else{
                    try
                    {
						int guessedNumber = System.Convert.ToInt32(keyboard.text);
						master.LockKeyboardRotation();
                        doUpdate = false;
                        StartCoroutine(crCheckAnswer(guessedNumber));
                    }catch{
                        RequestInput();
                    }
                }
			}
		}
    }

    IEnumerator crCheckAnswer(int guessedNumber)
    {
        // The typed number is shown for two seconds before the result.
        displayText.text = string.Empty + guessedNumber;
        yield return new WaitForSeconds(2f);
        if (guessedNumber == numberCount)
            GameSuccess();
        else
            GameFail();
    }

    void GameSuccess()
    {
        display.renderer.enabled = false;
        doUpdate = false;
        SetAccuracy(100f);
        EndGame(true, 0f);
    }

    void GameFail()
    {
        display.renderer.enabled = false;
        doUpdate = false;
        EndGame(false, 0f);
    }

    public void InitialiseGame()
    {
        displayText = (TextMesh)display.GetComponent(typeof(TextMesh));
        displayText.text = string.Empty;
        switch (level)
        {
            case 1:
                minNumber = 12;
                maxNumber = 16;
                break;
            case 2:
                minNumber = 16;
                maxNumber = 25;
                break;
            case 3:
                minNumber = 25;
                maxNumber = 36;
                break;
        }
		// The integer form of Random.Range excludes the maximum, so level 1 picks from 12 to 15.
		numberCount = UnityEngine.Random.Range(minNumber, maxNumber);
		master.ShowCountdown(this.gameObject);
    }
	
    public void CountdownComplete()
    {
        PlayBed(sfx[0]);
        StartCoroutine(crStartFlash());
    }

    public IEnumerator crStartFlash()
	{
		flashing = false;
		markerOn = true;
		delayed = false;
		flashCount = 0;
		
		// A single flash object is created, starting hidden, and reused for every flash.
		flashList.Add((GameObject)Instantiate(flash,new Vector3(0.45f, 0.614f, 0.0f), Quaternion.identity));
		flashList[0].renderer.enabled = false;
		flashList[0].transform.Rotate(new Vector3(90.0f,0.0f,0.0f));
		
		yield return new WaitForSeconds(0.5f);
		
		flashing = true;
	}
	
	public IEnumerator crFlash()
	{
		delayed = true;
		yield return new WaitForSeconds(0.2f);
		
		delayed = false;
		if(markerOn)
		{
			markerOn = false;
			flashList[0].renderer.enabled = false;
		}else{
			PlayHit(sfx[1]);
			flashCount ++;
			markerOn = true;
			flashList[0].renderer.enabled = true;
			
		}
	}
}
