/*
 * A balloon that captures the Player-tagged object on trigger contact and carries it upward with a
 * steady force. Clicking it plays its sound, spawns the particle prefab at its position,
 * deactivates it and releases the capture; Reset also releases it.
 */
using UnityEngine;

public class BaloonScript : LevelObject 
{
	GameObject mainBall;
	public Transform particle;
	private bool mainBallCaptured = false;

	public override void Awake() 
	{
		mainBall = GameObject.FindGameObjectWithTag("Player");
		base.Awake();
	}
	
	public override void Start() 
	{
		base.Start();
	}
	
	public override void Reset() 
	{
		base.Reset();
		mainBallCaptured = false;
	}
	
	void FixedUpdate() 
	{
		
		if (mainBallCaptured) 
		{
			mainBall.rigidbody.AddForce(new Vector3(0, 15f, 0f));
			transform.position = mainBall.transform.position;
		}
		
	}
	
	void OnTriggerEnter(Collider otherCollider) 
	{
		if (otherCollider.tag == "Player") 
		{
			mainBallCaptured = true;			
		}
	}
	
	void OnMouseDown() 
	{
		audio.Play();
		Instantiate(particle, transform.position, transform.rotation);
		gameObject.active = false;
		mainBallCaptured = false;
	}
}
