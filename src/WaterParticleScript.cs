/*
 * Drives one pooled water particle. It moves itself under the game panel and caps the speed of its
 * Chipmunk body. While active it is registered with WaterVisualsManager, and once it falls below y
 * = -20 it hands itself back to WaterPoolManager through the PoolWaterData the pool gave it.
 */
using UnityEngine;
using System.Collections;

public class WaterParticleScript : MonoBehaviour {
	
	private ChipmunkBody body;
	public TrailRenderer trailRenderer;
	private WaterPoolManager.PoolWaterData poolWaterData;
	public float velocityLimit = 10;

	private static float origTime=0.1f;
	
	//Functions
	
	public void SetPoolWaterData (WaterPoolManager.PoolWaterData data)
	{
		poolWaterData = data;
	}
	private void Awake ()
	{
		transform.parent = GameManagerScript.instance.gamePanel.transform;
	}
	
	private void OnEnable ()
	{
		// Registration follows the active state, so deactivated pooled particles stop being drawn.
		WaterVisualsManager.instance.AddWaterParticle(this);
	}
	
	private void OnDisable ()
	{
		WaterVisualsManager.instance.RemoveWaterParticle(this);
	}
	
	//MonoBehaviour Functions
	void Start ()
	{
		ResetTrailRenderer();
		
		body = GetComponent<ChipmunkBody>();
		body.velocityLimit = velocityLimit;
	}
	
	void FixedUpdate ()
	{
	}
	
	void Update()
	{
		if(transform.position.y < -20)
		{
			Kill();
		}
	}
	
	public void Kill () 
	{
		// Returns only this particle's own pool entry, which works once SetPoolWaterData has been
		// called.
		WaterPoolManager.instance.Destroy(poolWaterData);
	}
	
	public void ResetTrailRenderer ()
	{
		trailRenderer.time = -1;
	}
	
	private IEnumerator ResetTrail ()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		Debug.Log(origTime);
		trailRenderer.time = origTime;
	}
	
	public void OnWaterFastContact ()
	{
	}
}
