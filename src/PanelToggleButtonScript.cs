/*
 * A generic button that, on click, shows one panel and hides another; either panel may be left
 * null.
 */
using UnityEngine;

public class PanelToggleButtonScript : MonoBehaviour {

	public GameObject panelToOpen;
	public GameObject panelToClose;

	void OnClick () {
		if(panelToOpen != null){
			NGUITools.SetActive(panelToOpen,true);
		}

		if(panelToClose != null){
			NGUITools.SetActive(panelToClose,false);

			// Closing a story panel brings back the ad banner unless levels were unlocked.
			if(panelToClose.name.Contains("Story_")){
				Debug.Log("-----reklamı tekrar ac");
				if(!UserDataManager.unlockAllLevels && PlayerPrefs.GetInt("PopToSave_UnlockAllLevels") == 0){
					AdMobManager.instance.show();
				}
			}
		}
	}
}
