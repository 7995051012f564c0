using UnityEngine;
using System.Collections;

public class Perimeter : Game 
{
	// Public references:
	public GameObject	marker;
	
	// Private variables
	private float		animTime;
	private float		animStep;
	private float		rotationDuration;
	private float		targetTime;
	private int			cellNumber;
	private bool		canTrigger = true;
	private int			cellCount = 32;
	
	// To rotate around square each cell needs to move at a certain direction 
	// on the pendant
	private Vector2[]	directions = new Vector2[]{	-Vector2.right * cellSize,
													-Vector2.up * cellSize,
													 Vector2.right * cellSize,
													 Vector2.up * cellSize,
													-Vector2.right * cellSize};
	
	// Store cell positions in array and rotate going through the loop
	private Vector3[]	positions = new Vector3[32];
	
	// Cell size - about the same as Statis and Soma for a seamless transition
	private static float cellSize = 0.39375f;
	
	// Use this for initialization
	void Start () 
	{	 
		gameName = GameInfo.GameId.Perimeter;
		if (master != null)
        {
            master.InitialiseGame();
        }
		InitialiseGame();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (doUpdate && running)
		{
			animTime += Time.deltaTime;
			UpdateAnimation();
		}
	
	}
	
	public void InitialiseGame()
	{
		StartGameTimer();
		PlayBed(sfx[0]);
		switch (level)
		{
			case 1:
				rotationDuration = 4f;
				break;
			case 2:
				rotationDuration = 3.5f;
				break;
			case 3:
				rotationDuration = 3f;
				break;
		}
		
		GameReset();
	}
	
	private void UpdateAnimation()
	{
		// The marker jumps a whole cell at a time, one cell per animStep seconds, and wraps every
		// rotationDuration seconds. Example: level 1 gives 4 / 32 = 0.125 s per cell, so animTime
		// 3.9 gives cell 31.
		cellNumber = (int)(animTime / animStep) % cellCount;
		marker.transform.position = positions[cellNumber];
	}
	
	// Fill positions array by creating 32 cell square
	// the last cell will be at the center where the marker starts
	private void FillPositions()
	{
		Vector3 position = marker.transform.position;
		
		// This loop writes to the cellNumber field, so it leaves that field at 32 until the next
		// UpdateAnimation.
		for (cellNumber = 0; cellNumber < cellCount; cellNumber++)
		{
			
			int cell = cellNumber % cellCount;
			// Picks a side of the square from the cell index. The offset of 4 starts the walk
			// halfway along the first side, so cells 0-3 use direction 0, cells 4-11 use direction
			// 1, and so on up to cells 28-31, which use direction 4.
			int direction = (cellNumber + 4) / (cellCount / 4);
			Vector2 directionToMove = directions[direction];
			
			// The Vector2's y component moves world z, so the square lies flat in the x-z plane.
			position = new Vector3(position.x + directionToMove.x, position.y, position.z + directionToMove.y);
			positions[cell] = position;
		}
	}
	
	public void TriggerTime()
	{
		if (doUpdate && canTrigger)
		{
			if (!running)
			{
				PlayHit(sfx[2]);
				canTrigger = false;
				StartCoroutine(crStartRunning());
			}
			else
			{
				running = false;
				PlayBed(sfx[2]);
				canTrigger = false;
				
				TensionDelay();
			}
		}
	}
	
	public IEnumerator crStartRunning()
	{
		yield return new WaitForSeconds(0.65f);
		running = true;
		canTrigger = true;
		PlayBedLoop(sfx[1]);
	}
	
	// checking to see if the player is at the 12 o clock position when they pressed the button
	private void CheckCorrect()
	{
		UpdateAnimation();
		// Cell 31 is the last cell of the loop, which is the start position.
		if (cellNumber == 31)
		{
			SetAccuracy(100);
			GameSuccess();
		}
		else 
		{
			GameFail();
		}
	}
	
	private void TensionDelay()
	{
		StartCoroutine(crTensionDelay());
	}
	
	/// <summary>
	/// The result is held back for 2 seconds. running is already false, so the marker stays on the
	/// cell where it stopped.
	/// </summary>
	private IEnumerator crTensionDelay()
	{
		yield return new WaitForSeconds(2.0f);		
		UpdateAnimation();
		
		CheckCorrect();
	}
	
	private void GameReset()
	{
		animTime = 0;
		// Example: level 2 gives 3.5 / 32 ≈ 0.109 s for each cell.
		animStep = rotationDuration / cellCount; // the rotation time divided by the cell count to get exact step distance
		FillPositions();
	}
	
	private void GameSuccess()
	{
		doUpdate = false;
		marker.renderer.enabled = false;
		PedestalColour("green");
		EndGame(true, 0);
	}
	
	private void GameFail()
	{
		doUpdate = false;
		marker.renderer.enabled = false;
		PedestalColour("red");
		EndGame(false, 0);
	}
}
