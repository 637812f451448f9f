/*
 * Lays the panel's children out one screen width apart and, when a drag ends, springs the panel to
 * the nearest page. Page i gets snap x −i × Screen.width. Each page after the first is placed
 * Screen.width to the right of the one before.
 */
using UnityEngine;

public class DragPanelSnapScript : MonoBehaviour {
	
	int pageCount;
	Vector3[] pageSnapPositions;

	// Use this for initialization
	void Start () {
		GetComponent <UIDraggablePanel>().onDragFinished = new UIDraggablePanel.OnDragFinished(this.OnDragFinished);
		pageCount = transform.childCount;
		pageSnapPositions = new Vector3[pageCount];
		//setup snapping positions
		for(int i = 0; i < pageCount; i++){
			Transform page = transform.GetChild(i);
			if(i == 0){
				pageSnapPositions[i] = new Vector3(0, transform.localPosition.y, transform.localPosition.z);
			}
			else{
				Transform previousPage = transform.GetChild(i - 1);
				// Screen.width is read only here in Start, so the layout and snap positions follow
				// the screen width at startup.
				pageSnapPositions[i] = new Vector3(pageSnapPositions[i - 1].x - Screen.width, transform.localPosition.y, transform.localPosition.z);
				page.localPosition = new Vector3(previousPage.localPosition.x + Screen.width, page.localPosition.y, page.localPosition.z);
			}
		}
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	void OnDragFinished(){
		if(pageCount > 0){
			Vector3 closestSnapPosition = pageSnapPositions[0];
			float shortestDistance = Mathf.Abs(transform.localPosition.x - pageSnapPositions[0].x);
			// Only x is compared; on a tie the earlier page wins because of the strict comparison.
			// Example: width 800, panel at −500 gives distances 500, 300 and 1100, so the panel
			// springs to −800.
			for(int i = 1; i < pageSnapPositions.Length; i++){
				float curDist = Mathf.Abs(transform.localPosition.x - pageSnapPositions[i].x);
				if(curDist < shortestDistance){
					closestSnapPosition = pageSnapPositions[i];
					shortestDistance = curDist;
				}
			}
			SpringPanel.Begin(this.gameObject, closestSnapPosition, 20f);
		}
	}
}
