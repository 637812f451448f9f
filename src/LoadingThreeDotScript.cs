/*
 * Animates trailing dots on the attached label. Every oneDotTime seconds one more dot is appended
 * to the label's starting text until dotCount dots show, and then the cycle restarts with none.
 */
using UnityEngine;

public class LoadingThreeDotScript : MonoBehaviour {
	private string originalString = string.Empty;
	private UILabel dotLabel;

	public float oneDotTime = 1.0f;
	public int dotCount = 3;
	private float lastCycleTime;
	
	void Awake () {
		dotLabel = GetComponent<UILabel>();
		originalString = dotLabel.text;
		lastCycleTime = Time.time;
	}
	
	void Update () {
		// One cycle lasts (dotCount + 1) * oneDotTime, which is 4 seconds with the defaults.
		if(Time.time - lastCycleTime >= (dotCount + 1) * oneDotTime){
			lastCycleTime = Time.time;
		}
		
		int index = 0;
		for(int i = 0 ;i < (dotCount + 1) ;i++){
			// index ends as the highest step whose start has passed; the strict comparison shows
			// zero dots at the very start of a cycle.
			if(Time.time - lastCycleTime > i * oneDotTime){
				index = i;
			}
		}
		
		dotLabel.text = originalString;
		for(int i = 0;i< index;i++){
			dotLabel.text += ".";
		}
	}
}
