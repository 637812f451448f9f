/*
 * Drives one level button in the level-selection menu. When enabled, it reads saved package
 * progress to decide whether the level is playable, then shows either the lock sprites or the
 * level number with three stars tinted by the saved star count. Normal levels unlock by package
 * progress, three special indices each have their own unlock flag, and a global unlock-all flag
 * overrides them all. The isLocked field carries that decision from OnEnable into OnClick, where a
 * locked special level shows a localized hint and an unlocked one is loaded behind a black fade.
 */
using UnityEngine;

public class LevelButtonScript : MonoBehaviour {
	public UILabel levelIndexLabel;
	
	public UISprite[] lockSprites;

	public UISprite star0;
	public UISprite star1;
	public UISprite star2;

	public Color notCollectedColor;

	/// <summary>
	/// -1 means unset; OnEnable and the loading part of OnClick do nothing unless this and the
	/// chosen package index are both above zero.
	/// </summary>
	public int levelIndexToLoad = -1;

	/// <summary>
	/// Starts true, so a button whose OnEnable skipped its checks stays unclickable.
	/// </summary>
	private bool isLocked = true;
	
	void OnEnable () {
		if(GameManagerScript.packageIndexToLoad > 0 && levelIndexToLoad > 0){
			int starCount = 0;
			PackageUserData pUserData = UserDataManager.userData.GetPackageUserData(GameManagerScript.packageIndexToLoad);
			// Null for a level with no saved data, in which case the star count stays 0.
			LevelUserData lUserData = UserDataManager.userData.GetLevelUserData(GameManagerScript.packageIndexToLoad,levelIndexToLoad);

			isLocked = true;

			// Levels up to normalLevelCount open by progress; for example, with
			// lastAvailableLevelIndex 5, levels 1 to 5 are open and 6 is locked. Higher indices
			// are compared only with the three special indices and stay locked if they match none.
			if( levelIndexToLoad <= UserDataManager.normalLevelCount ){
				if( levelIndexToLoad <= pUserData.lastAvailableLevelIndex ){
					isLocked = false;
				}
			}else if(levelIndexToLoad == UserDataManager.rateUnlockedLevelIndex)	{
				if( pUserData.oneStarSpecialLevelUnlocked ){
					isLocked = false;
				}
			}else if(levelIndexToLoad == UserDataManager.facebookUnlockedLevelIndex){
				if( pUserData.twoStarSpecialLevelUnlocked ){
					isLocked = false;
				}
			}else if(levelIndexToLoad == UserDataManager.threeStarUnlockedLevelIndex){
				if( pUserData.threeStarSpecialLevelUnlocked ){
					isLocked = false;
				}
			}

			// Checked after the per-level rules so it overrides every one of them.
			if(UserDataManager.unlockAllLevels){
				isLocked = false;
			}

			if(!isLocked){
				foreach(UISprite lockSprite in lockSprites){
					NGUITools.SetActive(lockSprite.gameObject,false);				
				}
				
				NGUITools.SetActive(levelIndexLabel.gameObject,true);
				NGUITools.SetActive(star0.gameObject,true);
				NGUITools.SetActive(star1.gameObject,true);
				NGUITools.SetActive(star2.gameObject,true);

				if(lUserData != null){
					starCount = lUserData.starCount;
				}

				// Stars fill from the left in white, and uncollected ones take notCollectedColor;
				// a count of 2 whitens star0 and star1. A count outside 0 to 3 leaves the colours
				// unchanged.
				if(starCount == 0){
					star0.color = notCollectedColor;
					star1.color = notCollectedColor;
					star2.color = notCollectedColor;
				}else if (starCount == 1){
					star0.color = Color.white;
					star1.color = notCollectedColor;
					star2.color = notCollectedColor;
				}else if (starCount == 2){
					star0.color = Color.white;
					star1.color = Color.white;
					star2.color = notCollectedColor;
				}else if (starCount == 3){
					star0.color = Color.white;
					star1.color = Color.white;
					star2.color = Color.white;
				}
			}else{
				foreach(UISprite lockSprite in lockSprites){
					NGUITools.SetActive(lockSprite.gameObject,true);				
				}

				NGUITools.SetActive(levelIndexLabel.gameObject,false);
				NGUITools.SetActive(star0.gameObject,false);
				NGUITools.SetActive(star1.gameObject,false);
				NGUITools.SetActive(star2.gameObject,false);
			}
		}	
	}
	
	void OnDisable () {

	}

	void OnClick () {
		// Each of the three checks shows the warning panel with the hint for one special level,
		// but only while the button is locked and unlock-all is off.
		if(levelIndexToLoad == UserDataManager.rateUnlockedLevelIndex && !UserDataManager.unlockAllLevels && isLocked){
			NGUITools.SetActive(MenuGUIEventListener.instance.warningPanel,true);
			MenuSceneLanguageManager.instance.warningLabel.text = Languages.GetValueOf("RateAppDescription");
		}
		if(levelIndexToLoad == UserDataManager.facebookUnlockedLevelIndex && !UserDataManager.unlockAllLevels && isLocked){
			NGUITools.SetActive(MenuGUIEventListener.instance.warningPanel,true);
			MenuSceneLanguageManager.instance.warningLabel.text = Languages.GetValueOf("FacebookShareDescription");
		}
		if(levelIndexToLoad == UserDataManager.threeStarUnlockedLevelIndex && !UserDataManager.unlockAllLevels && isLocked){
			NGUITools.SetActive(MenuGUIEventListener.instance.warningPanel,true);
			MenuSceneLanguageManager.instance.warningLabel.text = Languages.GetValueOf("ThreeStarLevelDescription");
		}
		
		// Locked normal levels stop here without any message.
		if(isLocked){
			return;
		}

		if(GameManagerScript.packageIndexToLoad > 0 && levelIndexToLoad > 0){
			// The resource name is Level_<package>_<level>, so package 2, level 7 loads Level_2_7;
			// if no such text asset exists, the click is ignored.
			TextAsset levelAsset = Resources.Load("Level_"+ GameManagerScript.packageIndexToLoad +"_"+levelIndexToLoad,typeof(TextAsset)) as TextAsset;
			if(levelAsset != null){
				// Stored before the fade so the level index is already set when the next scene
				// loads.
				GameManagerScript.levelIndexToLoad = levelIndexToLoad;
				StartCoroutine(BlackFaderScript.instance.AnimateFadeInOut(new BlackFaderScript.OnFadeInDoneEvent(OnClickFadeDone)));
			}
		}
	}

	/// <summary>
	/// Called by the fader once the screen is covered, so the scene switch happens out of sight.
	/// </summary>
	void OnClickFadeDone(){
		Application.LoadLevel("LoadingScene");
	}

	private void SetLockState(bool isLocked){
	}

}
