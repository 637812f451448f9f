/*
 * On contact, adds a unit velocity change to the other rigidbody, equal to its reversed travel
 * direction reflected about the first contact normal.
 */
using UnityEngine;

public class BouncerObstacleScript : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	void OnCollisionEnter(Collision collisionInfo) 
	{
		collisionInfo.contacts[0].otherCollider.rigidbody.AddForce(Vector3.Reflect(Vector3.Normalize(-collisionInfo.contacts[0].otherCollider.rigidbody.velocity), collisionInfo.contacts[0].normal) * 1f, ForceMode.VelocityChange);
	}
}
