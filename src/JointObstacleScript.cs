/*
 * After Reset, the next FixedUpdate zeroes this level object's linear and angular velocity once,
 * so the body comes to rest.
 */
using UnityEngine;

public class JointObstacleScript : LevelObject {


    private bool stop;
	// Use this for initialization
	public override void Awake () {
		base.Awake();
	}
	
	public override void Start () {
        base.Start();
	}
	
	void Update () {
	}

    void FixedUpdate()
    {
        if (stop)
        {
            // Cleared on the physics step, not in Reset itself, so the zeroing happens in the same
            // loop as the physics.
            rigidbody.angularVelocity = Vector3.zero;
            rigidbody.velocity = Vector3.zero;
            stop = false;
        }
    }

    public override void Reset()
    {
        base.Reset();
        stop = true;
    }
}
