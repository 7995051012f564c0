/*
 * When touched, gives the scene's Pathfinder, found in Start, this object's position as its move
 * target and marks this object as the destination.
 */
using UnityEngine;

public class PathfinderTouch : MonoBehaviour {
	
	public Pathfinder pathfinder;
	
	void Start () {
		pathfinder = (Pathfinder)FindObjectOfType(typeof(Pathfinder));
	}

	void Update () {
	
	}

	public void OnTouch () {
		                
        pathfinder.touched = true;
        pathfinder.touchPos = gameObject.transform.position; // move to here
        pathfinder.moveHere = gameObject;
	}
}
