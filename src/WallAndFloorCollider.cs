/*
 * Groups wall and floor objects. Awake makes every listed collider ignore every other one, and
 * BackLink stores the controller and passes it, together with message and otherName, to each
 * object's WallAndFloorComponent.
 */
using UnityEngine;

public class WallAndFloorCollider : MonoBehaviour {
	public GameObject[] colliders;
	
	protected GameObject gameController;
	protected bool hasFiredOnce;
	
	public string message = "TriggerTarget";
	public string otherName = "Ball";

	void Awake () {
		foreach(GameObject go1 in colliders){
			foreach(GameObject go2 in colliders){
				if(go1 != go2) {
					Physics.IgnoreCollision(go1.collider, go2.collider);
				}
			}
		}
	}
	
	/// Init
	///
	private void Init () {
		foreach(GameObject go in colliders){
			WallAndFloorComponent component = (WallAndFloorComponent)go.GetComponent(typeof(WallAndFloorComponent));
			component.BackLink(gameController);
			component.message = message;
			component.otherName = otherName;
		}
	}
	
	/// BackLink
	///
	public void BackLink (GameObject what) {
		gameController = what;
		// These settings are copied only here, so later changes to message or otherName need
		// another BackLink call.
		Init();
	}
}
