using UnityEngine;

public class NavigateRod : MonoBehaviour {
	
	private GameObject gameController;
	public GameObject hinge;
	public GameObject rod;
	private bool fallen;
	
	void Start () {
		fallen = false;
	}
	
	void Update () {
		// Tilting more than 10 degrees either way on x or z counts as a fall, and the fall is
		// reported only once.
		if (!fallen && (Mathf.Abs(
			Mathf.DeltaAngle(0, rod.transform.localRotation.eulerAngles.x)) > 10.0f || 
			Mathf.Abs(Mathf.DeltaAngle(0, rod.transform.localRotation.eulerAngles.z)) > 10.0f)){
			// x rotation greater than 10 means rod has fallen
			fallen = true;
			hinge.SetActive(false);
			ShowShadow(false);
			// BackLink must be called first, or this call fails.
			gameController.SendMessage("RodFallen");
		}
	}
	
	public void ShowShadow (bool what) {
		GameObject shadow = rod.transform.FindChild("Rod shadow").gameObject;
		shadow.SetActive(what);
	}
	
	public void BackLink (GameObject what) {
		gameController = what;
	}
}
