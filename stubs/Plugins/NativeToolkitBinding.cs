// Stand-in for the native iOS toolkit plugin that Master calls on IPhonePlayer. This is a billing
// service: the stand-in answers unpaid. Its purchase screen buys nothing and only reports that it
// closed (HandleInAppPurchaseClose); it never reports a purchase.
using UnityEngine;

public enum AnimationType { Fade }
public enum AnimationSubtype { FromRightAnimation }

public static class NativeToolkitBinding
{
	public static void init()
	{
	}

	public static void setAnimationTypeAndSubtype(AnimationType type, AnimationSubtype subtype)
	{
	}

	public static void activateUIWithController(string controller)
	{
		Master master = (Master)Object.FindObjectOfType(typeof(Master));
		if (master != null)
		{
			master.SendMessage("HandleInAppPurchaseClose", SendMessageOptions.DontRequireReceiver);
		}
	}
}
