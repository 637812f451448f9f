/*
 * A star that absorbs up to totalParticleToSuck water particles, taken either through a trigger
 * collider or through a sensor callback, and kills each one it takes. Every count change writes
 * _ProgressY on the material so the fill rises with the count, and Reset empties it. Each star
 * that starts adds itself to the static stars list.
 */
using UnityEngine;
using System.Collections.Generic;

public class StarScript : LevelObject {
	
	public static List<StarScript> stars = new List<StarScript>();
	
	public int SuckedWaterParticleCount {
		get { return suckedWaterParticleCount; }
		set {
			suckedWaterParticleCount = value;
			
			// Fill height is a world Y between the bottom and top of the bounds. With bounds from
			// 2 to 4 and 3 of 5 particles, _ProgressY is 3.2. The float cast keeps the division
			// from truncating.
			renderer.material.SetFloat("_ProgressY", renderer.bounds.min.y + (float)suckedWaterParticleCount / totalParticleToSuck * renderer.bounds.size.y);
		}
	}
	
	public int totalParticleToSuck = 5;
	public Transform particle;
	private int suckedWaterParticleCount = 0;
	
	public override void Start () {
		
		base.Start();
		renderer.material.SetFloat("_ProgressY", renderer.bounds.min.y);
		
		//Clean up the list in case a star has been destroyed
		bool needClear = false;
		// If any listed star has been destroyed, the whole list is cleared rather than only the
		// dead entries, and then this star adds itself.
		foreach (StarScript star in stars)
			if (star == null) {
				needClear = true;
				break;
			}
		
		if (needClear)
			stars.Clear();
		
		stars.Add(this);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public override void Reset() {
		
		base.Reset();
		
		SuckedWaterParticleCount = 0;
	}
	
	void OnTriggerEnter(Collider otherCollider) {
		
		// Once the count reaches the total, further particles pass through and are not killed.
		if (otherCollider.tag == "WaterParticle" && SuckedWaterParticleCount < totalParticleToSuck) {
			SuckedWaterParticleCount++;
			otherCollider.GetComponent<WaterParticleScript>().Kill();
		}
	}
	
	public void OnSensor(GameObject otherObject) {

		if (otherObject.tag == "WaterParticle" && SuckedWaterParticleCount < totalParticleToSuck) {
			SuckedWaterParticleCount++;
			otherObject.GetComponent<WaterParticleScript>().Kill();
		}
	}
	
	public void OnSensorEnd(GameObject otherObject) {
		
	}
}
