/*
 * Runs a balance game in which the player alternates left and right steps toward a target while a
 * sideways lean builds up. FixedUpdate turns the camera's roll into a force, adds it to
 * rotationTarget.z and writes that into the player controller's wobble. Update reads the wobble
 * back, tripled, and fails the game on a topple past 80 degrees either way. Each accepted step
 * calls Wobble, which boosts forceAmount more the sooner it follows the previous step, and
 * TriggerTarget ends the game in success.
 */
using UnityEngine;

/*
 * --------------------------------------------------------
 *			STABILISE
 *							_left|right_
 *				 ooOoo		/ 			|
 *				ooOoOOo   foot		foot
 *				oo  OOo    |___________|
 *				oo  OOo    |			 |
 *				oo OOOo    |			 |
 *			   oooOOo	  \			|
 *			    (_)		   \________|
 *
 * Follow the target by stepping, with a left then right  foot
 * 
 * INPUTS
 *
 * stepLeftButton       - GameObject : Left step button
 * stepRightButton      - GameObject : Right step button
 * ballanceIndicator    - GameObject : Arrow which shows where the character is ballancing
 * target               - GameObject : Green light on pedestal 
 *
 * --------------------------------------------------------
 */

public class Stabilise : Game
{
    private enum Foot { both, left, right };

    public GameObject stepLeftButton;
    public GameObject stepRightButton;
    public GameObject ballanceIndicator;
    public GameObject target;

    private Vector3 rotationTarget;
    private float targetSetTime;

    private float forceAmount;

    /// <summary>
    /// Starts as both, the enum's zero value, so either button works for the first step; after that
    /// StepLeft and StepRight only accept the foot opposite to the last one.
    /// </summary>
    private Foot foot;

    private float timeMultiplier; // Level 1 = 5, Level 2 = 5, Level 3 = 5
    private float extraWobblePerStep; // Level 1 = 0.01f, Level 2 = 0.02f, Level 3 = 0.03f
    private float stepDistance; // Level 1 = 0.3f, Level 2 = 0.3f, Level 3 = 0.3f
    private float maximumOverballance;

    // Use this for initialization
    void Start()
    {
        gameName = GameInfo.GameId.Stabilise;

        // Assign master
        if (master != null)
        {
            master.InitialiseGame();
            master.GetPlayer();
        }

        // Get the target object to back link to this object
        TargetController t = (TargetController)target.GetComponent(typeof(TargetController));
        t.BackLink(this.gameObject);

        InitialiseGame();
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (doUpdate)
        {
            if (running)
            {
                // The angle is tripled and folded into -180..180, so a stored 100 becomes 300 and
                // then -60, and a stored 30 already reaches 90, a topple.
                float zAngle = master.playerController.wobble.z * 3;

                if (zAngle > 180.0f)
                    zAngle -= 360.0f;

                // Check for left topple and respond
                if (zAngle < -80.0f)
                {
                    // The player slides 0.8 sideways over one second to show the fall before the
                    // failure is reported.
                    iTween.moveBy(player, 1, 0, Vector3.right * 0.8f);
                    WobbleReset();
                    GameFail(); 
                }

                // Check for right topple and respond
                if (zAngle > 80.0f)
                {
                    iTween.moveBy(player, 1, 0, Vector3.right * -0.8f);
                    WobbleReset();
                    GameFail(); 
                }

                if (Mathf.Abs(zAngle) >= maximumOverballance)
                    maximumOverballance = Mathf.Abs(zAngle);
            }
        }
	}

    void FixedUpdate()
    {
        if (running)
        {
            
            float gravityTiltTo360 = Camera.main.transform.localEulerAngles.z;

            // A roll between 270 and 350 gives a negative force, e.g. 300 gives (300 - 360) / 100
            // = -0.6, and a roll between 10 and 90 gives a positive one, e.g. 30 gives 0.3. Within
            // 10 degrees of level or outside these ranges, forceAmount keeps its last value,
            // including any boost from Wobble.
            if (gravityTiltTo360 < 350 && gravityTiltTo360 > 270)
            {
                forceAmount = (gravityTiltTo360 - 360) / 100;
            }
            else if (gravityTiltTo360 > 10 && gravityTiltTo360 < 90)
            {
                forceAmount = (gravityTiltTo360) / 100;
            }

            // Adds the gravity force to the current falling force
            rotationTarget.z += forceAmount;
            // The lean accumulates each physics step, so a steady force of 0.3 adds 0.3 per step
            // to the value Update checks.
            master.playerController.wobble = rotationTarget;

        }
    }

    public void InitialiseGame()
    {
        PlayBed(sfx[0]);

        switch (level)
        {
            case 1:
                timeMultiplier = 5.0f;
                extraWobblePerStep = 0.01f;
                stepDistance = 0.3f;
                break;

            case 2:
                timeMultiplier = 5.0f;
                extraWobblePerStep = 0.02f;
                stepDistance = 0.3f;
                break;

            case 3:
                timeMultiplier = 5.0f;
                extraWobblePerStep = 0.03f;
                stepDistance = 0.3f;
                break;
        }

        GameReset();

        // Until CountdownComplete sets running, Update, FixedUpdate and the step handlers do
        // nothing.
        master.ShowCountdown(this.gameObject);
    }

    public void CountdownComplete()
    {
        running = true;
        StartGameTimer();
    }

    private void Wobble()
    {
        // Seconds since the last step, capped at 1 and inverted, so quick steps weigh more: a step
        // 0.2 s after the last gives 0.8, times 5 is 4, so on level 1 forceAmount becomes
        // (forceAmount + 0.01) * 5. A gap of a second or more only adds extraWobblePerStep.
        float timeDif = Time.time - targetSetTime;
        if (timeDif > 1.0f)
            timeDif = 1.0f;
        timeDif = 1.0f - timeDif;

        float timeMultiplier2 = timeDif * timeMultiplier;

        forceAmount = (forceAmount + extraWobblePerStep) * (1.0f + timeMultiplier2);

        targetSetTime = Time.time;
    }

    private void WobbleReset()
    {
        master.playerController.wobble = Vector3.zero;
    }


    public void StepLeft()
    {
        if (foot == Foot.right || foot == Foot.both)
        {
            if (running)
            {
                // The button just used drops to alpha 0.2 and the other rises to 0.5, marking
                // which foot goes next.
                stepLeftButton.guiTexture.color = new Color(0.5f, 0.5f, 0.5f, 0.2f);
                stepRightButton.guiTexture.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);

                foot = Foot.left;

                Wobble();

                iTween.moveBy(player, 1, 0, Vector3.forward * stepDistance);
            }
        }
    }

    public void StepRight()
    {
        if (foot == Foot.left || foot == Foot.both)
        {
            if (running)
            {
                stepLeftButton.guiTexture.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
                stepRightButton.guiTexture.color = new Color(0.5f, 0.5f, 0.5f, 0.2f);

                foot = Foot.right;

                Wobble();

                iTween.moveBy(player, 1, 0, Vector3.forward * stepDistance);
            }
        }
    }

    public void TriggerTarget()
    {
        if (running)
        {
            WobbleReset();

            GameSuccess();
        }
    }

    private void GameReset()
    {
    }

    private void GameSuccess()
    {
        // Accuracy measures the lean left unused out of 90: a peak of 30 passes 90 and 60 to
        // ToPercent, and peaks past 90 clamp to a spare of 0.
        SetAccuracy(master.ToPercent(90, 90 - Mathf.Clamp(maximumOverballance, 0f, 90)));
        EndGame(true, 0);
    }

    private void GameFail()
    {
        PlayHit(sfx[1]);
        EndGame(false, 2);
    }
}
