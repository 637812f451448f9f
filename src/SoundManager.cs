using System.Collections;
using UnityEngine;

public class SoundManager : MonoBehaviour {
	
	public static SoundManager instance = null;
	
	public bool soundEnabled = true;
	public bool musicEnabled = true;

	public AudioClip menuBackgroundMusic;
	public AudioClip badBoyPopSound;
	public AudioClip bubblePopSound;
	public AudioClip laseredWaterSound;
	public AudioClip characterEscapeSound;
	public AudioClip bestScoreSound;
	
	//------------------------------------------------
	
	void Awake() {
		
		//Destroy previous if this object was already created
		if (instance != null) {
			DestroyImmediate(gameObject);
			return;
		}
		
		DontDestroyOnLoad(gameObject);
		instance = this;
		
		audio.clip = menuBackgroundMusic;
		
		soundEnabled = PlayerPrefs.GetInt("PopMyBubbles_SoundEnabled", 1) == 1;
		musicEnabled = PlayerPrefs.GetInt("PopMyBubbles_MusicEnabled", 1) == 1;
		
		if (musicEnabled)
			audio.Play();
	}
	
	public void ChangeSoundSettings(bool enabled) {
		
		if (enabled == soundEnabled)
			return;
		
		soundEnabled = enabled;
		PlayerPrefs.SetInt("PopMyBubbles_SoundEnabled", (soundEnabled) ? 1 : 0);
	}
	
	public void ChangeMusicSettings(bool enabled) {
		
		if (enabled == musicEnabled)
			return;
		
		musicEnabled = enabled;
		
		if (enabled)
			audio.Play();
		else
			audio.Stop();
		
		PlayerPrefs.SetInt("PopMyBubbles_MusicEnabled",(musicEnabled) ? 1 : 0);
	}
	
	//------------------------------------------------
	
	public void PlayBadBoyPop() {
		
		#if UNITY_WEBPLAYER
		if (SoundManager.instance.soundEnabled)
			audio.PlayOneShot(badBoyPopSound);
		#else
		if (soundEnabled)
			audio.PlayOneShot(badBoyPopSound);
		#endif
	}
	
	public void PlayBubblePop() {
		
		#if UNITY_WEBPLAYER
		if (SoundManager.instance.soundEnabled)
			audio.PlayOneShot(bubblePopSound);
		#else
		if (soundEnabled)
			audio.PlayOneShot(bubblePopSound);
		#endif
	}
	
	public void PlayLaseredWater() {
		
		#if UNITY_WEBPLAYER
		if (SoundManager.instance.soundEnabled)
			audio.PlayOneShot(laseredWaterSound);
		#else
		if (soundEnabled)
			audio.PlayOneShot(laseredWaterSound);
		#endif
	}
	
	public void PlayPopAndEscape() {
		
		#if UNITY_WEBPLAYER
		if (SoundManager.instance.soundEnabled)
			StartCoroutine(PlayPopAndEscapeCoroutine());
		#else
		if (soundEnabled)
			StartCoroutine(PlayPopAndEscapeCoroutine());
		#endif
	}
	
	public void PlayBestScoreSound() {
		
		#if UNITY_WEBPLAYER
		if (SoundManager.instance.soundEnabled)
			audio.PlayOneShot(bestScoreSound);
		#else
		if (soundEnabled)
			audio.PlayOneShot(bestScoreSound);
		#endif
	}
	
	private IEnumerator PlayPopAndEscapeCoroutine() {
		
		audio.PlayOneShot(bubblePopSound);
		
		yield return new WaitForSeconds(0.3f);
		
		audio.PlayOneShot(characterEscapeSound);
	}
}
