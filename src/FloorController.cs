using UnityEngine;

/// <summary>
/// The lit floor the games are played on. Mode 0 shows gameFloor; modes 1 think, 2 crazy, 3 fail,
/// 4 win and 5 take the money play their strip from modes[] frame by frame, and every mode colours
/// the lights with its entry in lightColours[].
/// </summary>
public class FloorController : MonoBehaviour {
	
	// Per mode: the animation strip, its grid (cells by cells frames), the frames used and the
	// light colour. Sized for the six modes so a scene that sets no art still switches.
	public Texture[] modes = new Texture[6];
	public int[] cells = new int[6];
	public int[] frames = new int[6];
	public Color[] lightColours = new Color[6];
	
	public Texture gameFloor;
	public Light[] lights = new Light[0];
	
	public double changeInterval = 0.1;
	// Holds the last frame instead of looping; cleared by switchMode, so set it after switching.
	public bool playOnce;
	
	private double defaultInterval;
	private int mode;
	private int index;
	private float cellSize;
	private bool animPlay;
	private float animTimer;
	
	void Awake () {
		defaultInterval = changeInterval;
	}
	
	void Update () {
		if(animPlay){
			animTimer += Time.deltaTime;
			index = (int)(animTimer / changeInterval);
			
			if(playOnce && index >= frames[mode]){
				index = frames[mode] - 1;
				animPlay = false;
			}
			else{
				index = index % frames[mode];
			}
			
			UpdateAnimation();
		}
	}
	
	void UpdateAnimation () {
		int cellY = index / cells[mode];
		int cellX = index - cellY * cells[mode];
		
		// The texture origin is at the bottom, so row zero is taken from the top edge.
		renderer.material.mainTextureOffset = new Vector2(cellX * cellSize, 1.0f - cellSize - (cellY * cellSize));
	}
	
	public void switchMode (int newMode) {
		mode = newMode;
		animTimer = 0f;
		index = 0;
		playOnce = false;
		
		if(mode < lightColours.Length){
			foreach(Light light in lights)
				light.color = lightColours[mode];
		}
		
		if(renderer == null) return;
		
		// Mode 0, and any mode whose strip is not laid out, shows the still game floor.
		animPlay = mode > 0 && mode < modes.Length && mode < cells.Length && mode < frames.Length && cells[mode] > 0 && frames[mode] > 0;
		
		if(animPlay){
			cellSize = 1.0f / cells[mode];
			renderer.material.mainTexture = modes[mode];
			renderer.material.mainTextureScale = new Vector2(cellSize, cellSize);
			UpdateAnimation();
		}
		else{
			renderer.material.mainTexture = gameFloor;
			renderer.material.mainTextureScale = new Vector2(1f, 1f);
			renderer.material.mainTextureOffset = Vector2.zero;
		}
	}
	
	public void ResetChangeInterval () {
		changeInterval = defaultInterval;
	}
}
