/*
 * Shows an erasing hint hand that waits beforeFadeOut seconds after Start, then fades its alpha by
 * elapsed time.
 */
using UnityEngine;

public class Tutorial_LineErasing : MonoBehaviour {
	
	public Renderer handTransform;
	
	public float fadeOutTime = 2f;
	
	private float fadeOutStart_Hand = -1;
	private float fadeOutStart_Line = -1;
	private float beforeFadeOut = 3f;
	
	// Use this for initialization
	void Start () {
		fadeOutStart_Hand = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		
		if (Time.time - fadeOutStart_Hand > beforeFadeOut && fadeOutStart_Hand >= 0) {
			
			// Alpha is beforeFadeOut minus elapsed time over fadeOutTime. With 3 and 2, it is 1.5
			// when the fade begins, 1 at 4 s and 0 at 6 s.
			float alpha = beforeFadeOut - (Time.time - fadeOutStart_Hand) / fadeOutTime;
			alpha = Mathf.Max(alpha, 0);
			handTransform.material.color = new Color(handTransform.material.color.r, handTransform.material.color.g, handTransform.material.color.b,  alpha);		
		}
	}
}
