/*
 * Runs a timed balancing round in which the camera's pitch both rotates the player and decides
 * failure. FixedUpdate turns pitch plus a sine wobble into a growing rotation that it hands to the
 * player controller. Update fails the round when pitch leaves the allowed band and succeeds once
 * time runs out. CountdownComplete sets running, which both update loops need before they do any
 * work.
 */
using UnityEngine;
using System.Collections;

		public class Balance : Game
		{
		
		public GameObject ballanceIndicator;
		
		private Vector3 rotationTarget;
		private float targetSetTime;
		
		private float forceAmount;
		private float forceWeight;
		
		private float animTime;
		private float balanceDuration;
		private float maximumOverballance;
		
		public GameObject[] timerObject;
		private TimerBarController[] timerController = new TimerBarController[4];
		
		private float amplitude = 0.5f;
		private float frequency = 1f;
		private float wobble;
		
		void  Start()
		{
				gameName = GameInfo.GameId.Balance;
				
				if (master != null)
				{
				master.InitialiseGame();

				master.GetPlayer();
				}
				
				for(int i = 0; i < 4; i++)
					timerController[i] = (TimerBarController)timerObject[i].GetComponent(typeof(TimerBarController));
				
				InitialiseGame();
		}
		
		
		void  Update()
		{
				if(doUpdate && running)
				{
	    		animTime += Time.deltaTime;
					
	    		float tiltAngle = Camera.main.transform.localEulerAngles.x;
	    		// An Euler x between 325 and 360 (-35 to 0 degrees) fails the round and slides the
	    		// player 0.8 units back over one second.
	    		if(tiltAngle > 325 && tiltAngle < 360)
	    			{
						iTween.moveBy(player, 1, 0, Vector3.forward * -0.8f);
	    				GameFail();
							
	    			}
	    			
	    		// Pitch between 70 and 180 degrees is the other failure band, and it slides the
	    		// player forward instead.
	    		if(tiltAngle > 70 && tiltAngle < 180)
	    			{
						iTween.moveBy(player, 1, 0, Vector3.forward * 0.8f);
	    				GameFail();
	    			}
					
	    		// Keeps the largest raw Euler x seen this round, which GameSuccess clamps to 0–90
	    		// before scoring.
	    		if(Mathf.Abs(tiltAngle) >= maximumOverballance)
	    			{
						maximumOverballance = Mathf.Abs(tiltAngle);
	    			}
					
	    			if(running && animTime >= balanceDuration)
						GameSuccess();
								
    		}
					
		}
		
		void  FixedUpdate()
		{
					if(doUpdate)
					{
					    
					    	if(running)
					    		{
					    	
							// With amplitude 0.25 and frequency 2, the wobble swings between -0.25
							// and 0.25 and repeats every 4 seconds.
							wobble = amplitude * Mathf.Sin((animTime / frequency) * Mathf.PI);
							
					    		float tilt = Camera.main.transform.eulerAngles.x;
					    		// Folds Euler x into -180..180.
					    		if(tilt > 180f)
					    			tilt -= 360f;

					    		// Maps 45 degrees to +10, doubles sensitivity and caps at ±80; for
					    		// example, a pitch of 30 gives (30-45)·2+10 = -20.
					    		tilt = Mathf.Clamp((tilt - 45f) * 2f + 10f, -80f, 80f);
					    		
								// A higher forceWeight damps the push: at level 1, +10 becomes
								// 10/300 ≈ 0.033 per step, added on top of earlier steps.
								forceAmount = tilt/forceWeight;
								rotationTarget.y += forceAmount + wobble;
								
						master.playerController.wobble = rotationTarget;
						
								}
							else
								{
								wobble = 0;
								}
					}
					else
					{
					wobble = 0;
					}
		}
		
		public void  InitialiseGame()
		{
				PlayBed(sfx[0]);
				switch (level)
				{
						case 1:
						amplitude = 0.25f;
						frequency = 2f;
						forceWeight = 300;
						balanceDuration = 20;
						break;
						
						case 2:
						amplitude = 0.25f;
						frequency = 2f;
						forceWeight = 250;
						balanceDuration = 20;
						break;
						
						case 3:
						amplitude = 0.25f;
						frequency = 2f;
						forceWeight = 200;
						balanceDuration = 20;
						break;
				}
				
				GameReset();
				master.ShowCountdown(this.gameObject);
		}
		
		public void  CountdownComplete()
		{
			for(int i = 0; i < 4; i++)
				{
			    timerController[i].duration = balanceDuration;
			    timerController[i].reverse = true;
				timerController[i].ResetTimer();
				timerController[i].StartTimer();
				}
				
				running = true;
				
				StartGameTimer();
		}
		
		void  HideTimers()
		{
		for(int i = 0; i < 4; i++)
				timerController[i].renderer.enabled = false;
		}
		
		void  WobbleReset()
		{
		master.playerController.wobble = Vector3.zero;
		}
		
		public void  TriggerTarget()
		{
				if(running)
				{
				WobbleReset();
				GameSuccess();
				}
		}
		
		void  GameReset()
		{
				this.animTime = 0;
				this.maximumOverballance = 0;
		}
		
		void  GameSuccess()
		{
			
				doUpdate = false;
				running = false;
				
				// Passes 90 and 90 minus the worst clamped pitch, so a worst pitch of 30 passes
				// 60.
				SetAccuracy(master.ToPercent(90f, (90f - Mathf.Clamp(maximumOverballance, 0f, 90f))));
				
	    		StartCoroutine(crGameSuccess());
		}

		IEnumerator  crGameSuccess()
		{ 
				// Pauses half a second before hiding the timers; GameFail waits a full second.
				yield return new WaitForSeconds (0.5f);
				HideTimers();
				EndGame(true, 0);
		}
		
		void  GameFail()
		{
				PlayHit(sfx[1]);
				doUpdate = false;
				running = false;
				
				StartCoroutine(crGameFail());
		}

		IEnumerator  crGameFail()
		{
				yield return new WaitForSeconds(1f);
				HideTimers();
				EndGame(false, 0);
		}

		}
