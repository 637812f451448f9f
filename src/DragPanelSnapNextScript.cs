/*
 * Snaps a draggable panel to one of several targets. Start computes, for each target, the panel x
 * that brings it to where the first target sits. When a drag ends, the panel moves at most one
 * target left or right of the current one, depending on how far it was dragged, and springs there.
 */
using UnityEngine;

public class DragPanelSnapNextScript : MonoBehaviour {
	
	
	public int snapTolerancePixelCount = 10;
	public Transform[] snapToObjects;
	public float snapStrength = 15.0f;
	
	int snapObjectCount;
	
	Vector3[] snapPositions;
	int currentSnappedIndex;

	// Use this for initialization
	void Start () {
		GetComponent <UIDraggablePanel>().onDragFinished = new UIDraggablePanel.OnDragFinished(this.OnDragFinished);
		if(snapToObjects == null || snapToObjects.Length == 0){
			return;
		}
		snapObjectCount = snapToObjects.Length;
		snapPositions = new Vector3[snapObjectCount];
		
		//setup snapping positions relatively to their first containing object
		for(int i = 0; i < snapObjectCount; i++){
			if(i == 0){
				snapPositions[i] = new Vector3(0, transform.localPosition.y, transform.localPosition.z);
			}
			else{
				// Example: first target at x 0 and second at 400 give the second a snap x of −400.
				snapPositions[i] = new Vector3(-(snapToObjects[i].localPosition.x - snapToObjects[0].localPosition.x), transform.localPosition.y, transform.localPosition.z);
			}
		}
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	void OnDragFinished(){
		
		if(snapObjectCount > 0){
			float offSetX = transform.localPosition.x - snapPositions[currentSnappedIndex].x;
			// The offset is in the panel's local units. Example: tolerance 10, current index 1
			// with snap −400, panel at −385. The offset is 15, so the panel goes back to index 0;
			// within ±10 it springs back to the current target.
			if(offSetX > snapTolerancePixelCount){
				currentSnappedIndex = Mathf.Max(0, currentSnappedIndex - 1);
			}
			else if(offSetX < -snapTolerancePixelCount){
				currentSnappedIndex = Mathf.Min(snapToObjects.Length - 1, currentSnappedIndex + 1);
			}
			else{ //snap to the previously snapped object
			} 
			SpringPanel.Begin(this.gameObject, snapPositions[currentSnappedIndex], snapStrength);
		}
	}
}
