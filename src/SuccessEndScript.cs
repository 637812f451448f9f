/*
 * Plays the level-complete panel as a timed sequence of steps. Awake shrinks the panel, fills the
 * header's placeholders with the level and package numbers, and plays the star-fill sound.
 * ShowSuccessEnd starts the sequence. Each frame, Update drives the current step by elapsed time
 * divided by that step's duration. When that factor reaches 1, ChangeAnimationToNext snaps the
 * step to its final value and moves to the next enum value, so the declaration order of
 * AnimationStates is the play order.
 */
using System.Collections;
using UnityEngine;

public class SuccessEndScript : MonoBehaviour {
	public UISprite blackBackground;
	public UIButton nextLevelButton;

	public UIFilledSprite[] leafSprites;

	public UILabel endGameHeader;

	public UILabel liquidPointsLabel;
	public UILabel linePointsLabel;
	public UILabel leafPointsLabel;
	public UILabel totalPointsLabel;

	/// <summary>
	/// Update animates nothing while the state is Hidden or End; ShowSuccessEnd moves it to
	/// PanelScale.
	/// </summary>
	private AnimationStates animationState = AnimationStates.Hidden;
	
	public float panelScaleTime = 0.1f;
	public float leafFillTime = 0.1f;
	public float liquidPointsTime = 0.1f;
	public float linePointsTime = 0.1f;
	public float leafPointsTime = 0.1f;
	public float totalPointsTime = 0.1f; 
	public float endTime = 0.1f;

	private Vector3 origPanelScale = Vector3.zero;
	/// <summary>
	/// The panel grows from 5 percent of its scene scale back to full size.
	/// </summary>
	private Vector3 startingPanelScale = new Vector3(0.05f,0.05f, 1.0f);

	private float animationFactor;
	private float animationStartTime;
	
	void Awake () {
		// Read before the shrink so the panel can grow back to its original scale.
		origPanelScale = transform.localScale;
		transform.localScale = startingPanelScale;
		animationStartTime = Time.time;

		endGameHeader.text = endGameHeader.text.Replace("[LevelNo]",GameManagerScript.levelIndexToLoad.ToString());
		endGameHeader.text = endGameHeader.text.Replace("[PackageNo]",GameManagerScript.packageIndexToLoad.ToString());

		SoundManager2.instance.PlayStarFill(GameManagerScript.instance.collectedLeafCount);
	}

	void Update () {
		if(animationState != AnimationStates.End && animationState != AnimationStates.Hidden){
			if(animationState == AnimationStates.PanelScale){
				animationFactor = (Time.time - animationStartTime) / panelScaleTime;
				transform.localScale = Vector3.Lerp(startingPanelScale,origPanelScale, Mathf.Min(animationFactor ,1.0f));

			}else if(animationState == AnimationStates.LeafFill){
				// This step lasts leafFillTime per collected leaf (3 leaves at 0.1 s take 0.3 s),
				// and each leaf owns an equal slice of the factor.
				animationFactor = (Time.time - animationStartTime) / (leafFillTime * GameManagerScript.instance.collectedLeafCount);

				for(int i = 0; i < GameManagerScript.instance.collectedLeafCount ; i++){
					// Only the leaf whose slice contains the factor is updated; with 3 leaves and
					// a factor of 0.5, leaf 1 gets (0.5 - 0.333) / 0.333, about 0.5. Fills above
					// 0.9 snap to full.
					if( animationFactor < 1.0f / GameManagerScript.instance.collectedLeafCount * (i+1)){
						leafSprites[i].fillAmount = (animationFactor - (1.0f / GameManagerScript.instance.collectedLeafCount * i)) / (1.0f / GameManagerScript.instance.collectedLeafCount);
						if(leafSprites[i].fillAmount > 0.9f){
							leafSprites[i].fillAmount = 1.0f;
						}
					}
				}
				
			}else if(animationState == AnimationStates.LiquidPoints){
				animationFactor = (Time.time - animationStartTime) / liquidPointsTime;

				// Mathf.Lerp clamps the factor, so the count never passes the final points, and
				// the cast keeps it to whole numbers.
				liquidPointsLabel.text =  ((int)Mathf.Lerp(0,GameManagerScript.instance.liquidPoints,animationFactor)).ToString();
			}else if(animationState == AnimationStates.LinePoints){
				animationFactor = (Time.time - animationStartTime) / linePointsTime;
				
				linePointsLabel.text =  ((int)Mathf.Lerp(0,GameManagerScript.instance.linePoints,animationFactor)).ToString();
			}else if(animationState == AnimationStates.LeafPoints){
				animationFactor = (Time.time - animationStartTime) / leafPointsTime;
				
				leafPointsLabel.text =  ((int)Mathf.Lerp(0,GameManagerScript.instance.starPoints,animationFactor)).ToString();
			}else if(animationState == AnimationStates.TotalPoints){
				animationFactor = (Time.time - animationStartTime) / totalPointsTime;
				
				totalPointsLabel.text =  ((int)Mathf.Lerp(0,GameManagerScript.instance.totalPoints,animationFactor)).ToString();
			}else if(animationState == AnimationStates.End){
				animationFactor = (Time.time - animationStartTime) / endTime;
			}
		}

		// Checked in every state; for End, ChangeAnimationToNext leaves the state unchanged.
		if(animationFactor >= 1.0f){
			ChangeAnimationToNext();
		}
	}

	public void HideNextLevelButton(){
		NGUITools.SetActive(nextLevelButton.gameObject,false);
	}

	public void ShowSuccessEnd(){
		blackBackground.active = true;
		// Scaled to eight times the screen size so the dark background covers the whole view.
		blackBackground.transform.localScale = new Vector3(Screen.width * 8, 
		                                    Screen.height * 8, 1);
		animationState = AnimationStates.PanelScale;
	}

	private void ChangeAnimationToNext(){
		if(animationState == AnimationStates.PanelScale){
			transform.localScale = origPanelScale;
		}else if(animationState == AnimationStates.LeafFill){
			for(int i = 0; i < GameManagerScript.instance.collectedLeafCount ; i++){
				leafSprites[i].fillAmount = 1.0f;
			}
		}else if(animationState == AnimationStates.LiquidPoints){
			liquidPointsLabel.text =  GameManagerScript.instance.liquidPoints.ToString();
		}else if(animationState == AnimationStates.LinePoints){
			linePointsLabel.text =  GameManagerScript.instance.linePoints.ToString();
		}else if(animationState == AnimationStates.LeafPoints){
			leafPointsLabel.text =  GameManagerScript.instance.starPoints.ToString();
		}else if(animationState == AnimationStates.TotalPoints){
			totalPointsLabel.text =  GameManagerScript.instance.totalPoints.ToString();
			// Adding 1 makes a tie count as a best score, since the test holds whenever the total
			// is at least the shown top score; the label must hold an integer for the parse to
			// succeed.
			if( int.Parse(GameManagerScript.instance.topScoreLabel.text ) < GameManagerScript.instance.totalPoints + 1){
				SoundManager.instance.PlayBestScoreSound();
				GameManagerScript.instance.topScoreLabel.text = GameManagerScript.instance.totalPoints.ToString();
				
				Hashtable args = new Hashtable();
				args.Add("x", 1.4f);
				args.Add("y", 1.4f);
				args.Add("time", 0.3f);
				args.Add("easetype", iTween.EaseType.linear);        
				args.Add("looptype", iTween.LoopType.pingPong);
				// Pulses the top-score sprite by 1.4 times with a linear ping-pong loop.
				iTween.ScaleBy(GameManagerScript.instance.topScoreSprite.gameObject, args);
			}
		}
		
		// A fresh start time and a zero factor give the next step its own timer; the cast relies
		// on the enum's declaration order.
		if( animationState != AnimationStates.End){
			animationStartTime = Time.time;
			animationFactor = 0.0f;
			animationState = (AnimationStates)(animationState + 1);
		}
	}

	public enum AnimationStates{
		Hidden,
		PanelScale,
		LeafFill,
		LiquidPoints,
		LinePoints,
		LeafPoints,
		TotalPoints,
		End
	}
}
