/*
 * Turns touches on a list entry into open or close toggles, or into scrolling of the whole list. A
 * touch that begins on the list latches its finger and makes the parent entry the scroll owner.
 * FixedUpdate then scrolls the list by that finger's movement.
 */
using UnityEngine;

public class GameButtonOpen : MonoBehaviour
{
	public GameButtonController parentButton;
	
	float timeDelay;
	int latchedTouchIndex;
	
	public void OnTouch(Touch touch)
	{
		// Screen y grows upward, so only touches below the mask's bottom edge count.
		bool touchOnMe = touch.position.y < parentButton.maskBottom;
		
		if(touch.phase == TouchPhase.Began)
		{
			if(touchOnMe)
			{
				latchedTouchIndex = touch.fingerId;
				parentButton.SetMeAsScrollController();
			}
		}
		else if(touch.phase == TouchPhase.Ended || (touch.phase == TouchPhase.Moved && touch.deltaPosition.sqrMagnitude < 2))
		{
			// Toggles are at least one second apart and are suppressed once the list has scrolled
			// during this touch.
			if(Time.time >= timeDelay + 1 && !parentButton.gameListController.hasScrolledDontOpen && touchOnMe)
			{
				parentButton.ToggleOpen();
				timeDelay = Time.time;
			}
		}
		
		if(touch.phase == TouchPhase.Ended)
		{
			parentButton.ClearScrollController();
		}
	}
	
	void FixedUpdate ()
	{
		if(parentButton.gameListController.scrollControllerIndex == parentButton.buttonIndex)
		{
			//find move scroll all buttons
			if(latchedTouchIndex != -1 && Input.touches.Length > 0)
			{
				
				foreach(Touch touch in Input.touches)
				{
					if(touch.fingerId == latchedTouchIndex)
					{

						if(touch.phase == TouchPhase.Moved)
						{
							Vector3 newTouchCoord = Camera.main.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.x, 550));
							Vector3 oldTouchCoord = Camera.main.ScreenToWorldPoint(new Vector3(touch.position.x - touch.deltaPosition.x, touch.position.x - touch.deltaPosition.y, 550));
							Vector3 offset = newTouchCoord - oldTouchCoord;
							// Only the vertical part of the world offset is applied.
							parentButton.gameListController.ScrollTo(Vector3.Scale(offset, Vector3.up));
						}
						break;
					}
				}
			}
		}
	}
}
