using UnityEngine;
using System.Collections;

/*
 * --------------------------------------------------------
 *			STOP ZONE
 *			Stops the expanding box inside a marked area.
 * 
 *          -             -
 *          | |   ---     | |
 *          | |  |   |    | |
 *          | |   ---     | |
 *          -             -
 * 
 * INPUTS
 *
 * zoneMarkerStart      - GameObject : The zone start marker
 * zoneMarkerEnd        - GameObject : The zone end marker
 * expander             - GameObject : The expanding object
 * 
 * --------------------------------------------------------
 */

public class StopZone : Game
{
    public GameObject zoneMarkerStart;
    public GameObject zoneMarkerEnd;
    public GameObject expander;

    private float expanderBaseSize = 3.6f;
    private float step;      // Scale step value
    private float half;      // Position step value

    private float expanderDuration; // Level 1 = 4 seconds, Level 2 = 4 seconds, Level 3 = 4 seconds
    private float zoneStart;        // Level 1 = 0.8, Level 2 = 0.8, Level 3 = 0.8
    private float zoneEnd;          // Level 1 = 0.92, Level 2 = 0.9, Level 3 = 0.87

    private float animTime;         // Elapsed time relative to the expander animating

    // Use this for initialization
    void Start()
    {
        gameName = GameInfo.GameId.StopZone;

        if (master != null)
        {
            master.InitialiseGame();
        }

        InitialiseGame();
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (doUpdate)
        {
            if (running)
            {
                // Increment anim time
                animTime += Time.deltaTime;
                // Update expander position
                UpdateAnimation();

                // The bar is hidden once half the duration has passed, so the player must judge
                // the zone (80 to 87-92 percent of the time) without seeing it.
                if (animTime >= (expanderDuration / 2) && animTime <= expanderDuration)
                {
                    // The renderer check makes the hide and its sounds happen only once instead of
                    // every frame.
                    if (expander.renderer.enabled == true)
                    {
                        expander.renderer.enabled = false;
                        PedestalColour("white");
                        PlayHit(sfx[2]);
                        PlayBed(sfx[3]);
                    }
                }else if (animTime >= expanderDuration)
                {
                    expander.renderer.enabled = true;
                    PedestalColour("blue");
                    StopSound();
                    GameFail();
                }
            }
        }
	}

    /// <summary>
    /// Initialiser for the game parameters
    /// </summary>
    public void InitialiseGame()
    {
        StartGameTimer();
        switch (level)
        {
            case 1:
                expanderDuration = 4.0f;
                zoneStart = 0.8f;
                zoneEnd = 0.92f;
                break;

            case 2:
                expanderDuration = 4.0f;
                zoneStart = 0.8f;
                zoneEnd = 0.9f;
                break;

            case 3:
                expanderDuration = 4.0f;
                zoneStart = 0.8f;
                zoneEnd = 0.87f;
                break;
        }

        GameReset();
    }

    /// <summary>
    /// Sets the start and end scale/position values for the expander
    /// </summary>
    private void SetExpanderParams()
    {
        // Scale grows by step per second, reaching 1 at expanderDuration, e.g. 0.25 per second
        // over 4 seconds.
        step = (1.0f / expanderDuration); // Increment of 1 spread over the time limit of the game
        // Negative half base size, used so the expander grows from one end instead of from its
        // centre.
        half = -(expanderBaseSize / 2); // Half the base size for the position offset
    }

    /// <summary>
    /// Places the marker planes in place
    /// </summary>
    private void PlaceZoneMarkers()
    {
        // Marker z is the zone fraction of the base size measured from the start end, e.g. 3.6 *
        // 0.8 - 1.8 = 1.08.
        zoneMarkerStart.transform.position = new Vector3(0.0f, 0.612f, (expanderBaseSize * zoneStart) - (expanderBaseSize / 2));
        zoneMarkerEnd.transform.position = new Vector3(0.0f, 0.612f, (expanderBaseSize * zoneEnd) - (expanderBaseSize / 2));
    }

    /// <summary>
    /// Expands / Shrinks the expanding object
    /// </summary>
    private void UpdateAnimation()
    {
        expander.transform.localScale = new Vector3(1, 1, step * animTime);

        // Position moves by -half * progress, keeping the near edge fixed at -1.8 while the scale
        // grows; at progress 1 the centre is 0.
        expander.transform.localPosition = new Vector3(0.0f, 0.611f, half - (half * (step * animTime)));
    }

    /// <summary>
    /// A player has pressed the trigger
    /// </summary>
    public void TriggerExpander()
    {
        if (doUpdate)
        {
            // The first press starts the bar and the second press stops it and scores.
            if (!running)
            {
                running = true;

                PedestalColour("blue");
                PlayHit(sfx[0]);
                PlayBed(sfx[4]);
            }
            else
            {
                running = false;

                // Show the object if it has been hiding
                expander.renderer.enabled = true;
                PedestalColour("blue");
                StopSound();

                PlayHit(sfx[1]);

                CheckInZone();
            }
        }
    }

    /// <summary>
    /// Check to see if the expanding object has been stopped in the zone
    /// </summary>
    private void CheckInZone()
    {
        // The zone is checked in time, not in size; at level 1 a stop between 3.2 and 3.68 seconds
        // passes.
        if (animTime >= zoneStart * expanderDuration &&
            animTime <= zoneEnd * expanderDuration )
        {
            // This is the half width of the zone, not its middle; at level 1 it is 0.24 seconds.
            float zoneMiddle = ((zoneEnd * expanderDuration) - (zoneStart * expanderDuration)) / 2.0f;
            // This is the zone's middle time; at level 1 (3.2 + 3.68) / 2 = 3.44, so stopping
            // there gives 100 percent and stopping at an edge gives 0.
            float actual = ((zoneEnd * expanderDuration) + (zoneStart * expanderDuration)) / 2.0f;
            float dif = Mathf.Abs(actual - animTime);
            SetAccuracy(master.ToPercent(zoneMiddle, zoneMiddle - dif));
            

            GameSuccess();
        }
        else
        {
            GameFail();
        }
    }

    /// <summary>
    /// Resets the entire scene ready for a new game.
    /// </summary>
    private void GameReset()
    {
        animTime = 0.0f;
        SetExpanderParams();
        PlaceZoneMarkers();
        UpdateAnimation();
    }

    private void GameSuccess()
    {
        // Clearing doUpdate stops Update and further presses during the two second delay before
        // the result.
        doUpdate = false;
        StartCoroutine("crGameSuccess");
    }

    IEnumerator crGameSuccess()
    {
        yield return new WaitForSeconds(2.0f);

        zoneMarkerStart.renderer.enabled = false;
        zoneMarkerEnd.renderer.enabled = false;
        expander.renderer.enabled = false;

        PedestalColour("green");

        EndGame(true, 0);
    }

    private void GameFail()
    {
        doUpdate = false;
        StartCoroutine("crGameFail");
    }

    IEnumerator crGameFail()
    {
        yield return new WaitForSeconds(2.0f);

        zoneMarkerStart.renderer.enabled = false;
        zoneMarkerEnd.renderer.enabled = false;
        expander.renderer.enabled = false;

        PedestalColour("red");

        EndGame(false, 0);
    }
}
