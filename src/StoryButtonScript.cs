/*
 * On click, shows the story child of storyRoot for the current package and hides the ad banner.
 */
using UnityEngine;

public class StoryButtonScript : MonoBehaviour {
	public Transform storyRoot;

	void OnClick () {
		foreach(Transform t in storyRoot.transform){
			if(t.name == "Story_" + GameManagerScript.packageIndexToLoad ){
				NGUITools.SetActive(t.gameObject,true);
				AdMobManager.instance.hide();
			}
		}
	}
}
