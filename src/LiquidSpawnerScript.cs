/*
 * Squirts pooled water particles from a turnable nozzle while the player holds a pointer or touch
 * inside a circular area on screen. Update reads input, which is mouse in the editor and touches
 * elsewhere, or the Space key. It sets spawnEnabled and runs a squash-and-stretch tween and a
 * squirt sound. FixedUpdate then emits one particle per spawnInterval until the capacity is used
 * up or blockSpawn is set. Each emission raises WaterSpawned and moves a shader fill level through
 * the SpawnedWaterParticleCount setter.
 */
using UnityEngine;
using System.Collections;

public class LiquidSpawnerScript : MonoBehaviour {
	
	/// <summary>
	/// Set in Awake and cleared in OnDisable, so it points at the most recently awakened spawner.
	/// </summary>
	public static LiquidSpawnerScript instance;

	public GameObject fillerObject;
	public GameObject bodyObject;
	
    /// <summary>
    /// Built in Start from the pivot's z rotation. For example, 90 degrees gives x 0 and y 1.
    /// FixedUpdate uses only x and y.
    /// </summary>
    private Vector3 spawnDirection = Vector3.zero;
	
	public Transform spawnPoint;
	public Transform turnablePivot;
	public Transform waterPrefab;
	public float clickRadius = 2;
	public Vector2 clickOffset = Vector2.zero;
	
	public float spawnInterval = 1f;
	/// <summary>
	/// Starts far in the past so the interval check in FixedUpdate passes as soon as spawning is
	/// enabled.
	/// </summary>
	private float lastSpawn = -9999999;
	public float startingForce = 100f;
	private bool spawnEnabled = false;
	
	public int startingWaterCapacity = 100;
	
	public float minScaleFactor = 0.4f;
	public float maxScaleFactor = 1.2f;
	public float animChangeInterval = 0.1f;
	private int animIndex = 0;
	
	private int count = 0;
	public GUIText counter;

	[HideInInspector]
	public bool blockSpawn = false;

	private int spawnedWaterParticleCount = 0;
	private int SpawnedWaterParticleCount {
		get {
			return spawnedWaterParticleCount;
		}
		// Every write also moves the _ProgressY threshold. It uses the filler's renderer when one
		// is set, otherwise this object's own renderer. With capacity 100, 25 spawned and a global
		// capacity of 100, the threshold sits at min.y + 0.75 * size.y.
		set {
			
			spawnedWaterParticleCount = value;
			if (fillerObject == null) {
				renderer.material.SetFloat("_ProgressY",renderer.bounds.min.y + (float)(startingWaterCapacity-spawnedWaterParticleCount) / GameManagerScript.globalWaterCapacity * renderer.bounds.size.y);
			}
			else if (fillerObject != null) {
				fillerObject.renderer.material.SetFloat("_ProgressY",fillerObject.renderer.bounds.min.y + (float)(startingWaterCapacity-spawnedWaterParticleCount) / GameManagerScript.globalWaterCapacity * fillerObject.renderer.bounds.size.y);
			}
		}
	}
	
	public delegate void WaterSpawnedHandler ();
	/// <summary>
	/// Raised once for each particle emitted in FixedUpdate.
	/// </summary>
	public event WaterSpawnedHandler WaterSpawned;
	
	void Awake () {
		instance = this;	
	}
	
	void OnDisable () {
		instance = null;	
	}
	
	void Start () {
		spawnDirection = new Vector3 (Mathf.Cos(turnablePivot.eulerAngles.z * Mathf.Deg2Rad),
										Mathf.Sin(turnablePivot.eulerAngles.z * Mathf.Deg2Rad),
										transform.position.z);
		// Keeps the click centre in GUI coordinates, with y flipped from the bottom, so it can be
		// compared with flipped mouse and touch positions.
		Vector3 screenCoordinates = Camera.mainCamera.WorldToScreenPoint(transform.position + new Vector3(clickOffset.x,clickOffset.y,transform.position.z));
		screenPos = new Vector2(screenCoordinates.x,Screen.height-screenCoordinates.y);
		// Goes through the property so the fill shader gets its starting level.
		SpawnedWaterParticleCount = 0;
	}

	void Update () {

		if (Application.isEditor) {
			
			// A pointer outside the circle, whose radius is half of clickRadius, cancels any
			// running tween. It also restores the scale and stops the sound unless a star is
			// filling.
			if (Vector2.Distance (new Vector2 (Input.mousePosition.x, Screen.height - Input.mousePosition.y), screenPos) > clickRadius/2f) {

				if (iTween.Count (this.gameObject) > 0) {
					iTween.Stop (this.gameObject);
					this.gameObject.transform.localScale = Vector3.one;
					if (!SoundManager2.instance.starFilling) {
						SoundManager2.instance.StopSquirt ();
					}
				}
				
			}
			
			if (Vector2.Distance (new Vector2 (Input.mousePosition.x, Screen.height - Input.mousePosition.y), screenPos) <= clickRadius/2f) {
				
				// Called every frame the pointer hovers over the spawner, whether or not a button
				// is held.
				GameManagerScript.instance.InterceptDrawing ();
				
				if (Input.GetMouseButtonUp (0)) {
					iTween.Stop (this.gameObject);
					addPingPong (1, 1, false, "to");
					if (!SoundManager2.instance.starFilling) {
						SoundManager2.instance.StopSquirt ();
					}
				}
				if (Input.GetMouseButton (0)) {
					
					// Starts the looping tween only when none is running, so a held button does
					// not restart it each frame.
					if (iTween.Count (this.gameObject) == 0 && !blockSpawn && SpawnedWaterParticleCount < startingWaterCapacity) {
						
						addPingPong (1.2f, 1.1f, true, "by");
						if (SpawnedWaterParticleCount < startingWaterCapacity) {
							SoundManager2.instance.PlaySquirt ();
						}
					} else if (blockSpawn || SpawnedWaterParticleCount == startingWaterCapacity) {
						iTween.Stop (this.gameObject);
						addPingPong (1, 1, false, "to");
						if (!SoundManager2.instance.starFilling) {
							SoundManager2.instance.StopSquirt ();
						}
					}
					
				}
				
				if (!spawnEnabled && Input.GetMouseButton (0)) {
					// Backdating by two intervals makes the first particle come out on the next
					// physics step, not a full interval later.
					lastSpawn = Time.time - 2f * spawnInterval;
					spawnEnabled = true;
				} else if (!Input.GetMouseButton (0)) {
					spawnEnabled = false;
				}
			
			} else {
				spawnEnabled = false;
			}
		}
		else {
			
			bool touching = false;
			// touching records whether any touch fell inside the circle this frame.
			foreach (Touch touch in Input.touches) {
				
				if (Vector2.Distance (new Vector2 (touch.position.x, Screen.height - touch.position.y), screenPos) <= clickRadius/2f) {
						
					GameManagerScript.instance.InterceptDrawing ();
						
					touching = true;
					if ((touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved) &&
						iTween.Count (this.gameObject) == 0 && !blockSpawn && SpawnedWaterParticleCount < startingWaterCapacity) {
						addPingPong (1.2f, 1.1f, true, "by");
						if (SpawnedWaterParticleCount < startingWaterCapacity) {
							SoundManager2.instance.PlaySquirt ();
						}
					} else if (blockSpawn || SpawnedWaterParticleCount == startingWaterCapacity) {
						iTween.Stop (this.gameObject);
						this.gameObject.transform.localScale = Vector3.one;
						if (!SoundManager2.instance.starFilling) {
							SoundManager2.instance.StopSquirt ();
						}
					}
					if (!spawnEnabled) {
						if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved) {
							lastSpawn = Time.time - 2f * spawnInterval;
							spawnEnabled = true;
						}
					} else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {

						spawnEnabled = false;
					}
				
				}
				
			}
			if (!touching)
				if (iTween.Count (this.gameObject) > 0) {
					iTween.Stop (this.gameObject);
					this.gameObject.transform.localScale = Vector3.one;
					if (!SoundManager2.instance.starFilling) {
						SoundManager2.instance.StopSquirt ();
					}
				}
			
			// With no touches at all, spawning is switched off.
			if (Input.touches.Length == 0) spawnEnabled = false;
			
			if (Input.touches.Length == 0 && iTween.Count (this.gameObject) > 0)
			{
				spawnEnabled = false;
				iTween.Stop (this.gameObject);
				this.gameObject.transform.localScale = Vector3.one;
				if (!SoundManager2.instance.starFilling) {
					SoundManager2.instance.StopSquirt ();
				}
			}
				
		}

		// Space works on every platform and runs after the input branches, so holding it
		// re-enables spawning even when those branches cleared it this frame.
		if (!spawnEnabled && Input.GetKey(KeyCode.Space)) {
			lastSpawn = Time.time - 2f * spawnInterval;
			spawnEnabled = true;
		}
		
	}

	void FixedUpdate ()
	{
		// lastSpawn is reset whenever the interval has elapsed and spawning is not blocked, even
		// if nothing was emitted.
		if (Time.time - lastSpawn >= spawnInterval && !blockSpawn) {
			
			if (spawnEnabled && SpawnedWaterParticleCount < startingWaterCapacity) {

				Transform newWater = WaterPoolManager.instance.Instantiate(spawnPoint.position, Quaternion.identity).transform;

				count++;

				SpawnedWaterParticleCount++;
				if (counter != null) {
					counter.text = count.ToString();
				}
			 
				if (newWater != null) {
					// Example: with startingForce 100, the speed falls between 90 and 100 along
					// the nozzle direction.
					Vector2 initialVelocity = new Vector2(spawnDirection.x,spawnDirection.y) * Random.Range(0.9f,1f) * startingForce; 
				
        			newWater.GetComponent<ChipmunkBody>().velocity = initialVelocity;
				}
					
				if (WaterSpawned != null) {
					
					WaterSpawned();
					
				}
			}
			
			lastSpawn = Time.time;
		}
	}
	
	void OnGUI () {
	
	}
	private Vector2 screenPos = Vector2.zero;
	
	/// <summary>
	/// "by" multiplies the current scale and loops it back and forth every 0.1 s when ping is true.
	/// "to" eases to the absolute scale given.
	/// </summary>
	private void addPingPong (float xVal, float yVal, bool ping, string scaleType) {
		Hashtable ht = new Hashtable ();
		ht.Add ("x",xVal);
		ht.Add ("y", yVal);
		ht.Add ("time", 0.1f);
		ht.Add ("easetype", iTween.EaseType.linear);
		if (ping)
			ht.Add ("looptype", iTween.LoopType.pingPong);
		else
			ht.Add ("looptype", iTween.LoopType.none);
		if (scaleType == "by") 
			iTween.ScaleBy (this.gameObject, ht);
		else if (scaleType == "to")
			iTween.ScaleTo (this.gameObject,ht);
	}
	
	/// <summary>
	/// Converts the half click radius from screen pixels into world units so the gizmo shows the
	/// clickable area.
	/// </summary>
	void OnDrawGizmos () {
		Vector3 pos = Camera.mainCamera.WorldToScreenPoint(transform.position);
		pos = new Vector3 (pos.x + clickRadius / 2f,pos.y,pos.z);
		Vector3 radiusEdge = Camera.mainCamera.ScreenToWorldPoint(pos);
		Gizmos.DrawWireSphere(transform.position + new Vector3(clickOffset.x,clickOffset.y,transform.position.z), Mathf.Abs (transform.position.x - radiusEdge.x));
	}
	
	public void SetWaterCapacity (int waterCapacity) {
		startingWaterCapacity = waterCapacity;	
	}
	
	public int GetLeftWaterCount () {
		// Remaining particles, for example 100 - 30 = 70.
		return (startingWaterCapacity-spawnedWaterParticleCount);
		
	}
	
	
	
}
