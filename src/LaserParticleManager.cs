/*
 * Keeps the most recently enabled manager in a static instance and emits a small burst of
 * particles scattered around a given point.
 */
using UnityEngine;

public class LaserParticleManager : MonoBehaviour 
{
	public static LaserParticleManager instance;
	public int emitCount = 10;
	public float emitRadius = 0.2f;
	void OnEnable()
	{
		instance = this;
	}
	public void EmitParticle(Vector3 position)
	{
		for(int i=0; i<emitCount; i++)
		{
			// Jitters x and y by up to emitRadius each way, keeping z, so each particle lands in a
			// square around the point.
			Vector3 relPosition = new Vector3(position.x + Random.Range(-emitRadius, emitRadius), position.y + Random.Range(-emitRadius, emitRadius), position.z);
			particleSystem.Emit(relPosition, Vector3.zero, 0.5f, 2f, Color.white);
		}
	}
}
