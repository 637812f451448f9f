/*
 * Drives one button on the package-selection panel. Awake finds the matching Package_ child under
 * the level panel, counts its maximum stars at three per level across its first two children, and
 * shows collected against maximum. It then sums the stars collected in packages 0 through this one
 * and locks the button when that sum is below starCountToUnlock, unless this is package 1 or an
 * unlock-all flag is set. Clicking an unlocked package stores its index in GameManagerScript and,
 * after a fade, opens its level list, showing its story panel only on the first visit. Clicking a
 * locked package shows how many more stars it needs.
 */
using UnityEngine;

public class PackageButtonScript : MonoBehaviour {
	public int packageIndexToLoad = -1;
	public GameObject packageSelectionPanel;
	public GameObject levelSelectionPanel;

	public UISprite starBg;
	public UILabel starLabel;

	public UISprite starSprite;
	public UISprite starSprite2;

	public UILabel nameLabel;
	public UISprite lockedSprite;
	public UILabel lockedLabel;

	private bool locked = false;

	/// <summary>
	/// Cumulative stars needed across this and all earlier packages; Awake compares
	/// collectedStarCount against it.
	/// </summary>
	public int starCountToUnlock = 0;
	/// <summary>
	/// Awake adds to this value rather than resetting it.
	/// </summary>
	public int collectedStarCount = 0;

	private bool anyZeroStar = false;
	private bool anyOneStar = false;

	void Awake () {
		if(packageIndexToLoad > 0){

			int maxStarCount = 0;
			foreach(Transform t in levelSelectionPanel.transform){
				if(t.name == "Package_" + packageIndexToLoad ){
					// For example, 12 levels in the first child and 3 in the second give 12*3 +
					// 3*3 = 45 stars.
					maxStarCount = t.GetChild(0).childCount * 3 + t.GetChild(1).childCount * 3;
					break;
				}
			}

			int starCount = 0;
			PackageUserData pData = UserDataManager.userData.GetPackageUserData(packageIndexToLoad);
			if( pData != null){
				starCount = pData.collectedStarCount;
			}
			starLabel.text      =  starCount.ToString() + " / " + maxStarCount.ToString() ;

			// Sums packages 0 through this index inclusive, so package 3 adds packages 0 to 3; a
			// package with no data counts as zero.
			for(int i = 0 ; i < packageIndexToLoad + 1 ; i++){
				pData = UserDataManager.userData.GetPackageUserData(i);
				if(pData != null){
					collectedStarCount += pData.collectedStarCount;
				}
			}
		}

		// Package 1 and unset buttons skip the lock check, and a purchase counts whether it is
		// seen through UserDataManager or through the saved PlayerPrefs flag.
		if(packageIndexToLoad != 1 && packageIndexToLoad != -1 && !UserDataManager.unlockAllLevels && PlayerPrefs.GetInt("PopToSave_UnlockAllLevels") == 0){
			if( collectedStarCount < starCountToUnlock ){
				NGUITools.SetActive(starBg.gameObject,false);
				NGUITools.SetActive(starLabel.gameObject,false);
				NGUITools.SetActive(starSprite.gameObject,false);
				NGUITools.SetActive(nameLabel.gameObject,false);
				NGUITools.SetActive(lockedSprite.gameObject,true);
				NGUITools.SetActive(lockedLabel.gameObject,true);
				NGUITools.SetActive(starSprite2.gameObject,true);
				
				// Shows the shortfall; needing 30 stars with 22 collected shows 8.
				lockedLabel.text = (starCountToUnlock - collectedStarCount).ToString();
				locked = true;
			}else{
				NGUITools.SetActive(starBg.gameObject,true);
				NGUITools.SetActive(starLabel.gameObject,true);
				NGUITools.SetActive(starSprite.gameObject,true);
				NGUITools.SetActive(nameLabel.gameObject,true);
				NGUITools.SetActive(lockedSprite.gameObject,false);
				NGUITools.SetActive(lockedLabel.gameObject,false);
				NGUITools.SetActive(starSprite2.gameObject,false);
				locked = false;
			}
		}else{
			// An unset button (-1) keeps its widgets as they are.
			if(packageIndexToLoad != -1){
				NGUITools.SetActive(starBg.gameObject,true);
				NGUITools.SetActive(starLabel.gameObject,true);
				NGUITools.SetActive(starSprite.gameObject,true);
				NGUITools.SetActive(nameLabel.gameObject,true);
				NGUITools.SetActive(lockedSprite.gameObject,false);
				NGUITools.SetActive(lockedLabel.gameObject,false);
				NGUITools.SetActive(starSprite2.gameObject,false);
				locked = false;
			}
		}
	}

	void OnClick () {
		if(!locked){
			if(packageIndexToLoad > 0){
				GameManagerScript.packageIndexToLoad = packageIndexToLoad;
				StartCoroutine(BlackFaderScript.instance.AnimateFadeInOut(new BlackFaderScript.OnFadeInDoneEvent(OnClickFadeDone)));
			}
		}else{
			if(packageIndexToLoad > 0){
				int starNeeded = starCountToUnlock - collectedStarCount;

				string text = Languages.GetValueOf("StarNeedWarning");
				// The localized message holds a [needed] placeholder, which is replaced with the
				// shortfall.
				text = text.Replace("[needed]",starNeeded.ToString());
				Debug.Log(",,,,,,,,,,,,,,," + text);
				NGUITools.SetActive(MenuGUIEventListener.instance.warningPanel,true);
				MenuSceneLanguageManager.instance.warningLabel.text = text;
			}
		}
	}

	private void onDialogComplete(CEvent e) { 
		(e.dispatcher as IOSDialog).removeEventListener("complete", onDialogComplete); 
		// The listener is removed first so it runs once per dialog; a result of 0 opens the shop.
		if((int) e.data == 0){
			MenuGUIEventListener.instance.ShopOnClick();
		}
	}

	void OnClickFadeDone(){
		// A per-package PlayerPrefs flag that stays 0 until that package's story has been shown
		// once.
		int storyWatchedBefore = PlayerPrefs.GetInt("PopMyBubbles_StoryWached_" + packageIndexToLoad,0);

		NGUITools.SetActive(packageSelectionPanel,false);
		NGUITools.SetActive(levelSelectionPanel,true);
		
		foreach(Transform t in levelSelectionPanel.transform){
			if(t.name == "Package_" + packageIndexToLoad){
				NGUITools.SetActive(t.gameObject,true);
			}else{
				if(t.name.Contains("Package_")){
					NGUITools.SetActive(t.gameObject,false);
				}else if(t.name.Contains("Story")){
					// Only this package's story shows, and only on the first visit; the flag is
					// saved at once and the ad banner is hidden while the story is open.
					if(t.name == "Story_" + packageIndexToLoad && storyWatchedBefore == 0){
						NGUITools.SetActive(t.gameObject,true);
						AdMobManager.instance.hide();
						PlayerPrefs.SetInt("PopMyBubbles_StoryWached_" + packageIndexToLoad,1);
					}else{
						NGUITools.SetActive(t.gameObject,false);
					}
				}else{
					NGUITools.SetActive(t.gameObject,true);
				}

				// Shows the total high score for the package just opened.
				if(t.name == "ScoreLabel"){
					t.GetComponent<UILabel>().text = UserDataManager.userData.GetPackageUserData(packageIndexToLoad).totalHighScore.ToString();
				}
			}
		}
	}
}
