using UnityEngine;

/// <summary>
/// Sizes a Focus marker when it appears, to a random width between minMarkerSize and
/// maxMarkerSize; Focus sets both right after creating the marker.
/// </summary>
public class FocusMarkerController : MonoBehaviour {
	
	public float minMarkerSize;
	public float maxMarkerSize;
	
	void Start () {
		// The reveal marker only raises the minimum, so it appears at that size.
		if(maxMarkerSize < minMarkerSize) maxMarkerSize = minMarkerSize;
		
		float size = Random.Range(minMarkerSize, maxMarkerSize);
		transform.localScale = new Vector3(size, 1f, size);
	}
}
