/*
 * Pins the object's z to zValue every frame, in the editor as well as in play, and leaves x and y
 * free.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PositionManager : MonoBehaviour {
	
	public float zValue = 0f;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		transform.position = new Vector3(transform.position.x, transform.position.y, zValue);
	}
	
	
}
