/*
 * Hides the ad banner and shows the background for the package being loaded, where the index is
 * 1-based and ignored when out of range. It then runs a fade, and after the fade-in finishes it
 * waits one second and loads EmptyGameScene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoadingScript : MonoBehaviour {
	
	private AsyncOperation async = null;
	public UITexture uiTexture;
	
	public Texture[] bgTextures;
	
	void Start () {
		
		AdMobManager.instance.hide();
		if (GameManagerScript.packageIndexToLoad >= 1 &&
			GameManagerScript.packageIndexToLoad <= bgTextures.Length) {
		
			uiTexture.mainTexture = bgTextures[GameManagerScript.packageIndexToLoad-1];
		}
		
		
		StartCoroutine (BlackFaderScript.instance.AnimateFadeInOut(new BlackFaderScript.OnFadeInDoneEvent (BlackFadeDone)));
		
		
		
	}
	
	private void BlackFadeDone () {
		StartCoroutine(StartAsyncLoadLevel());
	}
	
	private IEnumerator StartAsyncLoadLevel () {
		yield return new WaitForSeconds(1f);
		Application.LoadLevel("EmptyGameScene");
	}
	
}
