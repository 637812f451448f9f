/*
 * Main-menu controller that owns the menu panels and the settings checkboxes, and publishes itself
 * through a static instance while enabled so button scripts can reach the warning panel and the
 * shop. On Start it loads user data and, if a package and a level are already chosen, opens level
 * selection directly on that package. The private handlers are not called inside this class. They
 * switch panels, some behind a black fade whose callback does the switch, and pass language,
 * sound, music and purchase choices on to their managers.
 */
using UnityEngine;

public class MenuGUIEventListener : MonoBehaviour {

	/// <summary>
	/// Set in OnEnable and cleared in OnDisable, so other scripts see null while this menu is
	/// inactive.
	/// </summary>
	public static MenuGUIEventListener instance = null;

	public GameObject startPanel;
	public GameObject aboutPanel;
	public GameObject settingsPanel;
	public GameObject shopPanel;
	public GameObject packageSelectionPanel;
	public GameObject levelSelectionPanel;
	public GameObject warningPanel;

	public UICheckbox soundCheckBox;
	public UICheckbox musicCheckBox;

	public UICheckbox englishCheckbox;
	public UICheckbox turkishCheckbox;
	public UICheckbox frenchCheckbox;
	public UICheckbox spanishCheckbox;
	public UICheckbox italianCheckbox;
	public UICheckbox germanCheckbox;
	
	void OnEnable () {
		instance = this;
	}
	
	void OnDisable () {
		instance = null;
	}

	void Start () {
		// Runs before the level panel is built, because the score label below reads from the
		// loaded user data.
		UserDataManager.LoadData();

		// When both indices are above zero, the menu skips the start panel and reopens on that
		// package's level list.
		if(GameManagerScript.packageIndexToLoad > 0 && GameManagerScript.levelIndexToLoad > 0){
			NGUITools.SetActive(startPanel,false);
			NGUITools.SetActive(levelSelectionPanel,true);
		
			// The Package_<n> child matching the chosen package is shown and all others are
			// hidden, any child whose name contains Story is hidden, and every remaining child is
			// shown.
			foreach(Transform t in levelSelectionPanel.transform){
				if(t.name == "Package_" + GameManagerScript.packageIndexToLoad){
					NGUITools.SetActive(t.gameObject,true);
				}else{
					if(t.name.Contains("Package_")){
						NGUITools.SetActive(t.gameObject,false);
					}else if(t.name.Contains("Story")){
						NGUITools.SetActive(t.gameObject,false);
					}else{
						NGUITools.SetActive(t.gameObject,true);
					}

					// Reached only outside the Package_ branch, so a child named ScoreLabel shows
					// the package's total high score.
					if(t.name == "ScoreLabel"){
						t.GetComponent<UILabel>().text = UserDataManager.userData.GetPackageUserData(GameManagerScript.packageIndexToLoad).totalHighScore.ToString();
					}
				}
			}
		}
	}

	private void StartOnClick(){
		// The panels switch in StartClickOnFadeDone, once the fade covers the screen.
		StartCoroutine(BlackFaderScript.instance.AnimateFadeInOut(new BlackFaderScript.OnFadeInDoneEvent(StartClickOnFadeDone)));
	}

	private void StartClickOnFadeDone(){
		NGUITools.SetActive(startPanel,false);
		NGUITools.SetActive(packageSelectionPanel,true);
	}

	private void AboutOnClick(){
		NGUITools.SetActive(aboutPanel,true);
	}

	private void AboutCloseOnClick(){
		NGUITools.SetActive(aboutPanel,false);
	}

	private void WarningCloseOnClick(){
		NGUITools.SetActive(warningPanel,false);
	}

	private void WarningOnClick(){
	}

	private void SettingsOnClick(){
		NGUITools.SetActive(settingsPanel,true);
		
		// Each time the panel opens, it syncs the language checkbox and the sound and music
		// checkboxes with the current settings.
		if(Languages.activeLanguage ==  Languages.ActiveLanguage.English){
			englishCheckbox.isChecked = true;
		}else if(Languages.activeLanguage ==  Languages.ActiveLanguage.Turkish){
			turkishCheckbox.isChecked = true;
		}else if(Languages.activeLanguage ==  Languages.ActiveLanguage.French){
			frenchCheckbox.isChecked = true;
		}else if(Languages.activeLanguage ==  Languages.ActiveLanguage.Spanish){
			spanishCheckbox.isChecked = true;
		}else if(Languages.activeLanguage ==  Languages.ActiveLanguage.Italian){
			italianCheckbox.isChecked = true;
		}else if(Languages.activeLanguage ==  Languages.ActiveLanguage.German){
			germanCheckbox.isChecked = true;
		}

		if(SoundManager.instance.soundEnabled){
			soundCheckBox.isChecked = true;
		}else{
			soundCheckBox.isChecked = false;
		}

		if(SoundManager.instance.musicEnabled){
			musicCheckBox.isChecked = true;
		}else{
			musicCheckBox.isChecked = false;
		}
	}

	private void SettingsCloseOnClick(){
		NGUITools.SetActive(settingsPanel,false);
	}

	public void ShopOnClick(){
		NGUITools.SetActive(shopPanel,true);
	}

	private void ShopCloseOnClick(){
		// Restores the normal shop text, which RestoreUnlockAllLevels replaces with a loading
		// message.
		MenuSceneLanguageManager.instance.shopDescriptionLabel.text = Languages.GetValueOf("ShopDescription");
		NGUITools.SetActive(shopPanel,false);
	}

	private void GameCenterOnClick(){
		GameCenterIOS.instance.ShowLeaderboard();
	}

	//Back buttons
	private void PackageBackOnClick(){
		StartCoroutine(BlackFaderScript.instance.AnimateFadeInOut(new BlackFaderScript.OnFadeInDoneEvent(PackageBackOnFadeDone)));
	}
	
	private void PackageBackOnFadeDone(){
		NGUITools.SetActive(packageSelectionPanel,false);
		NGUITools.SetActive(startPanel,true);
	}

	private void LevelBackOnClick(){
		StartCoroutine(BlackFaderScript.instance.AnimateFadeInOut(new BlackFaderScript.OnFadeInDoneEvent(LevelBackOnFadeDone)));
	}
	
	private void LevelBackOnFadeDone(){
		NGUITools.SetActive(levelSelectionPanel,false);
		NGUITools.SetActive(packageSelectionPanel,true);
	}

	//For Languages

	private void OnActivateEnglish(){
		// Each language handler acts only when its box becomes checked, then reapplies localized
		// text to the menu labels.
		if(englishCheckbox.isChecked){
			Languages.ChangeLanguage(Languages.ActiveLanguage.English);
			MenuSceneLanguageManager.instance.ApplyLanguage();
			Debug.Log("ENGLISH");
		}
	}

	private void OnActivateTurkish(){
		if(turkishCheckbox.isChecked){
			Languages.ChangeLanguage(Languages.ActiveLanguage.Turkish);
			MenuSceneLanguageManager.instance.ApplyLanguage();
			Debug.Log("TURKISH");
		}
	}

	private void OnActivateFrench(){
		if(frenchCheckbox.isChecked){
			Languages.ChangeLanguage(Languages.ActiveLanguage.French);
			MenuSceneLanguageManager.instance.ApplyLanguage();
			Debug.Log("FRENCH");
		}
	}

	private void OnActivateSpanish(){
		if(spanishCheckbox.isChecked){
			Languages.ChangeLanguage(Languages.ActiveLanguage.Spanish);
			MenuSceneLanguageManager.instance.ApplyLanguage();
			Debug.Log("SPANISH");
		}
	}

	private void OnActivateItalian(){
		if(italianCheckbox.isChecked){
			Languages.ChangeLanguage(Languages.ActiveLanguage.Italian);
			MenuSceneLanguageManager.instance.ApplyLanguage();
			Debug.Log("ITALIAN");
		}
	}

	private void OnActivateGerman(){
		if(germanCheckbox.isChecked){
			Languages.ChangeLanguage(Languages.ActiveLanguage.German);
			MenuSceneLanguageManager.instance.ApplyLanguage();
			Debug.Log("GERMAN");
		}
	}

	//For sounds 
	private void SoundOnActivate(){
		// Passes the checkbox's new state straight to the sound manager; MusicOnActivate does the
		// same for music.
		SoundManager.instance.ChangeSoundSettings(soundCheckBox.isChecked);
	}

	private void MusicOnActivate(){
		SoundManager.instance.ChangeMusicSettings(musicCheckBox.isChecked);
	}


	//For in app

	private void BuyUnlockAllLevels(){
		InAppManagerIOS.buyItem("com.syvedor.poptosave.unlockalllevels");
	}

	private void RestoreUnlockAllLevels(){
		// Shows a loading message in the shop description before requesting the restore; closing
		// the shop puts the normal text back.
		MenuSceneLanguageManager.instance.shopDescriptionLabel.text = Languages.GetValueOf("Loading");
		InAppPurchaseManager.instance.restorePurchases();
	}
}
