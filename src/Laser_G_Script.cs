/*
 * Runs a laser beam between two endpoint transforms that blinks on and off on a timed cycle while
 * each endpoint ping-pongs between its start position and an offset. Start caches the Chipmunk
 * body handles and the start and end positions, then calls Play. Each frame Update advances the
 * timing and motion, pushes the endpoint poses into their physics bodies, and rebuilds the
 * collider segment and stretched sprite between them. Reset stops the motion and restores the
 * start state until Play is called again.
 */
using UnityEngine;

public class Laser_G_Script : LevelObject
{
	
	Transform colliderObject;
	CapsuleCollider capsuleCollider;

	private UISprite lineSprite;

	public Transform point1;
	public Transform point2;

	public float beamColliderRadius = 0.1f;

	/// <summary>
	/// Native handles of the endpoint bodies, cached in Start and written every frame while
	/// playing.
	/// </summary>
	System.IntPtr point1Ptr;
	System.IntPtr point2Ptr;
	
	public float delayTime;
	public float onTime;
	public float offTime;
	
	bool isOn = true;
	
	/// <summary>
	/// X/y offset from an endpoint's starting local position to the far end of its ping-pong path.
	/// </summary>
	public Vector2 point1Dist = Vector2.zero;
	public Vector2 point2Dist = Vector2.zero;

	Vector3 point1StartPos = Vector3.zero;
	Vector3 point1EndPos = Vector3.zero;
	
	Vector3 point2StartPos = Vector3.zero;
	Vector3 point2EndPos = Vector3.zero;

	public float point1Speed;
	public float point2Speed;

	/// <summary>
	/// Stays in [0,2): 0–1 moves out toward the end position, 1–2 moves back.
	/// </summary>
	float point1MoveFactor;
	float point2MoveFactor;

	ChipmunkBody colliderBody;
	ChipmunkSegmentShape colliderShape;

	/// <summary>
	/// -1 means not playing, so Update skips timing and motion but still refreshes the collider.
	/// </summary>
	float playStartTime = -1;
	
	public override void Awake()
	{
	}
	
	public override void Start()
	{
		// Both endpoints need a ChipmunkBody. The child named "Collider" needs a ChipmunkBody, a
		// ChipmunkSegmentShape and a UISprite, and OnOffChanged also uses its LaserColliderScript.
		point1Ptr = point1.GetComponent<ChipmunkBody>().handle;
		point2Ptr = point2.GetComponent<ChipmunkBody>().handle;
		
		colliderObject = this.transform.FindChild("Collider");
		colliderBody = colliderObject.GetComponent<ChipmunkBody>();
		colliderShape = colliderObject.GetComponent<ChipmunkSegmentShape>();
		base.Start();
		
		colliderObject.localPosition = new Vector3(colliderObject.localPosition.x, colliderObject.localPosition.y, Mathf.Max(point1.localPosition.z, point2.localPosition.z) + 0.5f);
		
		lineSprite = colliderObject.transform.GetComponent<UISprite>();

		point1StartPos = point1.localPosition;
		point1EndPos = point1.localPosition + new Vector3(point1Dist.x, point1Dist.y, 0);

		point2StartPos = point2.localPosition;
		point2EndPos = point2.localPosition + new Vector3(point2Dist.x, point2Dist.y, 0);

		Play ();

	}
	
	void Update()
	{
		if(playStartTime >= 0)
		{
			// Clamped at zero, so during the delay the value is 0, which falls in the on phase.
			// Example: onTime 2, offTime 1, no delay, 2.5 s after Play gives 2.5 % 3 = 2.5 > 2, so
			// the beam is off.
			float timeNow = Mathf.Max(0, Time.time - delayTime - playStartTime);
			if(timeNow % (onTime + offTime) <= onTime)
			{
				if(!isOn)
					OnOffChanged(true);
			}
			else
			{
				if(isOn)
					OnOffChanged(false);
			}

			// Speed is in path lengths per second. At speed 0.5 the trip out takes 2 s and the
			// trip back another 2 s.
			point1MoveFactor = (point1MoveFactor + point1Speed * Time.deltaTime) % 2;
			point2MoveFactor = (point2MoveFactor + point2Speed * Time.deltaTime) % 2;

			if(point1MoveFactor < 1.0f)
			{
				point1.localPosition = Vector3.Lerp(point1StartPos, point1EndPos, point1MoveFactor);
			}
			else
			{
				// On the return leg the fraction is taken from end to start. For example, a factor
				// of 1.25 puts the endpoint 25% of the way back.
				point1.localPosition = Vector3.Lerp(point1EndPos, point1StartPos, point1MoveFactor % 1);
			}
			
			if(point2MoveFactor < 1.0f)
			{
				point2.localPosition = Vector3.Lerp(point2StartPos, point2EndPos, point2MoveFactor);
			}
			else
			{
				point2.localPosition = Vector3.Lerp(point2EndPos, point2StartPos, point2MoveFactor % 1);
			}
			
			// The transforms drive the physics bodies: world x/y becomes position and z rotation
			// is turned into radians.
			ChipmunkBinding.cpBodySetPos(point1Ptr, new Vector2(point1.position.x, point1.position.y));
			ChipmunkBinding.cpBodySetAngle(point1Ptr, point1.eulerAngles.z * Mathf.Deg2Rad);
			
			ChipmunkBinding.cpBodySetPos(point2Ptr, new Vector2(point2.position.x, point2.position.y));
			ChipmunkBinding.cpBodySetAngle(point2Ptr, point2.eulerAngles.z * Mathf.Deg2Rad);
		}
		UpdateCollider();
	}
	
	/// <summary>
	/// Before play the green end markers are built from the current world positions plus the
	/// offsets. During play they add the stored local end positions to this object's world
	/// position.
	/// </summary>
	void OnDrawGizmos()
	{
		Gizmos.color = Color.white;
		Gizmos.DrawLine(point1.position, point2.position);
		if(!Application.isPlaying)
		{
			Gizmos.color = Color.green;
			Gizmos.DrawSphere(point1.position + new Vector3(point1Dist.x, point1Dist.y, 0), beamColliderRadius);
			Gizmos.DrawSphere(point2.position + new Vector3(point2Dist.x, point2Dist.y, 0), beamColliderRadius);
			Gizmos.DrawLine(point1.position + new Vector3(point1Dist.x, point1Dist.y, 0), point2.position + new Vector3(point2Dist.x, point2Dist.y, 0));
		}
		else
		{
			Gizmos.color = Color.green;
			Gizmos.DrawSphere(this.transform.position + point1EndPos, beamColliderRadius);
			Gizmos.DrawSphere(this.transform.position + point2EndPos, beamColliderRadius);
			Gizmos.DrawLine(this.transform.position + point1EndPos, this.transform.position + point2EndPos);
			
		}
	}
	
	void OnOffChanged(bool _isOn)
	{
		isOn = _isOn;
		lineSprite.enabled = isOn;
		colliderObject.GetComponent<LaserColliderScript>().isActive = isOn;
	}
	
	void UpdateCollider()
	{
		// Centres the collider object halfway between the endpoints.
		colliderObject.position = point2.position + (point1.position - point2.position)/2;
		colliderObject.localPosition = new Vector3(colliderObject.localPosition.x, colliderObject.localPosition.y, Mathf.Max(point1.localPosition.z, point2.localPosition.z) + 0.1f);

		Vector2 normal = new Vector2(point1.position.x, point1.position.y) - new Vector2(point2.position.x, point2.position.y);
		// Atan2 of Vector2.right is 0, so this is the beam direction from point2 to point1 in
		// degrees, in the range -180 to 180.
		float angle = Vector2AngleDifference(Vector2.right, normal.normalized) * Mathf.Rad2Deg;
		
		colliderObject.eulerAngles = new Vector3(colliderObject.eulerAngles.x, colliderObject.eulerAngles.y, angle);
		
		// Sets the sprite's x scale to the beam length.
		lineSprite.transform.localScale = new Vector3(Vector3.Distance(point1.position, point2.position), lineSprite.transform.localScale.y, lineSprite.transform.localScale.z);

		// Brightness pulses between 0.8 and 1.0. Sin maps into [-1,1], then +1, /2 and /5 give
		// 0–0.2. The period is 2π/6, about 1.05 s.
		float col = (Mathf.Sin(Time.time * 6) + 1) / 2 / 5 + 0.8f;
		lineSprite.color = new Color(col, col, col, 1);

		// The body sits at the origin with zero angle, so the segment endpoints can be given
		// directly in world coordinates.
		ChipmunkBinding.cpBodySetPos(colliderBody.handle, Vector2.zero);
		ChipmunkBinding.cpBodySetAngle(colliderBody.handle, 0);
		ChipmunkBinding.cpSegmentShapeSetEndpoints(colliderShape.handle, point1.position, point2.position);
	}
	
	float Vector2AngleDifference(Vector2 vector_1, Vector2 vector_2)
	{
		// Result is in radians and is not wrapped to a fixed range.
		return Mathf.Atan2(vector_2.y, vector_2.x) - Mathf.Atan2(vector_1.y, vector_1.x);
	}

	public override void Play ()
	{	
		base.Play();
		
		// The on/off cycle and its delay are measured from this moment.
		playStartTime = Time.time;
	}

	public override void Reset ()
	{	
		base.Reset();
		
		// Zeroing the move factors makes the next Play start outbound from the start positions,
		// and OnOffChanged(true) re-enables the sprite and collider.
		playStartTime = -1;

		point1.localPosition = point1StartPos;
		point2.localPosition = point2StartPos;

		OnOffChanged(true);
		
		point1MoveFactor = 0;
		point2MoveFactor = 0;
	}

}
