// Stand-in for Unity's standard on-screen Joystick (mobile standard assets), which no registry serves.
// Only the members the scripts call. A touch that begins inside the zone (the GUITexture's pixelInset,
// in screen pixels) holds the joystick until that finger lifts; position is its offset from the zone's
// centre, each axis -1..1.
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class Joystick : MonoBehaviour
{
	// A tap in the zone within this many seconds of the last one adds to tapCount.
	const float tapTime = 0.3f;

	public Vector2 position = Vector2.zero;
	public int tapCount = 0;
	public int lastFingerId = -1;

	private Boundary zone = new Boundary();
	private bool disabled = false;
	private float lastTapTime;

	public bool IsFingerDown()
	{
		return lastFingerId != -1;
	}

	// Releases the finger and ignores touches until Enable.
	public void Disable()
	{
		disabled = true;
		tapCount = 0;
		Release();
	}

	public void Enable()
	{
		disabled = false;
	}

	void Release()
	{
		lastFingerId = -1;
		position = Vector2.zero;
	}

	void Update()
	{
		if (disabled)
		{
			return;
		}

		if (tapCount > 0 && Time.time - lastTapTime > tapTime)
		{
			tapCount = 0;
		}

		Rect inset = gameObject.guiTexture.pixelInset;
		zone.min = new Vector2(inset.x, inset.y);
		zone.max = new Vector2(inset.x + inset.width, inset.y + inset.height);

		bool held = false;
		foreach (Touch touch in Input.touches)
		{
			if (touch.fingerId == lastFingerId)
			{
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					Release();
				}
				else
				{
					held = true;
					Follow(touch.position);
				}
			}
			else if (lastFingerId == -1 && touch.phase == TouchPhase.Began && Inside(touch.position))
			{
				lastFingerId = touch.fingerId;
				held = true;
				tapCount = tapCount > 0 ? tapCount + 1 : 1;
				if (touch.tapCount > tapCount)
				{
					tapCount = touch.tapCount;
				}
				lastTapTime = Time.time;
				Follow(touch.position);
			}
		}

		// A finger that is gone without an Ended phase lets go too.
		if (!held)
		{
			Release();
		}
	}

	bool Inside(Vector2 point)
	{
		return point.x >= zone.min.x && point.x <= zone.max.x && point.y >= zone.min.y && point.y <= zone.max.y;
	}

	void Follow(Vector2 point)
	{
		float halfWidth = (zone.max.x - zone.min.x) / 2;
		float halfHeight = (zone.max.y - zone.min.y) / 2;
		position.x = Mathf.Clamp((point.x - zone.min.x - halfWidth) / halfWidth, -1, 1);
		position.y = Mathf.Clamp((point.y - zone.min.y - halfHeight) / halfHeight, -1, 1);
	}
}
