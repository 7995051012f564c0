/*
 * Shows a countdown bar as a one-column sprite sheet of 96 frames that it steps through over
 * duration seconds. ResetTimer rewinds the clock, and StartTimer and PauseTimer toggle running.
 * Update advances the frame and calls TimerZero once duration has passed. It also stops the timer
 * when master.isPaused is set, and the timer stays stopped until StartTimer.
 */
using UnityEngine;

public class TimerBarController : MonoBehaviour {
	
	private Master master;
	
	private int index;
	private int cellX;
	private int cellY;
	
	private double changeInterval;
	
	private int gridCells = 1;
	
	private int totalCells = 96;
	private float cellWidth;
	private float topOffset;
	
	private Vector2 textureLocation;
	private float cellHeight;
	private bool running;
	
	public bool reverse;
	
	private float animTimer;
	public bool expired;
	
	public double duration = 10.0;

	void Start () {
		master = (Master)FindObjectOfType(typeof(Master));
		
	    cellWidth = 1.0f / gridCells;
	    // With one column of 96 rows, cellHeight is 1/96 and topOffset is 95/96, so frame 0 is the
	    // top row.
	    cellHeight = 1.0f / (totalCells / gridCells);
		topOffset = 1.0f - cellHeight;
		renderer.material.mainTextureScale = new Vector2(cellWidth, cellHeight);
		UpdateAnimation();
		ResetTimer();
	}
	
	void Update () {
		if(running){
			animTimer += Time.deltaTime;
			
			index = (int)(animTimer / changeInterval);
			// With the default 10 seconds each frame lasts 10/96 ≈ 0.104 s, so at 5.05 s the frame
			// is 48.
			index = index % totalCells;

			if(reverse) index = totalCells - 1 - index;
			
			UpdateAnimation ();
			
			if(animTimer > duration){
				TimerZero();
			}
			
			if(master.isPaused){
				PauseTimer();
			}
		}
	}
	
	void UpdateAnimation () {
		cellY = index / gridCells;
		cellX = index - cellY * gridCells;
		
		textureLocation = new Vector2(cellX * cellWidth, topOffset - (cellY * cellHeight));
		renderer.material.mainTextureOffset = textureLocation;
	}
	
	public void ResetTimer () {
		animTimer = 0f;
		index = 0;
		
		// The interval is fixed here, so a new duration changes the frame rate only after the next
		// ResetTimer, while the expiry check reads duration directly.
		changeInterval = duration / totalCells;
		expired = false;
	}
	
	public void StartTimer(){
		running = true;
	}
	
	public void PauseTimer(){
		running = false;
	}
	
	public void TimerZero(){
		expired = true;
		running = false;
	}
}
