/*
 * Tutorial hint that fades out the hand graphic when the player starts drawing a line, fades the
 * line graphic when drawing ends, and then hides itself. Start subscribes to both LineDrawer
 * events. Each handler unsubscribes itself and records a start time, which Update turns into a
 * linear alpha fade.
 */
using UnityEngine;

public class Tutorial_LineDraw : MonoBehaviour {
	
	public Renderer handTransform;
	public Renderer lineTransform;
	
	public float fadeOutTime = 1f;
	
	private float fadeOutStart_Hand = -1;
	private float fadeOutStart_Line = -1;
	
	// Use this for initialization
	void Start () {
		LineDrawer.instance.LineDrawStarted += new LineDrawer.LineDrawStartedHandler(LineDrawStarted);
		LineDrawer.instance.LineDrawEnded += new LineDrawer.LineDrawEndedHandler(LineDrawEnded);
	}
	
	// Update is called once per frame
	void Update () {
		
		if (fadeOutStart_Hand >= 0) {
			
			// Alpha falls from 1 to 0 over fadeOutTime. With 1 s, it is 0.5 half a second after
			// the start, and Max stops it going below zero.
			float alpha = 1 - (Time.time - fadeOutStart_Hand) / fadeOutTime;
			alpha = Mathf.Max(alpha, 0);
			handTransform.material.color = new Color(handTransform.material.color.r, handTransform.material.color.g, handTransform.material.color.b,  alpha);		
		}
		
		if (fadeOutStart_Line >= 0) {
			
			float alpha = 1 - (Time.time - fadeOutStart_Line) / fadeOutTime;
			alpha = Mathf.Max(alpha, 0);
			lineTransform.material.color = new Color(lineTransform.material.color.r, lineTransform.material.color.g, lineTransform.material.color.b,  alpha);		
		}
		
		// The object is deactivated only once both graphics are fully transparent.
		if (handTransform.material.color.a <= 0 && lineTransform.material.color.a <= 0)
			gameObject.SetActive(false);
	}
	
	private void LineDrawStarted() {
		
		// A new delegate for the same method and target matches the one added in Start, so this
		// detaches it and only the first draw starts the fade.
		LineDrawer.instance.LineDrawStarted -= new LineDrawer.LineDrawStartedHandler(LineDrawStarted);
		fadeOutStart_Hand = Time.time;
	}
	
	private void LineDrawEnded() {
		
		LineDrawer.instance.LineDrawEnded -= new LineDrawer.LineDrawEndedHandler(LineDrawEnded);
		fadeOutStart_Line = Time.time;
	}
}
