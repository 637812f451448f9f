/*
 * Pops the failure panel open: Awake keeps the panel's own scale and shrinks it to 0.05 in x and
 * y, and ShowFailedEnd shows the black background at eight times the screen size and sets the
 * start time, leaving -1 until then, so that Update grows the panel back.
 */
using UnityEngine;

public class FailedEndScript_2 : MonoBehaviour
{
	public UISprite blackBackground;
	public float panelScaleTime = 0.1f;

	private Vector3 origPanelScale = Vector3.one;
	private Vector3 startingPanelScale = new Vector3(0.05f, 0.05f, 1.0f);
	private float animationStartTime = -1f;

	void Awake()
	{
		origPanelScale = transform.localScale;
		transform.localScale = startingPanelScale;
	}

	void Update()
	{
		if (animationStartTime >= 0f)
		{
			// With panelScaleTime 0.1, after 0.05 s the factor is 0.5, halfway; Min keeps it at
			// full size after that.
			float animationFactor = (Time.time - animationStartTime) / panelScaleTime;
			transform.localScale = Vector3.Lerp(startingPanelScale, origPanelScale, Mathf.Min(animationFactor, 1.0f));
		}
	}

	public void ShowFailedEnd()
	{
		blackBackground.gameObject.SetActive(true);
		blackBackground.transform.localScale = new Vector3(Screen.width * 8, Screen.height * 8, 1);
		animationStartTime = Time.time;
	}
}
