/*
 * Plays frame animations from a sprite sheet laid out as a grid of horizontalFrameCount by
 * verticalFrameCount cells, shown on either a renderer material or a UITexture. The component
 * holds a list of SpriteAnimation entries and the index of the current one. Each frame it hands
 * itself to that entry's Update, which works out the frame from elapsed time and moves the texture
 * offset or uvRect to the matching cell. ChangeAnimation switches entries by index or name and
 * rewinds them. An entry only advances while its state is Playing.
 */
using UnityEngine;

public class SpriteAnimationScript : MonoBehaviour {
	
	public int horizontalFrameCount = 6;
	public int verticalFrameCount = 5;
	
	public SpriteAnimation[] spriteAnimations;
	public int currentAnimationIndex = 0;
	public int currentAnimationFrame = 0;
	
	[HideInInspector]
	public UITexture uiTexture = null;
	
	void Start() {
		uiTexture = GetComponent<UITexture>();
		
		// The visible area is one cell, so a 6 by 5 sheet shows 1/6 of the width and 1/5 of the
		// height. The UITexture starts at offset 0.5 until a frame sets it.
		if (uiTexture == null)
			renderer.material.mainTextureScale = new Vector2(1f / horizontalFrameCount, 1f / verticalFrameCount);
		else
			uiTexture.uvRect = new Rect(0.5f, 0.5f, 1f / horizontalFrameCount, 1f / verticalFrameCount);
		
		ChangeAnimation(currentAnimationIndex, currentAnimationFrame);
		
		// Called here so a playing animation shows its cell right away instead of one frame later.
		Update();
	}
	
	// Update is called once per frame
	void Update () {
		
		//Exit if current animation index is out of bounds
		if (currentAnimationIndex < 0 || currentAnimationIndex >= spriteAnimations.Length)
			return;
		
		SpriteAnimation currentAnimation = spriteAnimations[currentAnimationIndex];
		currentAnimation.Update(this);
	}

	public void ChangeAnimation(int index) {
		ChangeAnimation(index, -1);
	}
	
	public void ChangeAnimation(int index, int startingFrame) {
		
		if (index >= 0 && index < spriteAnimations.Length) {
			currentAnimationIndex = index;
			
			// The start time is pushed back by startingFrame frames. With frameDuration 0.1 and
			// startingFrame 3, playback begins 0.3 s in. Setting currentFrameIndex to -1 makes the
			// next Update redraw.
			spriteAnimations[currentAnimationIndex].animationStartTime = Time.time - startingFrame * spriteAnimations[currentAnimationIndex].frameDuration;
			spriteAnimations[currentAnimationIndex].currentFrameIndex = -1;
		}
	}
	
	public void ChangeAnimation(string name) {
		ChangeAnimation(name, -1);
	}
	
	public void ChangeAnimation(string name, int startingFrame) {
		
		int index = -1;
		
		for (int i = 0; i < spriteAnimations.Length; i++) {
			if (spriteAnimations[i].name == name) {
				index = i;
				break;
			}
		}
		
		// An unknown name leaves index at -1, which the range check ignores, so the current
		// animation keeps playing.
		ChangeAnimation(index, startingFrame);
	}
}

/// <summary>
/// Serializable so each entry's settings are edited and saved as part of SpriteAnimationScript's
/// array.
/// </summary>
[System.Serializable]
public class SpriteAnimation {
	
	public enum Mode {Loop, PingPong, PlayAndDestroy};
	public enum State {Playing, Stopped, Paused};
	
	public string name = "Animation";
	public int startingFrame;
	public int endingFrame = 1;
	public float frameDuration = 0.1f;
	public Mode mode;
	public State state = State.Stopped;
	[HideInInspector]
	public float animationStartTime;
	public float afterLoopPauseTime;
	[HideInInspector]
	public int currentFrameIndex = -1;
	
	public void Update(SpriteAnimationScript animationScript) {
		
		if (state == State.Playing) {
			
			// Loop plays endingFrame - startingFrame + 1 frames. The other modes use twice the
			// span so the ends aren't repeated. For frames 2 to 5, Loop gives 4 and PingPong gives
			// 6 (2,3,4,5,4,3).
			int spriteCount = (mode == Mode.Loop) ? endingFrame - startingFrame + 1 : 2 * (endingFrame - startingFrame);
			// Elapsed time is wrapped to one cycle and counted in whole frames. With 6 frames of
			// 0.1 s, 0.73 s elapsed wraps to 0.13 s, which is index 1.
			int spriteIndex = Mathf.FloorToInt((Time.time - animationStartTime) % (spriteCount * frameDuration) / frameDuration);
			
			// PlayAndDestroy also uses the doubled span, so once the index passes the last frame
			// the whole GameObject is destroyed.
			if (mode == Mode.PlayAndDestroy && spriteIndex > endingFrame - startingFrame) {
				Object.Destroy(animationScript.gameObject);
				return;
			}
			
			// Indices past the end are mirrored back. With a span of 3, index 4 becomes 2 and
			// index 5 becomes 1.
			if (mode == Mode.PingPong && spriteIndex > endingFrame - startingFrame)
				spriteIndex = (endingFrame - startingFrame) - (spriteIndex - (endingFrame - startingFrame));
			
			spriteIndex += startingFrame;
			
			if (spriteIndex != currentFrameIndex) {
				currentFrameIndex = spriteIndex;
				
				// Integer division gives the row. With 6 columns, frame 14 is row 2, column 2.
				// Rows count from the top, so the V offset is 1 minus (row + 1) cell heights; with
				// 5 rows that is 0.4.
				int row = Mathf.FloorToInt(currentFrameIndex / animationScript.horizontalFrameCount);
				int column = currentFrameIndex - (row * animationScript.horizontalFrameCount);
				
				if (animationScript.uiTexture == null)
					animationScript.gameObject.renderer.material.mainTextureOffset = new Vector2(column * (1f / animationScript.horizontalFrameCount), 1 - (row + 1) * (1f / animationScript.verticalFrameCount));
				else
					animationScript.uiTexture.uvRect = new Rect(column * (1f / animationScript.horizontalFrameCount), 1 - (row + 1) * (1f / animationScript.verticalFrameCount), animationScript.uiTexture.uvRect.width, animationScript.uiTexture.uvRect.height);
			}
			
			// Reaching the last frame of a Loop with a pause set switches to Paused and reuses
			// animationStartTime as the pause start.
			if (mode == Mode.Loop && currentFrameIndex == endingFrame && afterLoopPauseTime > 0) {
				state = State.Paused;
				animationStartTime = Time.time;
			}
			
		}
		else if (state == State.Paused) {
			
			// Once the pause is over, playback restarts from the first frame, and -1 forces that
			// frame to be drawn.
			if (Time.time - animationStartTime >= afterLoopPauseTime) {
				state = State.Playing;
				animationStartTime = Time.time;
				currentFrameIndex = -1;
			}
		}
	}
}
