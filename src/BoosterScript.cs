/*
 * Sets up a booster: pushes its maxForce into the BoosterAreaScript, aligns particle rotation with
 * the booster's z rotation, and outlines the area in the editor.
 */
using UnityEngine;

public class BoosterScript : MonoBehaviour 
{
	public Transform boosterAreaTransform;
	public ParticleSystem particleSystem;
	public float maxForce = 50f;

	void Awake() 
	{
		boosterAreaTransform.GetComponent<BoosterAreaScript>().maxForce = maxForce; 
	}

	void Start () 
	{
		particleSystem.startRotation = -transform.eulerAngles.z * Mathf.Deg2Rad;
	}

	void Update () 
	{
	}

	void OnDrawGizmos() 
	{
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.color = Color.cyan;
		Gizmos.DrawWireCube(boosterAreaTransform.localPosition, new Vector3(boosterAreaTransform.localScale.x / transform.localScale.x, boosterAreaTransform.localScale.y / transform.localScale.y, 0f));
	}

	void OnTriggerEnter(Collider otherCollider) 
	{
		if (otherCollider.tag == "WaterParticle") 
		{
			float dis = Vector3.Distance(otherCollider.transform.position, transform.position);
			// The push grows as the particle nears the centre: radius 1, x scale 2 and distance
			// 0.5 give 1.5 × maxForce.
			otherCollider.rigidbody.AddForce(transform.rotation * Vector3.back * (transform.GetComponent<SphereCollider>().radius * transform.localScale.x - dis) * maxForce); 
		}
	}
}
