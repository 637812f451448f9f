/*
 * Keeps one persistent audio object for the squirt loop and delayed star-fill cues. Awake lets
 * only the first instance survive scene loads and sets its AudioSource clip to the squirt sound.
 * Playback reads the sound flag from SoundManager.instance, so that object must already exist.
 * starFilling only records which of the two sounds was asked for last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager2 : MonoBehaviour {
	
	public static SoundManager2 instance = null;
	
	public AudioClip squirtSound;
	public AudioClip starFillSound_1;
	public AudioClip starFillSound_2;
	public AudioClip starFillSound_3;
	
	public bool starFilling = false;
	
	//------------------------------------------------
	
	void Awake() {
		
		//Destroy previous if this object was already created
		if (instance != null) {
			DestroyImmediate(gameObject);
			return;
		}
		
		DontDestroyOnLoad(gameObject);
		instance = this;
		
		audio.clip = squirtSound;
	}
	
	public void PlaySquirt() {
		
		starFilling = false;
		
		if (SoundManager.instance.soundEnabled)
			audio.Play();
	}
	
	public void StopSquirt() {
		
		audio.Stop();
	}
	
	public void PlayStarFill(float starCount) {
		
		starFilling = true;
		
		if (SoundManager.instance.soundEnabled)
			StartCoroutine(PlayStarFillCoroutine(starCount));
	}
	
	public void StopStarFill() {
		
		// Cancels any star-fill cue still inside its half-second wait, then halts the AudioSource.
		StopAllCoroutines();
		audio.Stop();
	}
	
	private IEnumerator PlayStarFillCoroutine (float starCount) {
		yield return new WaitForSeconds(0.5f);
		
		// Exact float comparison, so only counts of 1, 2 or 3 play a cue. Any other value, such as
		// 0 or 2.5, stays silent after the wait.
		if (starCount == 1f)
			audio.PlayOneShot(starFillSound_1);
		else if (starCount == 2f)
			audio.PlayOneShot(starFillSound_2);
		else if (starCount == 3f)
			audio.PlayOneShot(starFillSound_3);
	}
}
