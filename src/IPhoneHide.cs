using UnityEngine;

/// <summary>
/// Disables an object if running on device.
/// </summary>
public class IPhoneHide : MonoBehaviour
{
	// Destroy this object if we're running in the iPhone environment.

    void Awake()
    {
		// The check runs in Awake, so the object is removed before any Start on it runs.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Destroy(this.gameObject);
		}
    }
}
