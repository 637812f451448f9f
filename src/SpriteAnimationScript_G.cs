/*
 * Plays frame animations by changing the sprite name on a UISprite instead of moving texture
 * coordinates. In Awake, each SpriteAnimation_G first builds its frame list from the sprite's
 * atlas, then the starting animation is chosen and drawn. Switching animations by index or name
 * and the per-frame update work as in SpriteAnimationScript.
 */
using UnityEngine;

public class SpriteAnimationScript_G : MonoBehaviour {
	
	public SpriteAnimation_G[] spriteAnimations;
	public int currentAnimationIndex = 0;
	public int currentAnimationFrame = 0;
	
	[HideInInspector]
	public UISprite uiSprite;
	
	void Awake() {
		
		// Must run before ChangeAnimation and Update, because both index into the sprite lists
		// these calls fill.
		foreach(SpriteAnimation_G anim in spriteAnimations)
				anim.Start(this);
		
		ChangeAnimation(currentAnimationIndex, currentAnimationFrame);
		
		Update();
	}
	
	// Update is called once per frame
	void Update () {
		
		//Exit if current animation index is out of bounds
		if (currentAnimationIndex < 0 || currentAnimationIndex >= spriteAnimations.Length)
			return;
		
		SpriteAnimation_G currentAnimation = spriteAnimations[currentAnimationIndex];
		currentAnimation.Update(this);
	}

	public void ChangeAnimation(int index) {
		ChangeAnimation(index, -1);
	}
	
	public void ChangeAnimation(int index, int startingFrame) {
		
		if (index >= 0 && index < spriteAnimations.Length) {
			currentAnimationIndex = index;
			
			// The time is pushed back by startingFrame frame durations, and -1 makes the next
			// Update assign the sprite.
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
		
		ChangeAnimation(index, startingFrame);
	}
}
