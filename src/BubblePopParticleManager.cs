/*
 * Scene-wide emitter reached through instance, which is set by whichever object was enabled last;
 * EmitParticle places emitCount particles on a circle of emitRadius around a point, each moving
 * outward at speed 2.
 */
using UnityEngine;

public class BubblePopParticleManager : MonoBehaviour 
{
	public static BubblePopParticleManager instance;

	public int emitCount = 50;
	public float emitRadius = 0.75f;

	void OnEnable() 
	{
		instance = this;
	}

	public void EmitParticle(Vector3 position) 
	{
		for (int i=0; i<emitCount; i++) 
		{
			float randomRad = Random.Range(0, Mathf.PI * 2f);
			
			Vector3 emitOffset = new Vector3(Mathf.Cos(randomRad) * emitRadius, Mathf.Sin(randomRad) * emitRadius, 0f);
			Vector3 finalPosition = new Vector3(position.x + emitOffset.x, position.y + emitOffset.y, position.z);
			
			particleSystem.Emit(finalPosition, emitOffset.normalized * 2f, Random.Range(0.3f, 0.5f), 1f, particleSystem.startColor);
		}
	}
}
