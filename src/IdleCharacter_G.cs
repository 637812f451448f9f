/*
 * Starts the current idle animation at a random frame from 0 to SpriteCount − 1 (the integer
 * Random.Range excludes its upper bound), with a random pause between loops, so several idle
 * characters don't move in step.
 */
using UnityEngine;

public class IdleCharacter_G : MonoBehaviour {
	
	public float minAfterLoopPause = 1.0f;
	public float maxAfterLoopPause = 3.0f;
	
	private void Awake(){
		
		SpriteAnimationScript_G spriteAnimation = GetComponent<SpriteAnimationScript_G>();
		
		SpriteAnimation_G currentSpriteAnimation = spriteAnimation.spriteAnimations[spriteAnimation.currentAnimationIndex];
		
		spriteAnimation.currentAnimationFrame = Random.Range(0 , currentSpriteAnimation.SpriteCount);
		
		//-- randomize the waiting for this specific idle animation too
		currentSpriteAnimation.afterLoopPauseTime = Random.Range(minAfterLoopPause,maxAfterLoopPause);
					
		spriteAnimation.ChangeAnimation(spriteAnimation.currentAnimationIndex ,spriteAnimation.currentAnimationFrame );
	}
}
