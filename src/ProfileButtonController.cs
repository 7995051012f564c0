/*
 * Drives one profile button: UpdateDisplay shows the profile's name, lives, game number and star
 * average, first resetting a profile whose run has ended. A touch that ends on the button locks
 * every button through ProfilesController, plays a short fade and push, and 0.15 seconds later
 * makes Master select that profile and either load practice game select or restart the challenge
 * flow.
 */
using UnityEngine;
using System.Collections;

public class ProfileButtonController : MonoBehaviour {

	private Master master;
	public TextMesh nameText;
	public TextMesh gameNumberText;
	public GameObject stars;
	public GameObject lives;
	public ProfilesController profilesController;

	StarsController starsController;
	LivesController livesController;

	GameState gameState;
	bool pressed = false;
	bool isPractice = false;
	public bool canInteract = true;

	string[] profileNames = new string[4];

	void Awake() {
		master = (Master) FindObjectOfType(typeof(Master));
		starsController = (StarsController) stars.GetComponent(typeof(StarsController));
		livesController = (LivesController) lives.GetComponent(typeof(LivesController));
		profileNames[0] = Localise.Translate("Profile One");
		profileNames[1] = Localise.Translate("Profile Two");
		profileNames[2] = Localise.Translate("Profile Three");
		profileNames[3] = Localise.Translate("Profile Four");
	}

	/// <summary>
	/// Master and the child controllers are looked up again here because ProfilesController may
	/// call this before this object's Awake has run.
	/// </summary>
	public void UpdateDisplay(GameState passedGameState) {
		master = (Master) FindObjectOfType(typeof(Master));
		starsController = (StarsController) stars.GetComponent(typeof(StarsController));
		livesController = (LivesController) lives.GetComponent(typeof(LivesController));

		gameState = passedGameState;
		// A profile with no lives, a won game 7 or taken money is reset before it is displayed.
		if (gameState.lives <= 0 || (gameState.currentGameNumber >= 7 && gameState.lastGameWasWon) || gameState.moneyWasTaken)
		{
			gameState.ResetState();
		}

		livesController.DisplayNumber(gameState.lives);

		// profileNumber is 1-based, so profile 1 shows profileNames[0].
		nameText.text = profileNames[gameState.profileNumber - 1];
		gameNumberText.text = gameState.currentGameNumber + "/7";

		// isPractice is set by GoPracticeMode, which must be called before this for the practice
		// average to be used.
		int starAveragePercentage = gameState.GetGlobalStarAverage(master, isPractice);
		starsController.DisplayStars(starAveragePercentage);
	}

	public void GoPracticeMode() {
		lives.renderer.enabled = false;
		gameNumberText.renderer.enabled = false;
		isPractice = true;
	}

	public void OnTouch(Touch touch) {
		// Only a touch that ends on the button counts, and only while canInteract is true and no
		// press is in progress.
		if (!pressed && canInteract && touch.phase == TouchPhase.Ended) {
			Press();
		}
	}

	private void Press() {
		profilesController.LockOthers();

		pressed = true;

		iTween.fadeTo(this.gameObject, 0.15f, 0f, 0.7f, iTween.EasingType.easeInSine, iTween.LoopType.pingPong);

		Vector3 pos = this.gameObject.transform.localPosition + (Vector3.forward * 10);
		iTween.moveTo(this.gameObject, 0.15f, 0f, pos, iTween.EasingType.easeInOutSine, iTween.LoopType.pingPong);

		StartCoroutine(crUnPress());
	}

	IEnumerator crUnPress()
	{
		yield return new WaitForSeconds(0.15f);
		pressed = false;
		
		master = (Master) FindObjectOfType(typeof(Master));
		// Profiles are rebuilt before the pick, so Master's gameState is a fresh GameState for
		// this profile number, not the one this button displayed.
		master.currentProfileIndex = gameState.profileNumber - 1;
		master.LoadProfiles();
		master.gameState = master.profiles[master.currentProfileIndex];

		if (master.currentPlayMode == Master.PlayMode.Practice) {
			master.LoadLevel("Practice game select");
		} else {
			// challenge
			master.challengeController = new ChallengeController(master);
			master.challengeController.UpdateChallengeGameState();
		}
	}
}
