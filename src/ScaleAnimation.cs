/*
 * Pulses localScale between the scale captured in Awake and scaleTo over each period of time
 * seconds. It restarts from the captured scale whenever the component is enabled.
 */
using UnityEngine;

public class ScaleAnimation : MonoBehaviour {

	private float startTime = 0f;
	public Vector3 scaleTo = Vector3.one;
	private Vector3 scaleFrom = Vector3.zero;
	public float time = 2f;
	
	void Awake()
	{
		scaleFrom = transform.localScale;
	}
	
	void OnEnable()
	{
		startTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
	
		float timeFactor = ((Time.time - startTime) % time) / time;
		
		if(timeFactor > 0.5f)
			timeFactor = 0.5f - (timeFactor - 0.5f);
			
		// The fold makes a triangle wave and the sine eases it. With time 2, elapsed 0.5s and 1.5s
		// both give sin(π/4)≈0.71, and 1s gives 1, which is full scaleTo.
		timeFactor = Mathf.Sin((timeFactor * 2f * Mathf.PI) / 2f);
		
		transform.localScale = Vector3.Lerp(scaleFrom, scaleTo, timeFactor);
	}
}
