/*
 * Runs one play session in a scene. In Awake it finds the Master, locks rotation, stops sound and
 * registers its GameObject as master.gameController, so Master can call back. It then sets the
 * level, creates a fresh Score and asks Master to initialise the game. EndGame reads the time
 * since StartGameTimer and the accuracy stored by SetAccuracy. It stamps the Score, updates lives
 * or attempt counts in master.gameState, and after a delay hands the Score to Master. The class
 * also owns the scene's AudioSource for effects and background beds, opens a number-pad keyboard
 * on request and recolours the scene lights.
 */
using UnityEngine;
using System.Collections;

public class Game : MonoBehaviour
{
	public bool doUpdate = true;
	public Master master;
	public GameObject player;
	public AudioClip[] sfx;
	//game settings
	public int level;
	public Score score;
	public GameInfo.GameId gameName;
	public GameObject accuracyDetector;
	
	//variables
	public bool running;
	public float gameStartTime;
	public TouchScreenKeyboard keyboard;

	public Light pedestalLight;
	public Light centralLight;
	public Light[] colourChangingLights;

	void Awake()
	{
		//make sure there is an audio source
	
		if(audio == null)
		{
			// The audio shortcut used below is null when no AudioSource is attached, so one is
			// added before volume or clips are set.
			gameObject.AddComponent(typeof(AudioSource));
		}
		
		//locate the master
		master = (Master) FindObjectOfType(typeof(Master));
		// Every later method that touches master or score relies on this block having run.
		if(master != null)
		{
			audio.volume = master.sound.volume;
			
			//lock rotation
			master.LockKeyboardRotation();
			master.LockRotation();
			
			//find the player marker
			player = GameObject.Find("Player");
			
			//get the accuracy detecter reference
			if(accuracyDetector != null)
			{
				//link
				AccuracyDetector ad = (AccuracyDetector) accuracyDetector.GetComponent(typeof(AccuracyDetector));
				ad.BackLink(gameObject);
			}
			
			//stop all sound
			master.StopSound();
			
			//register reference to ourselves so Master can call us back
			master.gameController = gameObject;
			
			//get level from profile (temp)
			if(master.currentPlayMode == Master.PlayMode.Challenge)
			{
				//set from player
				level = master.gameState.skillLevel;
			}
			else
			{
				//default to standard 2
				level = (int) 2;
			}
			
			//initialise our score data
			score = new Score();
			score.profileId = master.gameState.profileId;
			score.time =  0;

			//initialise difficulty
			master.InitialiseGame();
			
			//mask all shadow projectors against player
			MaskShadows();
			
		}
	}

	public void MaskShadows()
	{
		//remove shadows from player onto cube background
		int playerLayer = 0;
		int cubeLayer = 2;
		
		// Layers 0 and 2 become bits 1 and 4, so finalMask is 5, and every Projector in the scene
		// ignores both layers.
		int layerMask1 = 1 << playerLayer;
		int layerMask2 = 1 << cubeLayer;
		
		int finalMask = layerMask1 | layerMask2;
		
		//get all projectors
		Object[] projectors = FindObjectsOfType(typeof(Projector));
		foreach(Projector nextProjector in projectors)
		{
			nextProjector.ignoreLayers = finalMask;
		}
	}
	
	public void StartGameTimer()
	{
		
		gameStartTime = Time.time;
		
	}
	
	public void EndGameTimer()
	{
		// This is measured from the last StartGameTimer call. If that was never called,
		// gameStartTime is 0 and this is the time since startup.
		float elapsedTime = Time.time - gameStartTime;
		
		score.time = elapsedTime;
		
	}
	
	//
	// COMPLETION EVENTS --------------------------------------
	//
	
	public void SetAccuracy(float accuracy)
	{
		score.accuracy = accuracy;
	}
	
	public void EndGame(bool success, float delay = 0)
	{
		EndGameTimer();
		
		running = false;
		doUpdate = false;
		
		score.success = success;
		score.profileNumber = master.gameState.profileNumber;
		score.profileId = master.gameState.profileId;
		
		score.gameId = gameName;
		score.dateStamp = System.DateTime.Now;
		score.level = level;
		// Practice is derived from the play mode, so any other mode counts as non-practice here.
		score.practice = master.currentPlayMode == Master.PlayMode.Practice;
		
		//tell the subsystems
		if(master.currentPlayMode == Master.PlayMode.Practice)
		{
			//practice mode attempts
			master.gameState.practiceAttempts ++;
			score.attempts = master.gameState.practiceAttempts;
		}
		else
		{
			// Trial runs change neither lives nor attempts. Otherwise a failure costs one life and
			// every run adds an attempt, so lives 3 and attempts 1 become 2 and 2 after a failure.
			if (!master.gameState.isTrialRun && !success) {
				master.gameState.lives --;
			}
			if (!master.gameState.isTrialRun) {
				master.gameState.attempts ++;
			}
			score.attempts = master.gameState.attempts;
		}

		// The Score is complete before the coroutine starts, so the delay only postpones the mood
		// change and the hand-off to master.GameEnd.
		StartCoroutine(crGameEnd(success, delay));
	}
	
	IEnumerator crGameEnd(bool success, float delay)
	{
		
		yield return new WaitForSeconds(delay);
		
		if(success)
		{
			master.MoodSuccess();
		}
		else
		{
			master.MoodFail();
		}
		
		master.GameEnd(score);
	}
	

	
	//
	// SOUND FX ----------------------------------------------
	//
	
	public void PlayHit(AudioClip clip)
	{
		// PlayOneShot plays over a running bed without replacing audio.clip.
		audio.PlayOneShot(clip);
		
	}
	
	public void PlayBed(AudioClip clip)
	{
		// Beds share the single clip slot, so starting one replaces any current bed.
		audio.clip = clip;
		audio.loop = false;
		audio.Play();
		
	}
	
	public void PlayBedLoop(AudioClip clip)
	{
		audio.clip = clip;
		audio.loop = true;
		audio.Play();
	}
	
	public void StopSound()
	{
		audio.Stop();
	}
	
	public void RequestInput()
	{
		master.FreeKeyboardRotation();
		StartCoroutine(crRequestInput());
	}
	
	IEnumerator crRequestInput()
	{
		// Rotation is freed first, and the keyboard opens a quarter second later.
		yield return new WaitForSeconds(0.25f);
		keyboard = TouchScreenKeyboard.Open("", TouchScreenKeyboardType.NumberPad, false, false, false);
	}
	
	public void PedestalColour(string color)
	{
		// Unrecognised names leave this white. Every colour here uses alpha 0.
		Color pedestalColour = new Color(1, 1, 1, 0);
		switch(color)
		{
		case "white":
			pedestalColour = new Color(1f, 1f , 1f, 0f);
			break;
		case "blue":
			pedestalColour = new Color(0f, 0.5f , 1f, 0f);
			break;
		case "green":
			pedestalColour = new Color(0f, 1f , 0.0f, 0f);
			break;
		case "red":
			pedestalColour = new Color(1f, 0f , 0.0f, 0f);
			break;
		default:
			break;
		}
		if (pedestalLight != null)
			pedestalLight.color = pedestalColour;
		
		if (centralLight != null)
			centralLight.color = pedestalColour;
		
		// Unlike the two single lights, this array has no null check.
		foreach (Light light in colourChangingLights)
			light.color = pedestalColour;
	}
}
