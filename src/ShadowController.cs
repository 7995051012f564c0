/*
 * Sets the world rotation to (90, 0, 0) every frame, undoing any rotation inherited from the
 * parent.
 */
using UnityEngine;

public class ShadowController : MonoBehaviour {
	
	void Update () {
		transform.eulerAngles = new Vector3(90f, 0f, 0f);
	}
}
