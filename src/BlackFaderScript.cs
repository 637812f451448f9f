using UnityEngine;
using System.Collections;

public class BlackFaderScript : MonoBehaviour
{
	public delegate void OnFadeInDoneEvent();

	public static BlackFaderScript instance = null;

	// Full-screen black sprite; transparent while no fade runs.
	public UISprite blackSprite;
	public float fadeTime = 0.3f;

	private int fadeCount = 0;

	void Awake()
	{
		instance = this;
		SetAlpha(0f);
	}

	// Runs on the caller: fades to black, calls onFadeInDone, then fades out on the fader itself,
	// since the callback may switch the caller off or load another scene (which ends the fade-out).
	public IEnumerator AnimateFadeInOut(OnFadeInDoneEvent onFadeInDone)
	{
		int fade = ++fadeCount;
		for (float time = 0f; time < fadeTime; time += Time.deltaTime)
		{
			SetAlpha(time / fadeTime);
			yield return null;
		}
		SetAlpha(1f);

		if (onFadeInDone != null)
			onFadeInDone();

		if (this != null)
			StartCoroutine(FadeOut(fade));
	}

	private IEnumerator FadeOut(int fade)
	{
		for (float time = 0f; time < fadeTime && fade == fadeCount; time += Time.deltaTime)
		{
			SetAlpha(1f - time / fadeTime);
			yield return null;
		}
		if (fade == fadeCount)
			SetAlpha(0f);
	}

	private void SetAlpha(float alpha)
	{
		Color color = blackSprite.color;
		color.a = alpha;
		blackSprite.color = color;
	}
}
