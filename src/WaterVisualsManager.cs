/*
 * Mirrors each registered water particle as one particle of this object's ParticleSystem, so all
 * the water is drawn as a single particle set that follows the physics objects. Water particles
 * join and leave through AddWaterParticle and RemoveWaterParticle, and each call rebuilds the
 * particle array. Every frame, Update copies each object's position into its particle. At most
 * particlePerSecond times a second it also emits a spark at each water position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WaterVisualsManager : MonoBehaviour 
{
	public static WaterVisualsManager instance;
	
	public ParticleSystem sparkParticleSystem;
	private ParticleSystem particleSys;
	private Mesh mesh;
	private MeshFilter meshFilter;
	
	public int particlePerSecond = 7;
	private ParticleSystem.Particle[] particles;
	private float lastEmitTime;
	private float emitInterval;
	
	private  List<WaterVisual> waterVisuals = new List<WaterVisual>();
	
	//Classes
	
	public class WaterVisual
	{
		public WaterParticleScript waterParticleScript;
		public ParticleSystem.Particle particle;
		
		public WaterVisual (WaterParticleScript _waterParticleScript)
		{
			waterParticleScript = _waterParticleScript;
			
			particle = new ParticleSystem.Particle ();
			particle.position = waterParticleScript.transform.position;
			particle.color = Color.white;
			particle.size = 1;
			particle.lifetime = 1;
		}
	}
	
	//Functions
	
	void OnEnable ()
	{
		instance = this;
		
		particleSys = GetComponent<ParticleSystem> ();
		
		// The default 7 per second gives an interval of about 0.143 seconds. Starting lastEmitTime
		// one interval in the past lets the first Update emit at once.
		emitInterval = 1 / (float)particlePerSecond;
		lastEmitTime = -emitInterval;
	}
	
	void OnDisable ()
	{
		waterVisuals.Clear ();
	}
	
	public void AddWaterParticle (WaterParticleScript waterParticleScript)
	{
		WaterVisual waterVisual = new WaterVisual (waterParticleScript);
		
		waterVisuals.Add (waterVisual);
		
		ResetParticlesArray();
		
		// The array is pushed right away, so a new particle shows before the next Update.
		particleSys.SetParticles (particles, particles.Length);
	}
	
	public void RemoveWaterParticle (WaterParticleScript waterParticleScript)
	{
		WaterVisual waterVisualToRemove = null;
		// If the same script was registered more than once, the last match is the one removed.
		foreach (WaterVisual waterVisual in waterVisuals)
		{
			if (waterVisual.waterParticleScript == waterParticleScript)
				waterVisualToRemove = waterVisual;
		}
		
		if (waterVisualToRemove != null)
			waterVisuals.Remove(waterVisualToRemove);
		
		ResetParticlesArray();
		
		// When no visuals remain, the system is cleared only if it still holds particles.
		if(particles != null && particles.Length > 0)
			particleSys.SetParticles(particles, particles.Length);
		else if (particleSys != null && particleSys.particleCount != 0 )
			particleSys.SetParticles (null,0);
	}
	private void ResetParticlesArray ()
	{
		// Rebuilt from scratch on each add or remove, so index i in particles always matches
		// waterVisuals[i].
		particles = new ParticleSystem.Particle[waterVisuals.Count];
		
		for (int i = 0 ; i < waterVisuals.Count ; i++)
		{
			particles[i] = waterVisuals[i].particle;
		}
	}
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (waterVisuals.Count > 0)
		{
			bool sparkIsEmitted = false;
			if(Time.time - lastEmitTime >= emitInterval )
			{
				lastEmitTime = Time.time;
				sparkIsEmitted = true;
			}
			
			for (int i = 0 ; i < waterVisuals.Count ; i++)
			{
				// The particle is updated inside its WaterVisual and then copied into the array
				// that SetParticles uses.
				waterVisuals[i].particle.position = waterVisuals[i].waterParticleScript.transform.position;
				particles[i] = waterVisuals[i].particle;
				
				// Each spark gets a random XY velocity in [-1, 1], a size between 0.5 and 0.8 and
				// a lifetime of 1.
				if(sparkIsEmitted)
					sparkParticleSystem.Emit(waterVisuals[i].waterParticleScript.transform.position,new Vector3( UnityEngine.Random.Range(-1f,1f),UnityEngine.Random.Range(-1f,1f),0),UnityEngine.Random.Range(0.5f,0.8f),1,Color.white);
			}
			particleSys.SetParticles (particles, particles.Length);
		}
	}
}
