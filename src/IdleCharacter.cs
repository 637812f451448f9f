/*
 * Starts the current idle animation at a random frame from startingFrame up to but not including
 * endingFrame, with a random pause between loops, so several idle characters don't move in step.
 */
using UnityEngine;

public class IdleCharacter : MonoBehaviour {
	
	public float minAfterLoopPause = 1.0f;
	public float maxAfterLoopPause = 3.0f;
	
	private void Awake(){
		
		SpriteAnimationScript spriteAnimation = GetComponent<SpriteAnimationScript>();
		
		SpriteAnimation currentSpriteAnimation = spriteAnimation.spriteAnimations[spriteAnimation.currentAnimationIndex];
		
		spriteAnimation.currentAnimationFrame = Random.Range(currentSpriteAnimation.startingFrame , currentSpriteAnimation.endingFrame );
		
		//-- randomize the waiting for this specific idle animation too
		currentSpriteAnimation.afterLoopPauseTime = Random.Range(minAfterLoopPause,maxAfterLoopPause);
					
		spriteAnimation.ChangeAnimation(spriteAnimation.currentAnimationIndex ,spriteAnimation.currentAnimationFrame );
	}
}
