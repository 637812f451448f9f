/*
 * Tutorial hint placed over the liquid spawner that fades out after the first water spawn and then
 * deactivates itself. The handler detaches from the spawner's event on its first call and records
 * the time that Update fades from.
 */
using UnityEngine;

public class Tutorial_WaterSpawn : MonoBehaviour {
	
	public Renderer graphicalTransform;
	
	public float fadeOutTime = 1f;
	
	private float fadeOutStart = -1;
	
	// Use this for initialization
	void Start () {
		LiquidSpawnerScript.instance.WaterSpawned += new LiquidSpawnerScript.WaterSpawnedHandler(WaterSpawned);
		
		// Only x and y are taken from the spawner, and z keeps this object's own depth.
		transform.position = new Vector3(LiquidSpawnerScript.instance.transform.position.x, LiquidSpawnerScript.instance.transform.position.y, transform.position.z);
	}
	
	// Update is called once per frame
	void Update () {
		
		if (fadeOutStart >= 0) {
			
			float alpha = 1 - (Time.time - fadeOutStart) / fadeOutTime;
			alpha = Mathf.Max(alpha, 0);
			graphicalTransform.material.color = new Color(graphicalTransform.material.color.r, graphicalTransform.material.color.g, graphicalTransform.material.color.b,  alpha);
			
			// Deactivating stops Update, so the fade runs only once.
			if (alpha <= 0)
				gameObject.SetActive(false);
		}
	}
	
	private void WaterSpawned() {
		
		LiquidSpawnerScript.instance.WaterSpawned -= new LiquidSpawnerScript.WaterSpawnedHandler(WaterSpawned);
		fadeOutStart = Time.time;
	}
}
