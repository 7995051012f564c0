/*
 * Drives one entry in the scrollable game list. It fills a stats text from a template and a star
 * display for one game, and animates its inner panel and its position with iTween.
 * GameListController creates each entry and assigns gameListController and buttonIndex. It also
 * decides which entry opens or closes. This class reports taps back through ToggleOpen and records
 * which entry owns scrolling on the list controller.
 */
using UnityEngine;
using System.Collections;

public class GameButtonController : MonoBehaviour
{
	public GameListController gameListController;
	public int buttonIndex;
	public TextMesh nameText;
	public TextMesh gameStatsText;
	public GameObject stars;
	public GameObject enterButton;
	public GameObject inner;
	public float maskBottom;
	
	private StarsController starsController;
	private Button3D enterCubeButton;
	
	private TextAsset statsTemplateAsset;
	/// <summary>
	/// This is uppercased once in Awake and never modified. Each UpdateDisplay fills a local copy,
	/// so the placeholders survive for the next call.
	/// </summary>
	private string statsTemplate;

	private bool open = false;
	private Vector3 originalPosition;
	/// <summary>
	/// This is how far, in local units, entries below an opened one move down.
	/// </summary>
	float offset = 180;

	// Use this for initialization
	void Awake ()
	{
		starsController = (StarsController) stars.GetComponent(typeof(StarsController));
		enterCubeButton = (Button3D) enterButton.GetComponent(typeof(Button3D));
		
		//load the game stats template
		statsTemplateAsset = (TextAsset) Resources.Load("TextTemplates/GameStatistics");
		statsTemplate = statsTemplateAsset.text.ToUpper();

		// Cached so Open and Close can return the entry to its laid-out spot.
		originalPosition = transform.localPosition;
	}
	
	void Start()
	{
		// Start runs after the list controller has assigned maskBottom during instantiation, so
		// the enter button receives that value.
		enterCubeButton.messageIsLevelName = true;
		enterCubeButton.maskBottom = maskBottom;
	}

	public void UpdateDisplay(GameInfo.GameId gameId, HighScore highScore, GameStat stat)
	{
		//set values into display parts
		enterCubeButton.gameId = gameId;
		
		//make the message the proper key word thats resolved the same as until play starts
		enterCubeButton.message = "Practice game intro";
		
		nameText.text = Localise.Translate(GameInfo.GetNameString(gameId));

		//find best score
		Score bestScore = new Score();
		// The first score with this gameId wins, not the highest. With no match, a default Score
		// is used.
		foreach(Score nextScore in highScore.scores)
		{
			if(nextScore.gameId == gameId)
			{
				bestScore = nextScore;
				break;
			}
		}

		//replace dynamic elements in a copy, so the template keeps them for the next update
		string statsTemplate = this.statsTemplate;
		// Placeholders are replaced as plain text, not through string.Format. For example,
		// accuracy 7.5 prints as "07.5%" and time 12.3 prints as "12.30".
		statsTemplate = statsTemplate.Replace("{0}", string.Format("{0:00.0}%", (float) bestScore.accuracy));
		statsTemplate = statsTemplate.Replace("{1}", string.Format("{0:0.00}", (float) bestScore.time));
		
		string nas = Localise.Translate("n/a");
		
		// An average accuracy of -1 marks a stat with no averages, so all three fields show the
		// translated n/a.
		if((float) stat.averageAccuracy == -1)
		{
			statsTemplate = statsTemplate.Replace("{2}", nas);
			statsTemplate = statsTemplate.Replace("{3}", nas);
			statsTemplate = statsTemplate.Replace("{4}", nas);
		}
		else
		{
			statsTemplate = statsTemplate.Replace("{2}", string.Format("{0:00.0}%", (float) stat.averageAccuracy));
			
			// Games without timing show n/a for average time even when other averages exist.
			if(GameInfo.GetHasTime(gameId))
			{
				statsTemplate = statsTemplate.Replace("{3}", string.Format("{0:0.00}", (float) stat.averageTime));
			}
			else
			{
				statsTemplate = statsTemplate.Replace("{3}", string.Format(nas));
			}
			
			statsTemplate = statsTemplate.Replace("{4}", string.Format("{0:0.00}", (float) stat.averageAttempts));
		}

		//set new text
		gameStatsText.text = statsTemplate;
		
		//update stars display on cube
		starsController.DisplayStars(stat.GetAggregatedStars(bestScore));
	}
	
	public void ToggleOpen()
	{
		//ignore if pressing the start button
		if(enterCubeButton.pressed)
		{
			// This stops a tap on the enter button from also toggling the panel.
			return;
		}
		
		if(!open)
		{
			gameListController.OpenButton(buttonIndex);
		}
		else
		{
			gameListController.CloseButton();
		}
	}
	
	public void ShowInner(bool show)
	{
		// Alpha drops to 0 at once, so a panel being shown starts invisible and Open's fade brings
		// it in.
		iTween.fadeTo(inner, 0, 0, 0, iTween.EasingType.linear, iTween.LoopType.none);
		
		inner.SetActive(show);
		
		// Only direct children of inner are toggled here.
		for(int c=0; c<inner.transform.GetChildCount(); c++)
		{
			GameObject child = inner.transform.GetChild(c).gameObject;
			child.SetActive(show);
		}
	}
	
	public bool Close(bool shift)
	{
		bool closing = false;
		if(open)
		{
			//close
			open = false;
			// The fade lasts 0.1 seconds, and killInner deactivates after the same 0.1 seconds, so
			// the fade finishes first.
			iTween.fadeTo(inner, 0.1f, 0f, 0, iTween.EasingType.easeInSine);
			
			StartCoroutine(killInner(0.1f));
			
			closing = true;
		}

		//move from position
		Vector3 targetPosition = originalPosition;
		// Shifted entries move 180 below their original spot straight away. Others return to the
		// original spot after a 0.2 second delay.
		if(shift)
		{
			targetPosition = originalPosition - Vector3.up * offset;
			iTween.moveTo(this.gameObject, 0.2f, 0, targetPosition, iTween.EasingType.easeInOutSine, iTween.LoopType.none);
		}
		else
		{
			iTween.moveTo(gameObject, 0.2f, 0.2f, targetPosition, iTween.EasingType.easeInOutSine, iTween.LoopType.none);
		}

		// This is true only if the entry was open, and OpenButton uses it.
		return closing;
	}
	
	IEnumerator killInner(float delay)
	{
		yield return new WaitForSeconds(delay);
		ShowInner(false);
	}
	
	public void Open()
	{		
		// Calling Open on an entry that is already open does nothing.
		if(!open)
		{
			//open
			open = true;
			ShowInner(true);
			iTween.fadeTo(inner, 0.2f, 0.4f, 1, iTween.EasingType.easeInSine, iTween.LoopType.none);
			
			//move from position
			Vector3 targetPosition = originalPosition;
			iTween.moveTo(this.gameObject, 0.2f, 0.2f, targetPosition, iTween.EasingType.easeInOutSine, iTween.LoopType.none);
		}
	}
	
	public void SetMeAsScrollController()
	{
		// Marks this entry as the one whose latched touch drives list scrolling.
		gameListController.scrollControllerIndex = buttonIndex;
	}
	
	public void ClearScrollController()
	{
		gameListController.scrollControllerIndex = -1;
		// Also clears the scroll flag so the next tap can open an entry again.
		gameListController.hasScrolledDontOpen = false;
	}
	
}
