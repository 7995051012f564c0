/*
 * A timing game. The first TriggerTime starts a flashing clock and the animTime counter, and the
 * second stops it. After a three-second hidden pause, CheckTime shows the elapsed time and judges
 * whether it falls within tollerance of a 10-second target, with higher levels narrowing the
 * tolerance. Letting the clock run 5 seconds past the window fails the game. Success and failure
 * both stop updates, wait two seconds, hide the clock and end through EndGame.
 */
using UnityEngine;
using System.Collections;

public class TimeFreeze : Game
{

    public GameObject clockDisplay;
    private float targetTime;
    private float tollerance;
    private float animTime;
    private float flashRate = 0.33f;
    private float flashNow;
    private TextMesh clockText;
    private bool canTrigger = true;

	void Start ()
    {
        gameName = GameInfo.GameId.TimeFreeze;
        if (master != null)
            master.InitialiseGame();
        InitialiseGame();
	}

    void Update()
    {
        if (doUpdate)
        {
            if (running)
            {
                animTime += Time.deltaTime;

                // While the clock runs, the display switches between 00:00 and a colon every 0.33
                // seconds, so the real time stays hidden.
                if (animTime >= flashNow + flashRate)
                {
                    if (clockText.text == "00:00")
                        clockText.text = ":";
                    else
                        clockText.text = "00:00";
                    flashNow = animTime;
                }
                // At level 1 the timeout is 10 + 1 + 5 = 16 seconds.
                if (animTime >= targetTime + tollerance + 5f)
                {
                    UpdateAnimation();
                    GameFail();
                }
            }
        }
    }

    public void InitialiseGame()
    {
        StartGameTimer();
        PlayBed(sfx[0]);
        clockText = (TextMesh)clockDisplay.GetComponent(typeof(TextMesh));
        switch (level)
        {
            case 1:
                targetTime = 10f;
                tollerance = 1f;
                break;
            case 2:
                targetTime = 10f;
                tollerance = 0.5f;
                break;
            case 3:
                targetTime = 10f;
                tollerance = 0.25f;
                break;
        }
        GameReset();
        
    }

    void UpdateAnimation()
    {
        string animTimeFormated;
        // animTime is shown in hundredths of a second, so 9.87 seconds becomes 987 and is
        // formatted as 09:87.
        animTimeFormated = string.Format("{0:00:00}",animTime*100f);
        clockText.text = animTimeFormated;
    }

    public void TriggerTime()
    {
        if (doUpdate && canTrigger)
        {
            if (!running)
            {
                running = true;
                PlayBed(sfx[1]);
            }else{
                running = false;
                PlayBed(sfx[2]);
                // canTrigger stays false from here on, so only one stop is accepted per game.
                canTrigger = false;
                TensionDelay();
            }
        }
    }

    void CheckTime()
    {
        UpdateAnimation();
        if (animTime >= targetTime-tollerance && animTime <= targetTime+tollerance)
        {
            float offset = Mathf.Abs(targetTime - animTime);
            // The arguments are the full tolerance and the margin left after the offset: at level
            // 2 with animTime 10.2, the offset is 0.2 and the margin is 0.3 of 0.5.
            SetAccuracy(master.ToPercent(tollerance, tollerance-offset));
            GameSuccess();
        }else{
            GameFail();
        }
    }

    void TensionDelay()
    {
        StartCoroutine(crTensionDelay());
    }

    IEnumerator crTensionDelay()
    {
        clockText.text = "??:??";
        yield return new WaitForSeconds(3f);
        StopSound();
        PlayHit(sfx[3]);
        UpdateAnimation();
        CheckTime();
    }

    void GameReset()
    {
        animTime = 0f;
        UpdateAnimation();
    }

    void GameSuccess()
    {
        doUpdate = false;
        StartCoroutine(crGameSuccess());
    }

    IEnumerator crGameSuccess()
    {
        yield return new WaitForSeconds(2f);
        clockDisplay.renderer.enabled = false;
        PedestalColour("green");
        EndGame(true, 0f);
    }

    void GameFail()
    {
        doUpdate = false;
        StartCoroutine(crGameFail());
    }

    IEnumerator crGameFail()
    {
        yield return new WaitForSeconds(2f);
        clockDisplay.renderer.enabled = false;
        PedestalColour("red");
        EndGame(false, 0f);
    }

}
