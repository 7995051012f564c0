/*
 * Plays a 3-2-1 countdown. Each step plays a tick sound, shows the number at double scale and
 * tweens it back to normal size, and the tween calls EndTransition to return to the Update state
 * for the next step. At zero it plays the final sound and calls Master.EndCountdown.
 */
using UnityEngine;

public class Countdown : MonoBehaviour
{

    private Master master;
    private int count = 3;
    public TextMesh countdown;
    public AudioClip[] sfx;

    private enum State
    {
        Start,
        Animate,
        Update,
        End
    };

    State state;

    // Use this for initialization
    void Awake()
    {
        master = (Master)FindObjectOfType(typeof(Master));
    }

    // Update is called once per frame
    void Update()
    {

        switch (state)
        {

            // state starts at Start, the enum default, so sfx[0] plays on the first frame.
            case State.Start:
                master.PlayHit(sfx[0]);
                state = State.Update;
                break;

            case State.Animate:
                break;

            case State.Update:
                if (count == 0)
                {
                    state = State.End;
                    master.PlayHit(sfx[2]);
                }
                else
                {
                    master.PlayHit(sfx[1]);
                    gameObject.transform.localScale = new Vector3(2f, 2f, 2f);
					countdown.text = count.ToString();
                    iTween.scaleTo(gameObject, 1f, 0f, new Vector3(1f, 1f, 1f), null, "EndTransition", null, gameObject, iTween.LoopType.none);
                    state = State.Animate;
                    count--;
                }
                break;

            // End stays the state, so EndCountdown is called on every frame while this component
            // runs.
            case State.End:
                master.EndCountdown();
                break;
        }

    }
    void EndTransition()
    {
        state = State.Update;
    }
}
