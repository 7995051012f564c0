using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Builds the practice list: one entry per active game in alphabetical order, then handles
/// scrolling and open/close.
/// </summary>
public class GameListController : MonoBehaviour
{
	public Master master;
	public GameObject gameButtonPrefab;
	
	private List<GameButtonController> gameButtons = new List<GameButtonController>();
	
	public int scrollControllerIndex = -1;
	public Vector3 scrollTop;
	public Vector3 scrollCentre;
	public Vector3 scrollBottom;
	public Vector3 scrollExtents;
	public Vector3 scrollPortal = new Vector3(0, 180, 0);
	private HighScore filteredHighScore;
	public GameObject mask;
	public float maskBottom;
	
	public bool hasScrolledDontOpen;

	// Use this for initialization
	void Awake ()
	{
		master = (Master) FindObjectOfType(typeof(Master));
		
		//filter out the current user's practice results
		filteredHighScore = new HighScore("HighScore", master);
		int currentUserNumber = master.profiles[master.currentProfileIndex].profileNumber;
		//iterate through backwards removing all that are not for this user
		for(int s=filteredHighScore.scores.Count-1; s>=0; s--)
		{
			Score score = filteredHighScore.scores[s];
			// Keeps only practice scores of the current profile.
			if(score.profileNumber != currentUserNumber || !score.practice)
			{
				filteredHighScore.scores.Remove(score);
			}
		}

	}
	
	void Start()
	{
		//reset to practice mode as this mode has its own stars and any kind of launch event needs to return to a pure practice mode UI
		master.currentPlayMode = Master.PlayMode.Practice;
		master.gameState.practiceAttempts = 0;
		master.gameState.practiceSkillLevel = (int) 2;
		
		//get the game masks bottom
		if(mask != null)
		{
			// Bottom of the mask converted to screen y, which entries compare with touch
			// positions.
			Bounds bounds = mask.renderer.bounds;
			float bottom = bounds.center.y - bounds.extents.y;
			Vector3 screenRef = Camera.main.WorldToScreenPoint(new Vector3(0, bottom, 0));
			maskBottom = screenRef.y;
		}
		
		//instantiate all the button objects and position them
		int buttonIndex = 0;
		float buttonSeperation = 65;
		
		//add all available games to the list
		foreach(GameInfo.GameId gameId in GameInfo.GetGamesInAlphaOrder())
		{
			if(gameId != GameInfo.GameId.Unset)
			{
				//instantiate
				Vector3 newPosition = -Vector3.up * (buttonSeperation * buttonIndex);
				newPosition.z =  0 + (-0.001f * buttonIndex);
				GameObject newButton = (GameObject) Instantiate(gameButtonPrefab, newPosition, Quaternion.identity);
	
				gameButtons.Add((GameButtonController) newButton.GetComponent(typeof(GameButtonController)));
				
				//add new button to this object's hierarchy
				gameButtons[buttonIndex].gameObject.transform.parent = gameObject.transform;
				
				//get this button to update its display
				gameButtons[buttonIndex].gameListController = this;
				gameButtons[buttonIndex].buttonIndex = buttonIndex;
				gameButtons[buttonIndex].ShowInner(false);
	
				GameStat gameStat = master.gameStats.GetGame(gameId, true, master.profiles[master.currentProfileIndex].practiceSkillLevel);
				
				//parse out the right high score for our current user
				gameButtons[buttonIndex].UpdateDisplay(gameId, filteredHighScore, gameStat);
				gameButtons[buttonIndex].maskBottom = maskBottom;
	
				buttonIndex++;
			}
		}
		
		//establish scrolling locations
		scrollTop = gameButtons[0].gameObject.transform.position;
		scrollCentre = gameObject.transform.position;
		scrollBottom = gameButtons[gameButtons.Count-1].gameObject.transform.position;
		
		//get total distance available to scroll
		scrollExtents = scrollTop - scrollBottom - scrollPortal;
	}
	
	public void ScrollTo(Vector3 offset)
	{
		//convert for wierd platform differences
		offset = new Vector3(offset.x, offset.y, offset.z);
		
		Vector3 newPosition = gameObject.transform.position + offset;

		//if inside scroll bounds move it
		if(newPosition.y>0 && newPosition.y<scrollExtents.y)
		{
			//move to new position
			gameObject.transform.position += offset;
		}

		//limit the movements to the scroll extents
		if(newPosition.y < 0)
		{
			gameObject.transform.position = new Vector3(gameObject.transform.position.x, 0, gameObject.transform.position.z);
		}
		else if(newPosition.y > scrollExtents.y)
		{
			gameObject.transform.position = new Vector3(gameObject.transform.position.x, scrollExtents.y, gameObject.transform.position.z);
		}

		
		// Any scroll marks the gesture, so lifting the finger will not also open an entry.
		hasScrolledDontOpen = true;
	}
	
	public void OpenButton(int buttonIndex)
	{
		bool wasOpened = false;
		bool anyClosed = false;
		foreach(GameButtonController gbc in gameButtons)
		{
			if(gbc.buttonIndex != buttonIndex)
			{
				//close it & determine if we should shift it up
				bool shift = gbc.buttonIndex > buttonIndex;
				// Holds only the last closed entry's result, not a running "any".
				anyClosed = gbc.Close(shift);
			}
			else
			{
				//open it and move it into the centre
				gbc.Open();
				
				//get its position
				Vector3 pos = gbc.transform.position;
				// Opened entry is scrolled up to y = 30, or -150 once an earlier entry has
				// reported closing.
				float centreLine = 30;
				if(wasOpened)
				{
					centreLine = -150;
				}
				
				float distance = Mathf.Abs(pos.y - centreLine);
				
				//check if we need to scroll up
				if(pos.y < centreLine)
				{
					Vector3 targetPosition = transform.localPosition + Vector3.up * distance;
					iTween.moveTo(this.gameObject, 0.2f, 0.2f, targetPosition, iTween.EasingType.easeInOutSine, iTween.LoopType.none);
				}
			}
			
			if(anyClosed)
				wasOpened = true;
		}
	}
	
	public void CloseButton()
	{
		foreach(GameButtonController gbc in gameButtons)
		{
			gbc.Close(false);
		}
	}
	
}
