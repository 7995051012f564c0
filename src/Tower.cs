/*
 * A stacking game. Cubes are dragged one at a time into a goal, each placed cube unlocking the
 * next, while four reversed timer bars run for the level's duration. Update moves through Start,
 * Countdown, CountdownComplete, Stack and End, and CountdownComplete is entered when the countdown
 * calls back. Success needs every cube in the goal, none being dragged, all at rest and ordered
 * bottom to top in array order, with accuracy reduced for depth away from -0.83. Otherwise the
 * game fails when the time runs out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tower : Game
{

    public GameObject[] timerObject;
    public GameObject[] cubes;
    public GameObject collisionEnabler;
    public GameObject goal;

    private TimerBarController[] timerController = new TimerBarController[4];
    private List<DragControl> dragControllers = new List<DragControl>();
    private TowerGoal goalController;
    float animTime;
    float duration;
    float accuracy = 100f;

    bool itemOutPlayed;

    enum State
    {
        Start,
        Countdown,
        CountdownComplete,
        Stack,
        End
    };
    State state;

    // Use this for initialization
    void Start()
    {
        gameName = GameInfo.GameId.Tower;
        if(master != null)
        {
            master.InitialiseGame();
            master.GetPlayer();
        }
        
        // Four timer bars are read, so timerObject needs at least four entries.
        for (int i = 0; i < 4; i++)
        {
            timerController[i] = (TimerBarController)timerObject[i].GetComponent(typeof(TimerBarController));
        }

        TowerCollisionEnabler TCE = (TowerCollisionEnabler)collisionEnabler.GetComponent(typeof(TowerCollisionEnabler));
        TCE.BackLink(this.gameObject);

        foreach (GameObject go in cubes)
        {
            DragControl dc = (DragControl)go.GetComponent(typeof(DragControl));
            dc.BackLink(this.gameObject);
            // Cubes start by ignoring collisions with each other; EnableCollisions and
            // DisableCollisions later switch this for one cube against all the others.
            foreach (GameObject g in cubes)
            {

                if (go != g)
                {
                    Physics.IgnoreCollision(go.collider, g.collider);
                }
            }
            // Every cube starts locked; the first is unlocked when the countdown ends and
            // GoalItemIn unlocks the rest in order.
            dc.canInteract = false;
            dragControllers.Add(dc);
        }

        goalController = (TowerGoal)goal.GetComponent(typeof(TowerGoal));
        goalController.BackLink(this.gameObject);


        InitialiseGame();
    }

    // Update is called once per frame
    void Update()
    {
    
        switch (state)
        {
            

            case State.Start:
                if (master != null)
                    master.ShowCountdown(this.gameObject);
                state = State.Countdown;
                break;

            case State.Countdown:
                //waiting
                break;

            case State.CountdownComplete:
                PlayBedLoop(sfx[0]);
                StartGameTimer();

                for (int i = 0; i < 4; i++)
                {
                    // Each bar gets the same duration that ends the round in the Stack state.
                    timerController[i].duration = duration;
                    timerController[i].reverse = true;
                    timerController[i].ResetTimer();
                    timerController[i].StartTimer();
                }
                dragControllers[0].canInteract = true;
                state = State.Stack;
                break;

            case State.Stack:
                animTime += Time.deltaTime;

                // The stack is checked only once the goal counts every cube and none is being
                // dragged.
                if (goalController.itemCount == dragControllers.Count)
                {
                    bool dragging = false;
                    foreach (DragControl dc in dragControllers)
                    {
                        if (dc.dragging)
                        {
                            dragging = true;
                            break;
                        }
                    }
                    if (!dragging)
                    {
                        int carry = 1;
                        bool totalSuccess = true;
                        float measuredAccuracy = 100f;
                        // Cubes are walked in array order: each resting cube must sit no higher
                        // than the next, so cubes[0] must end at the bottom, and any moving cube
                        // fails the check for this frame.
                        foreach (GameObject go in cubes)
                        {
							if(go.rigidbody.velocity == Vector3.zero)
							{
                                if (carry < cubes.Length)
                                {
                                    if (go.transform.position.y > cubes[carry].transform.position.y)
                                    {
                                        totalSuccess = false;
                                        break;
                                    }
                                    // carry always points at the cube after go, so the last cube
                                    // has no neighbour to compare.
                                    carry++;
                                }
							}else{
								totalSuccess = false;
								break;
							}
                        // block accuracy measure
                        measuredAccuracy -= Mathf.Abs(-0.83f - go.transform.position.z)*10f;
                        }
                        // A failed check is not final: it runs again every frame until the stack
                        // settles or time runs out.
                        if (totalSuccess)
                        {
                            // Each cube checked costs 10 points per unit of depth away from z =
                            // -0.83, so a cube at z = -0.73 costs 1 point.
                            accuracy = measuredAccuracy;
                            state = State.End;
                            GameSuccess();
                        }

                    }

                }

                // The state test keeps a success on this frame from also triggering failure.
                if (animTime >= duration && state != State.End)
                {
                    state = State.End;
                    GameFail();
                }
                break;

            case State.End:
                break;
        }
    }

    void FixedUpdate()
    {

    }


    public void InitialiseGame()
    {
        state = State.Start;
        switch (level)
        {
            case 1:
                duration = 16f;
                break;
            case 2:
                duration = 15f;
                break;
            case 3:
                duration = 14f;
                break;
        }
        animTime = 0f;
    }

    public void CountdownComplete()
    {
        state = State.CountdownComplete;
    }

    public void EnableCollisions(GameObject cubeA)
    {
        foreach (GameObject cubeB in cubes)
        {
            if (cubeA != cubeB)
            {
                Physics.IgnoreCollision(cubeA.collider, cubeB.collider, false);
            }
        }
    }
    public void DisableCollisions(GameObject cubeA)
    {
        foreach (GameObject cubeB in cubes)
        {
            if (cubeA != cubeB)
            {
                Physics.IgnoreCollision(cubeA.collider, cubeB.collider, true);
            }
        }
    }

    /// <summary>
    /// itemCount is used as the index of the next cube to unlock, and nothing is unlocked once it
    /// reaches the cube count.
    /// </summary>
    public void GoalItemIn(GameObject cube)
    {
        int n = goalController.itemCount;
        if(n < dragControllers.Count)
            dragControllers[n].canInteract = true;
    }
    public void GoalItemOut(GameObject cube)
    {
        // The item-out sound plays at most once per game.
        if (!itemOutPlayed)
        {
            itemOutPlayed = true;
            PlayHit(sfx[3]);
        }
    }

    public void PickUp()
    {
        PlayHit(sfx[1]);
    }

    public void PutDown()
    {
        PlayHit(sfx[2]);
    }

    void HideTimers()
    {
        for(int i = 0; i < 4; i ++)
        {
            timerController[i].renderer.enabled = false;
        }
    }

    void GameSuccess()
    {
        SetAccuracy(accuracy);
        StartCoroutine(crGameSuccess());
    }

    IEnumerator crGameSuccess()
    {
        yield return new WaitForSeconds(0.5f);
        HideTimers();
        PedestalColour("green");
        EndGame(true, 0f);
    }

    /// <summary>
    /// Failure plays sfx[1], the same sound as PickUp.
    /// </summary>
    void GameFail()
    {
        PlayHit(sfx[1]);
        StartCoroutine(crGameFail());
    }

    IEnumerator crGameFail()
    {
        yield return new WaitForSeconds(1f);
        HideTimers();
        PedestalColour("red");
        EndGame(false, 0f);
    }
}
