/*
 * Level object that stays put until Play turns on gravity; Reset turns gravity off and zeroes both
 * velocities before the base reset.
 */
using UnityEngine;

public class SphereFreeFallScript : LevelObject {
	
	public override void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public override void Play() {
		rigidbody.useGravity = true;
	}
	
	public override void Reset() {
		rigidbody.useGravity = false;
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		base.Reset();
	}
}
