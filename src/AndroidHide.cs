/*
 * Disables its own game object on wake when running on Android.
 */
using UnityEngine;

public class AndroidHide : MonoBehaviour
{
	
	void Awake ()
    {
        if (Application.platform == RuntimePlatform.Android)
            gameObject.SetActive(false);
	}
}
