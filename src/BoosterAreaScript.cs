/*
 * Keeps a list of water particle bodies inside the booster area, added by OnSensor and dropped by
 * OnSensorEnd or once their object is destroyed. Each physics step it sets a force on each body
 * along the area's up axis, weakening toward the far end.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoosterAreaScript : MonoBehaviour 
{
	[HideInInspector]
	public float maxForce;

	private List<ForceAffectedBody> forceAffectedBodies = new List<ForceAffectedBody>();

	void FixedUpdate() 
	{
		List<ForceAffectedBody> removeList = new List<ForceAffectedBody>();
	
		foreach (ForceAffectedBody body in forceAffectedBodies) 
		{
			if (body.gameObject != null)
			{
				Vector2 fromPos = new Vector2(body.gameObject.transform.position.x, body.gameObject.transform.position.y);
				Vector2 targetPos = new Vector2(transform.position.x, transform.position.y);
				Vector2 targetDir = new Vector2(transform.up.x, transform.up.y);

				// Distance is measured along up from the area's near edge, half its height below
				// the centre: a particle a quarter of the way in gets 0.75^(1/4) ≈ 0.93 of
				// maxForce, and one at the far end gets none.
				Vector2 relativePos = fromPos - (targetPos - targetDir * (transform.localScale.y / 2f));
				float remainDis = (relativePos).magnitude * Mathf.Cos(Vector2.Angle(relativePos, targetDir) * Mathf.Deg2Rad);
				float curPosOffset = Mathf.Min(remainDis / transform.localScale.y, 1f);
				float realPosOffset = 1f - curPosOffset;
				float strength = Mathf.Pow(realPosOffset, 1f/4f);
				float force = maxForce * strength;
				
				// push along the area's up axis
				ChipmunkBinding._cpBodySetForce(body.body, force * targetDir * 0.01f);
			}
			else 
			{
				removeList.Add(body);
			}
		}

		// Destroyed entries are collected first and removed after the loop, because the list
		// cannot change while it is being enumerated.
		foreach (ForceAffectedBody body in removeList)
			forceAffectedBodies.Remove(body);

		removeList.Clear();
	}

	void OnSensor(GameObject otherObject) 
	{
		if (otherObject.tag == "WaterParticle") 
		{		
			forceAffectedBodies.Add(new ForceAffectedBody(otherObject, otherObject.GetComponent<ChipmunkBody>().handle));
		}
	}

	void OnSensorEnd(GameObject otherObject) 
	{
		// find body then remove
		foreach (ForceAffectedBody forceAffectedBody in forceAffectedBodies) 
		{
			if (forceAffectedBody.gameObject == otherObject) 
			{
				ChipmunkBinding._cpBodySetForce(forceAffectedBody.body, Vector2.zero);

				forceAffectedBodies.Remove(forceAffectedBody);
				return;
			}
		}
	}

	private class ForceAffectedBody 
	{
		public GameObject gameObject;
		public System.IntPtr body;

		public ForceAffectedBody(GameObject _gameObject, System.IntPtr _body) 
		{
			gameObject = _gameObject;
			body = _body;
		}
	}
}
