using UnityEngine;

public class TrailScript : MonoBehaviour {

	private Vector3 lastPosition = Vector3.zero;
	
	public float maxScale = 3;
	public float scaleFactor = 0.1f;
	
	// Use this for initialization
	void Start () {
		lastPosition = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		transform.localScale = new Vector3(1, Mathf.Min(Vector3.Distance(transform.position, lastPosition) * scaleFactor, maxScale), 1);
		lastPosition = transform.position;
	}
}
