/*
 * One named animation whose frames are the atlas sprites whose names start with that name, sorted.
 * RebuildSpriteList, run through Start, finds the UISprite and caches those names and their inner
 * rectangles. Update then picks a frame from elapsed time, sets that sprite name and rescales the
 * transform's width to keep the frame's aspect ratio. Loop, ping-pong, play-then-destroy and the
 * pause after each loop work as in SpriteAnimation.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SpriteAnimation_G {
	
	public enum Mode {Loop, PingPong, PlayAndDestroy};
	public enum State {Playing, Stopped, Paused};
	
	public string name = "Animation";
	public float frameDuration = 0.1f;
	public Mode mode;
	public State state = State.Stopped;
	[HideInInspector]
	public float animationStartTime;
	public float afterLoopPauseTime;
	
	[HideInInspector]
	public int currentFrameIndex = -1;
	
	private List<string> spriteNames = new List<string>();
	private List<Rect> spriteRects = new List<Rect>();
	
	public int SpriteCount {
		get { return spriteNames.Count; }
	}
	
	public void Start(SpriteAnimationScript_G animationScript) {
		RebuildSpriteList(animationScript);
	}
	
	private void RebuildSpriteList (SpriteAnimationScript_G animationScript) {
    
		// The sprite found here is stored on the shared script, so every animation on the object
		// uses the same UISprite.
		if (animationScript.uiSprite == null)
			animationScript.uiSprite = animationScript.GetComponent<UISprite>();
	
		spriteNames.Clear();
		spriteRects.Clear();
		
		if (animationScript.uiSprite != null && animationScript.uiSprite.atlas != null) {
			
			List<UIAtlas.Sprite> sprites = animationScript.uiSprite.atlas.spriteList;
	
			for (int i = 0, imax = sprites.Count; i < imax; ++i) {
				UIAtlas.Sprite sprite = sprites[i];
	
				// name is this animation's field, and an empty name takes every sprite in the
				// atlas. Matching is by prefix, so Walk also picks up Walking.
				if (string.IsNullOrEmpty(name) || sprite.name.StartsWith(name))
					spriteNames.Add(sprite.name);
			}
	
			// A plain string sort sets frame order, so Run10 comes before Run2 unless the numbers
			// are zero-padded.
			spriteNames.Sort();
	
	    	foreach (string spriteName in spriteNames) {
				UIAtlas.Sprite sprite = animationScript.uiSprite.atlas.GetSprite(spriteName);
				spriteRects.Add(sprite.inner);
			}
		}
	}
	
	public void Update(SpriteAnimationScript_G animationScript) {
		
		if (state == State.Playing) {
			
			//Check animation frame and perform any transformation needed
			int spriteCount = (mode == Mode.Loop) ? spriteNames.Count : 2 * spriteNames.Count - 2;
			int spriteIndex = Mathf.FloorToInt((Time.time - animationStartTime) % (spriteCount * frameDuration) / frameDuration);
				
			if (mode == Mode.PlayAndDestroy && spriteIndex > spriteNames.Count - 1) {
				Object.Destroy(animationScript.gameObject);
				return;
			}
				
			if (mode == Mode.PingPong && spriteIndex > spriteNames.Count - 1)
				spriteIndex = (spriteNames.Count - 1) - (spriteIndex - (spriteNames.Count - 1));

			if (spriteIndex != currentFrameIndex) {
				currentFrameIndex = spriteIndex;
				animationScript.uiSprite.spriteName = spriteNames[currentFrameIndex];
				
				// Width is the current height times the sprite's aspect. A 40 by 20 inner rect
				// with a y scale of 50 gives an x scale of 100.
				float scaleX = animationScript.uiSprite.transform.localScale.y * (spriteRects[currentFrameIndex].width/spriteRects[currentFrameIndex].height);
				
				animationScript.uiSprite.transform.localScale = new Vector3(scaleX, animationScript.uiSprite.transform.localScale.y, animationScript.uiSprite.transform.localScale.z);
			}
			
			//Introduce pause time after each loop
			if (mode == Mode.Loop && currentFrameIndex == spriteNames.Count - 1 && afterLoopPauseTime > 0) {
				state = State.Paused;
				animationStartTime = Time.time;
			}
		}
		else if (state == State.Paused) {
			
			//Check if time is up
			if (Time.time - animationStartTime >= afterLoopPauseTime) {
				state = State.Playing;
				animationStartTime = Time.time;
				currentFrameIndex = -1;
			}
		}
	}
}
