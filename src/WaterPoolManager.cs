/*
 * Keeps a fixed pool of water particle objects and hands them out instead of creating and
 * destroying them during play. Start wraps every WaterParticleScript already in the scene, then
 * adds inactive prefab clones. The number of clones is the summed starting water of liquid
 * spawners, exploding objects and bad boys. Instantiate reuses the first inactive entry, Destroy
 * deactivates it, and the static list is cleared when the manager is disabled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WaterPoolManager : MonoBehaviour 
{
	public static WaterPoolManager instance;
	
	public Transform waterPrefab;
	
	public bool particleCountWarner;
	
	public static List<PoolWaterData> poolWaters = new List<PoolWaterData>();	
	
	//Classes
	
	public class PoolWaterData
	{
		public GameObject gameObject;
		public ChipmunkBody chipmunkBody;
		public WaterParticleScript script;
	}
	
	//Functions
	
	void OnEnable ()
	{
		instance = this;
		
	}
	
	void OnDisable ()
	{
		poolWaters.Clear();
		instance = null;
	}
	
	// Use this for initialization
	void Start () 
	{
		WaterParticleScript[] waterParticleScripts = FindObjectsOfType(typeof(WaterParticleScript)) as WaterParticleScript[];
		foreach (WaterParticleScript script in waterParticleScripts)
		{
			PoolWaterData poolWaterData = new PoolWaterData();
			
			poolWaterData.gameObject = script.gameObject;
			poolWaterData.chipmunkBody = script.GetComponent<ChipmunkBody>();
			poolWaterData.script = script;
			
			// This back-reference is what lets the particle's Kill return exactly this entry to
			// the pool.
			poolWaterData.script.SetPoolWaterData(poolWaterData);
			
			poolWaters.Add (poolWaterData);
		}
		
		int addWaterCount = CalculateTotalWaterCountToAdd();
		
		Debug.Log("Count of Water to Instantiate : " + addWaterCount + "   *   Total Water Count : " + (waterParticleScripts.Length + addWaterCount));
		
		
		for (int i = 0 ; i < addWaterCount ; i++)
		{
			Transform clone = Instantiate(waterPrefab) as Transform;
			// Clones start inactive so that Instantiate treats them as free slots.
			clone.gameObject.SetActive(false);
			PoolWaterData poolWaterData = new PoolWaterData();
			
			poolWaterData.gameObject = clone.gameObject;
			poolWaterData.chipmunkBody = clone.GetComponent<ChipmunkBody>();
			poolWaterData.script = clone.GetComponent<WaterParticleScript>();
			
			poolWaterData.script.SetPoolWaterData(poolWaterData);
			
			poolWaters.Add (poolWaterData);
		}
	}
	
	private int CalculateTotalWaterCountToAdd ()
	{
		int waterCount = 0;

		// The clone count is the plain sum of all starting amounts; e.g. two spawners holding 50
		// each plus one exploding object with 20 gives 120 clones.
		foreach (LiquidSpawnerScript liquidSpawner in GameManagerScript.instance.liquidSpawners)
		{
			waterCount += liquidSpawner.startingWaterCapacity;
		}
		foreach (ExplodingObjectScript_G explodingObject in FindObjectsOfType(typeof(ExplodingObjectScript_G)))
		{
			waterCount += explodingObject.startingWater;
		}
		foreach (BadBoyScript_G badBoy in FindObjectsOfType(typeof(BadBoyScript_G)))
		{
			waterCount += badBoy.startingWater;
		}
	
		return waterCount;
	}
	
	public GameObject Instantiate (Vector3 position, Quaternion rotation)
	{
		foreach (PoolWaterData poolWaterData in poolWaters)
		{
			if (!poolWaterData.gameObject.activeSelf)
			{
				poolWaterData.gameObject.transform.position = position;
				// The Chipmunk body is positioned directly as well as the Transform, so both agree
				// before the object is reactivated.
				ChipmunkBinding.cpBodySetPos(poolWaterData.chipmunkBody.handle, position);
				
				poolWaterData.gameObject.transform.rotation = rotation;
				// Only the Z rotation is passed to the body.
				ChipmunkBinding.cpBodySetAngle(poolWaterData.chipmunkBody.handle, rotation.eulerAngles.z);
				
				poolWaterData.gameObject.SetActive(true);
				
				return poolWaterData.gameObject;
			}
		}
		
		// Reached when every pooled entry is already active, because the pool never grows after
		// Start.
		throw new Exception("Pool ERROR !!!");
	}
	
	public void Destroy (PoolWaterData poolWaterData)
	{
		poolWaterData.gameObject.SetActive(false);
	}
	
	public void WakeUpWaters()
	{
		foreach (PoolWaterData poolWaterData in poolWaters)
		{
			// Sleeping bodies are woken so that resting water responds again.
			if (poolWaterData.chipmunkBody.isSleeping)
				poolWaterData.chipmunkBody.Activate();
		}
	}
}
