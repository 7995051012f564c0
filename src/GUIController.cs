using System;
using UnityEngine;

/// <summary>
/// Sends OnGUITouch to the GUIElement under a left click on the main camera.
/// </summary>
public class GUIController : MonoBehaviour 
{

    GUIElement FindGUIElement(Camera camera, Vector3 mousePosition) 
    {
        Rect r = camera.pixelRect;
        // Clicks outside the camera's viewport, or on a camera with no GUILayer, hit nothing.
        if (!r.Contains(mousePosition))
            return null;

        // Assuming camera has a GUILayer,
        // send a ray into it at the point we clicked, and see what gets hit...
        GUILayer gl = (GUILayer)camera.GetComponent(typeof(GUILayer));
        if (!gl)
            return null;

        return gl.HitTest(mousePosition);
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0) && Camera.main)
        {
            GUIElement thisElement = FindGUIElement(Camera.main, Input.mousePosition);
            if (thisElement)
                thisElement.SendMessage("OnGUITouch", SendMessageOptions.DontRequireReceiver);
        }
    }

}
