/*
 * Moves one end of a portal pair and sends water particles that touch it to its sibling point.
 * Entry callbacks queue each particle in teleportableObjects. The next Update places the
 * particle's Chipmunk body at the sibling with its stored velocity and adds it to the sibling's
 * triggerEnterDisabledObjects. The sibling's exit callback removes it again, so an arriving
 * particle is not sent straight back until it has left. Each frame the point also spins and is
 * placed by DoMovement, and the transform and the physics body are kept in step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PortalPointScript : MonoBehaviour 
{
	#region Public Fields
	
	/// <summary>
	/// Update multiplies this by 30 to get degrees per second, so 10 turns the point 300 degrees
	/// each second.
	/// </summary>
	public float rotationSpeed = 10f;
	public float oneFrameTime = 0.1f;
	
	public Texture2D[] portalPointTextures;
	public MoveMode moveMode = MoveMode.None;
	public MoveDirection moveDirection = MoveDirection.Forward;
	public MoveAnimMode moveAnimMode = MoveAnimMode.Normal;
	/// <summary>
	/// Seconds for one full movement cycle; zero or less keeps the point fixed at origPosition.
	/// </summary>
	public float moveCompleteTime = 0f;
	public float circleMoveWidth = 0f;
	public float circleMoveHeight = 0f;
	/// <summary>
	/// Phase offset in degrees; 90 starts the circle at the top, one circleMoveHeight above the
	/// centre.
	/// </summary>
	public float circleStartAngle = 0f;
	
	[HideInInspector]
	public List<GameObject> triggerEnterDisabledObjects = new List<GameObject>();
	
	#endregion Public Fields
	
	#region Private Fields
	
	private int currentTextureIndex = -1;
	
	/// <summary>
	/// Captured once in Start; it is the centre of circular motion and the resting place when the
	/// point does not move.
	/// </summary>
	private Vector3 origPosition = Vector3.zero;
	
	private float moveStartTime = 0f;
	
	private LoopPath loopPath;
	private Vector3[] loopPathNodes;
	public Material pathVisualMaterial;
	
	/// <summary>
	/// Objects that entered this point and wait for the next Update to move them to the sibling.
	/// </summary>
	private List<TeleportableObject> teleportableObjects = new List<TeleportableObject>();
	
	private Transform otherPoint;
	
	private float teleportTime = 0.1f;
	
	private ChipmunkBody portalBody;
	
	#endregion Private Fields
	
	#region Public Enums
	
	public enum MoveMode
	{
		None,
		Circular,
		Path
	}
	
	public enum MoveDirection
	{
		Forward,
		Backward
	}
	
	public enum MoveAnimMode
	{
		Normal,
		PingPong
	}
	
	public enum TeleportCondition
	{
		Traveling1,
		Traveling2,
		Off
	}
	
	#endregion Public Enums
	
	#region Public Classes
	
	/// <summary>
	/// One pending teleport; only gameObject and velocity are read when the move happens.
	/// </summary>
	public class TeleportableObject
	{
		public GameObject gameObject;
		public TeleportCondition teleportCondition;
		
		public float teleportFactor;
		
		public float teleportStartTime;
		public Vector2 velocity;
	}
	
	#endregion Public Classes
	
	#region HelperMethods
	
	#endregion HelperMethods
	
	void Awake()
	{
		loopPath = transform.GetComponentInChildren<LoopPath>();
	}
	
	/// <summary>
	/// Finds the sibling from this object's own name, so the two points must be named Point1 and
	/// Point2 under one parent.
	/// </summary>
	public void Start()
	{
		portalBody = GetComponent<ChipmunkBody>();
		
		if(name == "Point1")
			otherPoint = transform.parent.FindChild("Point2");
		else if(name == "Point2")
			otherPoint = transform.parent.FindChild("Point1");
		
		origPosition = transform.position;
		
		if(moveMode != MoveMode.None)
			moveStartTime = Time.time;
			
		// Only the path mode needs a LoopPath child.
		if(loopPath != null)
			loopPathNodes = loopPath.nodes.ToArray();
		
		if(moveMode == MoveMode.Path)
		{
			LoopPath.GeneratePathVisual(loopPathNodes, pathVisualMaterial, 10, transform.position.z, loopPath.lineStyle);
		}
		else if(moveMode == MoveMode.Circular)
		{
			// 41 samples run from t=0 to t=1, so the last node repeats the first and the drawn
			// ellipse closes. The start angle is not applied, because a full loop looks the same
			// from any phase.
			Vector3[] circularNodes = new Vector3[41];
			for(int i = 0; i <= 40; i++)
			{
				float t = i / 40f;
				float circleX = Mathf.Cos(t * Mathf.PI * 2) * circleMoveWidth;
				float circleY = Mathf.Sin(t * Mathf.PI * 2) * circleMoveHeight;
				circularNodes[i] = new Vector3(origPosition.x + circleX, origPosition.y + circleY, origPosition.z);
			}
			
			LoopPath.GeneratePathVisual(circularNodes, pathVisualMaterial, 1, transform.position.z, LoopPath.LineStyle.Loop);
		}
	}

	// Update is called once per frame
	void Update () {
		
		// Removals are collected here and applied after the loop, because changing
		// teleportableObjects while enumerating it would throw.
		List<TeleportableObject> removeObjects = new List<TeleportableObject>();
		
		foreach(TeleportableObject teleportableObject in teleportableObjects)
		{
			ChipmunkBody objectBody = teleportableObject.gameObject.GetComponent<ChipmunkBody>();
			ChipmunkBinding.cpBodySetPos(objectBody.handle, otherPoint.position);
			ChipmunkBinding._cpBodySetVel(objectBody.handle, teleportableObject.velocity);
			
			teleportableObject.gameObject.GetComponent<WaterParticleScript>().ResetTrailRenderer();
			
			// Blocks the sibling from queuing the particle back here on arrival; its exit callback
			// lifts the block.
			if(!otherPoint.GetComponent<PortalPointScript>().triggerEnterDisabledObjects.Contains(teleportableObject.gameObject))
				otherPoint.GetComponent<PortalPointScript>().triggerEnterDisabledObjects.Add(teleportableObject.gameObject);
		
			removeObjects.Add(teleportableObject);
		}
		
		foreach(TeleportableObject removeObject in removeObjects)
		{
			teleportableObjects.Remove(removeObject);
		}
		
		transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z + (rotationSpeed * 30) * Time.deltaTime);
		
		Vector3 newPos = DoMovement();
		
		transform.position = newPos;
		
		// Moves the physics body with the sprite, so the sensor follows the visible point.
		ChipmunkBinding.cpBodySetPos(portalBody.handle, newPos);
	}
	
	private Vector3 DoMovement()
	{
		if(moveMode == MoveMode.None || moveCompleteTime <= 0)
			return origPosition;
		
		// Fraction of the current cycle in [0,1). For example, with moveCompleteTime 4, five
		// seconds in gives 0.25.
		float timeFactor = ((Time.time - moveStartTime) % moveCompleteTime) / moveCompleteTime;
		
		if(moveAnimMode == MoveAnimMode.PingPong)
		{
			// PingPong goes out and back within one cycle: 0.25 becomes 0.5, while 0.75 becomes
			// 1.5 and folds back to 0.5.
			timeFactor *= 2f;
			
			if(timeFactor >= 1)
				timeFactor = 2f - timeFactor;
		}
		
		if(moveDirection == MoveDirection.Backward)
			timeFactor = 1 - timeFactor;
		
		Vector3 returnPos = origPosition;
		if(moveMode == MoveMode.Circular)
		{
			float circleX = Mathf.Cos((timeFactor * Mathf.PI * 2) + (circleStartAngle/180f) * Mathf.PI) * circleMoveWidth;
			float circleY = Mathf.Sin((timeFactor * Mathf.PI * 2) + (circleStartAngle/180f) * Mathf.PI) * circleMoveHeight;
			returnPos = new Vector3(origPosition.x + circleX, origPosition.y + circleY, origPosition.z);
		}
		else if(moveMode == MoveMode.Path)
		{
			// The result from LoopPath.PointOnPath is used directly, without adding origPosition.
			returnPos = LoopPath.PointOnPath(loopPathNodes, timeFactor);
		}
		
		return returnPos;
	}
	
	void OnDrawGizmosSelected()
	{
		if(moveMode == MoveMode.Circular)
		{
			Gizmos.color = Color.green;
			Gizmos.matrix = Matrix4x4.identity;
		
			Vector3 center = Vector3.zero;
			// While playing, the transform moves, so the stored centre is used; in the editor
			// Start has not run, so the current position is used.
			if(Application.isPlaying)
				center = origPosition;
			else
				center = transform.position;
		
			Vector3 startPos = new Vector3(center.x + Mathf.Cos(0f) * circleMoveWidth, center.y + Mathf.Sin(0f) * circleMoveHeight, center.z);
		
			Vector3 last = startPos;
		
			for(int i = 1; i < 40; i++)
			{
				float t = i / 40f;
				float circleX = Mathf.Cos(t * Mathf.PI * 2) * circleMoveWidth;
				float circleY = Mathf.Sin(t * Mathf.PI * 2) * circleMoveHeight;
				Vector3 nextPos = new Vector3(center.x + circleX, center.y + circleY, center.z);
			
				Gizmos.DrawLine(last, nextPos);
			
				last = nextPos;
			}
		
			Gizmos.DrawLine(last, startPos);
		
			// Marks the starting point on the circle, taken from circleStartAngle.
			float tempCircleX = Mathf.Cos((circleStartAngle / 180f) * Mathf.PI) * circleMoveWidth;
			float tempCircleY = Mathf.Sin((circleStartAngle / 180f) * Mathf.PI) * circleMoveHeight;
			Vector3 tempPos = new Vector3(center.x + tempCircleX, center.y + tempCircleY, center.z);
		
			Gizmos.color = Color.yellow;
		
			Gizmos.DrawSphere(tempPos, 0.2f);
		}
		else if(moveMode == MoveMode.Path)
		{
			if(loopPath != null)
				this.loopPath.DrawGizmoHandler(Color.green);
			else
			{
				// Awake does not run in edit mode, so the LoopPath is looked up here.
				this.GetComponentInChildren<LoopPath>().DrawGizmoHandler(Color.green);
			}
		}
	}
	
	/// <summary>
	/// Drops pending teleports and entry blocks; the owning portal's Reset calls this on both
	/// points.
	/// </summary>
	public void Reset()
	{
		this.triggerEnterDisabledObjects.Clear();
		this.teleportableObjects.Clear();
	}
	
	/// <summary>
	/// Collider path: queues the object without reading its velocity, so it leaves the sibling with
	/// zero velocity. It also blocks the object on the sibling at once.
	/// </summary>
	void OnTriggerEnter (Collider other) 
	{
		if(other.tag == "WaterParticle" || other.tag == "FreeFall")
		{
			if(triggerEnterDisabledObjects.Contains(other.gameObject) == false)
			{
				TeleportableObject teleportableObject = new TeleportableObject();
				teleportableObject.gameObject = other.gameObject;
				teleportableObject.teleportCondition = TeleportCondition.Traveling1;
		
				teleportableObject.teleportStartTime = Time.time;
		
				teleportableObjects.Add(teleportableObject);
		
				otherPoint.GetComponent<PortalPointScript>().triggerEnterDisabledObjects.Add(other.gameObject);
			}
		}
	}
	void OnTriggerExit(Collider other)
	{
		if(other.tag == "WaterParticle" || other.tag == "FreeFall")
		{
			if(triggerEnterDisabledObjects.Contains(other.gameObject) == true)
			{
				triggerEnterDisabledObjects.Remove(other.gameObject);
			}
		}
	}
	
	/// <summary>
	/// Chipmunk sensor path: captures the current velocity so the teleported particle keeps its
	/// speed. Update adds the sibling block later.
	/// </summary>
	void OnSensor(GameObject otherObject) 
	{
		if(otherObject.tag == "WaterParticle" || otherObject.tag == "FreeFall")
		{
			if(triggerEnterDisabledObjects.Contains(otherObject) == false)
			{
				TeleportableObject teleportableObject = new TeleportableObject();
				teleportableObject.gameObject = otherObject;
				teleportableObject.teleportCondition = TeleportCondition.Traveling1;
			
				teleportableObject.teleportStartTime = Time.time;
				teleportableObject.velocity = ChipmunkBinding._cpBodyGetVel (otherObject.GetComponent<ChipmunkBody>().handle);
			
				teleportableObjects.Add(teleportableObject);
			}
		}
	}
	
	/// <summary>
	/// Leaving the sensor lifts the block, so this point can teleport the particle on its next
	/// entry.
	/// </summary>
	void OnSensorEnd(GameObject otherObject) 
	{
		if(otherObject.tag == "WaterParticle" || otherObject.tag == "FreeFall")
		{
			if(triggerEnterDisabledObjects.Contains(otherObject) == true)
			{
				triggerEnterDisabledObjects.Remove(otherObject);
			}
		}
	}
}
