/*
 * Keeps a ball parked at the position it had in Awake until Play enables gravity with a small
 * downward push. Reset puts it back at rest there.
 */
using UnityEngine;

public class MainBallScript : MonoBehaviour {
	
	private Vector3 startingPosition;
	
	void Awake () {
		startingPosition = transform.position;
	}
	
	void Start () {
		
	}
	
	void Update () {
		
	}
	
	public void Play () {
		rigidbody.useGravity = true;
		this.rigidbody.AddForce(Vector3.down * 10);
	}
	
	public void Reset () {
		rigidbody.useGravity = false;
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		this.transform.position = startingPosition;
	}
}
