using UnityEngine;

public class StoryScript : MonoBehaviour {

	private UIDraggablePanel draggablePanel;
	private UIPanel panel;

	public GameObject panelToClose;

	private static float scrollStartDelay = 2;	
	
	private static float scrollSpeed = 0.2f;

	private float previousClick  = 0.0f;
	public UITexture storyTexture;

	float doubleClickDelay = 0.3f;

	private float endY;
	
	private float scrollStartTime;
	private bool touchAvailable = true; 

	private bool autoScroll = true;

	void Awake () {
		draggablePanel = transform.GetComponent<UIDraggablePanel>();
		panel = transform.GetComponent<UIPanel>();
		// Set the scroll end position
		endY = storyTexture.transform.localScale.y - panel.clipRange.w + 2 * (panel.clipSoftness.y);
		// Remember the start time
		scrollStartTime = Time.time;
	}
	
	void Update () {
		if(Input.touches.Length > 0 || Input.GetMouseButtonDown(0)){
			if(touchAvailable){
				float diff = Time.time - previousClick;
				
				if(diff < doubleClickDelay){
					Debug.Log("DC");
					NGUITools.SetActive(panelToClose,false);
				}else{
					Debug.Log("not DC");
				}
				
				previousClick = Time.time;
				touchAvailable = false;
			}
		}

		if(Input.touches.Length == 0){
			touchAvailable = true;
		}
		// Has the user touched the screen?
		if (Input.touches.Length > 0 || Input.GetMouseButton(0)) {
			// Cancel the autoscroll
			autoScroll = false;
		} else {
			// Has the waiting delay time expired?
			if (autoScroll && Time.time - scrollStartTime >= scrollStartDelay) {
				// Autoscroll by repeatedly adding a value to the current vertical position
				// until it reaches the end position
				if (panel.transform.localPosition.y < endY) {
					draggablePanel.MoveAbsolute(Vector3.up * Time.deltaTime * scrollSpeed);
				} else {
					autoScroll = false;
				}
			}
		}
	}
}
