/*
 * Keeps this object in front of the main camera each physics step, holdDistance along the ray
 * through holdLocation, facing away from the camera and matching its roll.
 */
using UnityEngine;

public class GUILockToCamera : MonoBehaviour
{
	Master master;
	public UnityEngine.Vector2 holdLocation = new UnityEngine.Vector2(0, 0);
	public float holdDistance = 10f;
	
	void Awake()
	{
		master = (Master) FindObjectOfType(typeof(Master));
		// Turns holdLocation from a fraction of half the screen into pixels measured from the
		// centre. For example, (1, 0) with a screen centre of (512, 384) gives (1024, 384).
		holdLocation = master.screenCentre + new Vector2(master.screenCentre.x * holdLocation.x, master.screenCentre.y * holdLocation.y);
		UpdatePos();
	}
	
	void FixedUpdate ()
	{
		UpdatePos();
	}
	
	void UpdatePos()
	{
		Ray ray = Camera.main.ScreenPointToRay(holdLocation);
		Vector3 pointAlongRay = ray.GetPoint(holdDistance);
		transform.position = pointAlongRay;
		transform.LookAt(Camera.mainCamera.transform.position);
		transform.Rotate (Vector3.up * 180f, Space.Self);
		transform.Rotate (Vector3.forward 
		* 		  Camera.main.transform.eulerAngles.z, Space.Self);

		}
}
