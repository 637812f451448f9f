using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Base class for game objects that can be played and reset.
/// </summary>
public class LevelObject : MonoBehaviour 
{
	private Vector3 origPosition;
	private Quaternion origRotation;
	private Vector3 origScale;

	public static List<LevelObject> levelObjects = new List<LevelObject>();
	
	/// <summary>
	/// Used to initialize references as early as possible before calling other Start()'s.
	/// </summary>
	public virtual void Awake() 
	{
		if (!levelObjects.Contains(this))
		{
			levelObjects.Add(this);	
		}
	}
	
	/// <summary>
	/// A destroyed object leaves the cache, so Play and Reset reach live objects only.
	/// </summary>
	void OnDestroy()
	{
		levelObjects.Remove(this);
	}
	
	/// <summary>
	/// Store our original transform to start off.
	/// </summary>
	public virtual void Start()
	{
		origPosition = transform.position;
		origRotation = transform.rotation;
		origScale = transform.localScale;
	}
	
	/// <summary>
	/// Call Play on all cached level objects.
	/// </summary>
	public static void PlayAllLevelObjects()
	{
		foreach (LevelObject levelObject in levelObjects)
		{
			levelObject.Play();
		}
	}
	
	/// <summary>
	/// Called when Play Game button is clicked.
	/// </summary>
	public virtual void Play()
	{
	}
	
	/// <summary>
	/// Reset all cached level objects.
	/// </summary>
	public static void ResetAllLevelObjects()
	{
		foreach (LevelObject levelObject in levelObjects)
		{
			levelObject.Reset();
		}
	}
	
	/// <summary>
	/// Called when Reset Game button is clicked.
	/// </summary>
	public virtual void Reset()
	{
		gameObject.SetActive(true);
		transform.position = origPosition;
		transform.rotation = origRotation;
		transform.localScale = origScale;
	}
}
