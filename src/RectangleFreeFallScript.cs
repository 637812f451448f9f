/*
 * A block that stays put until Play turns on Unity gravity. Reset turns gravity off and zeroes
 * both velocities before base Reset, so no leftover motion carries into the next run.
 */
using UnityEngine;

public class RectangleFreeFallScript : LevelObject
{
	// Use this for initialization
	public override void Start () {
		
		base.Start();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public override void Play ()
	{
		this.rigidbody.useGravity = true;
	}
	
	public override void Reset ()
	{
		this.rigidbody.useGravity = false;
		this.rigidbody.velocity = Vector3.zero;
		this.rigidbody.angularVelocity = Vector3.zero;
		
		base.Reset ();
	}
}
