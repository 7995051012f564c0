/*
 * Animates a sprite sheet by moving the material's texture offset across a grid of cells, one cell
 * per changeInterval seconds. PlayIn and PlayOut set the direction and call Reset before enabling
 * playback. Update turns elapsed time into a frame index, and UpdateAnimation turns that index
 * into an offset. Unless loop is set, reaching the last frame calls PlayEnd.
 */
using UnityEngine;

public class MarkerController : MonoBehaviour {
	
	private int index;
	private int cellX;
	private int cellY;
	
	public double changeInterval = 0.04;
	
	public int gridCells = 16;
	public int totalCells = 16;
	
	private float cellWidth;
	private float topOffset;
	
	private Vector2 textureLocation;
	private float cellHeight;
	
	// control flow bools
	public bool reverse;
	public bool animPlay;
	public bool loop;
	
	private float animTimer;
	
	void Awake(){
	    cellWidth = 1.0f / gridCells;
	    // Integer division gives the row count: 16 cells at 16 per row is one row, so cellHeight
	    // is 1 and topOffset is 0.
	    cellHeight = 1.0f / (totalCells / gridCells);
		
		topOffset = 1.0f - cellHeight;
		
		renderer.material.mainTextureScale = new Vector2(cellWidth, cellHeight);
	}
		
	void Update() {
		if(animPlay){
			animTimer += Time.deltaTime;
			
			index = (int)(animTimer / changeInterval);
			index++;
			
			if(!loop && (index >= totalCells)){
				if(!reverse) index = (totalCells-1);
				PlayEnd();
			}
			else{
				index = index % totalCells;
			}
			
			UpdateAnimation();
		}
	}
	
	void UpdateAnimation () {
		// This mirrors index in place; Update recomputes index from animTimer each frame, so the
		// mirroring never stacks.
		if(reverse) index = totalCells - index;
		
		index = Mathf.Clamp(index, 0, totalCells);
		
		cellY = index / gridCells;
		cellX = index - cellY * gridCells;
		
		textureLocation = new Vector2(cellX * cellWidth, topOffset - (cellY * cellHeight));
		renderer.material.mainTextureOffset = textureLocation;
	}
	
	void Reset () {
		animTimer = 0;
		
		if(!reverse) index = (totalCells-1);
		else index = 1;
		
		UpdateAnimation();
	}
	
	public void PlayIn () {
		reverse = true;
		Reset();
		animPlay = true;
	}
	
	public void PlayOut () {
		reverse = false;
		Reset();
		animPlay = true;
	}
	
	public void PlayEnd () {
		animPlay = false;
	}
	
}
