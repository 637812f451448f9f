/*
 * Spins a cross obstacle through a motor on jointTransform, with speed converted from radians to
 * degrees. Reset flags a stop so the next physics step zeroes this rigidbody's velocities.
 */
using UnityEngine;

public class MotoredCrossJointObstacleScript : LevelObject {
	
	public Transform jointTransform;
	public float speed = 0f;
	private bool stop = false;
	public override void Start () {
		base.Start();
		jointTransform.GetComponent<ChipmunkSimpleMotor>().rate = speed * Mathf.Rad2Deg;
	}
	
	void Update () {
		
	}
	
	void FixedUpdate () {
		if (stop) {
			
			this.rigidbody.angularVelocity = Vector3.zero;
			this.rigidbody.velocity = Vector3.zero;
			stop = false;
		}
	}
	
	public override void Reset () {
		base.Reset();
		stop = true;
	}
}
