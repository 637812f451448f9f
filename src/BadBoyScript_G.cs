/*
 * A floating enemy that takes in water particles reported through OnSensor and swells briefly with
 * each one. When full it tells GameManagerScript it has failed, then after explodeDelay sprays
 * fresh water outward and swaps itself for an active clone of flyingCharacter. Each frame Update
 * takes a base position from DoMovement (fixed, ellipse or LoopPath), adds a small circular wobble
 * and a pulsing scale, and copies the result into the Chipmunk body. Start sets origPosition,
 * origScale and the random wobble values that Update relies on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BadBoyScript_G : MonoBehaviour 
{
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

	public string[] randomTextureSet;
	public Transform waterPrefab;
	public UISprite baloonTransform;
	public UISprite fillerTransform;
	public Transform killParticle;
	public Transform flyingCharacter;
	private Transform flyingCharacterClone;

	public int startingWater = 0;

	private int suckedWaterParticleCount = 0;
	/// <summary>
	/// The setter also drives the filler sprite: with totalParticleToSuck 15, a count of 5 gives
	/// fillAmount 5/15 ≈ 0.33, and a full balloon gives 1.
	/// </summary>
	public int SuckedWaterParticleCount 
	{
		get {
			return suckedWaterParticleCount;
		}
		set {
			suckedWaterParticleCount = value;
			fillerTransform.fillAmount = (float) suckedWaterParticleCount / totalParticleToSuck;
		}
	}

	/// <summary>
	/// Shared registry of live enemies; Start appends each one, and first wipes the whole list if
	/// it holds any destroyed entry.
	/// </summary>
	public static List<BadBoyScript_G> instances = new List<BadBoyScript_G>();

	public float explodeDelay = 0.5f;
	public float explosionForce = 10f;
	/// <summary>
	/// Capacity also sets size: Awake and Start scale the collider radius and the transform by
	/// totalParticleToSuck / minTotalParticleToSuck, so a capacity of 30 doubles both.
	/// </summary>
	public int totalParticleToSuck = 15;
	private int minTotalParticleToSuck = 15;
	private float extraScale = 0.1f;
	private List<GameObject> suckedWaterParticles = new List<GameObject>();

	private float randomMove = 0f;
	private float randomMoveDelay = 0f;
	public float randomMoveMin = 0.1f;
	public float randomMoveMax = 0.2f;
	public float moveSpeed = 1f;
	private Vector3 origPosition = Vector3.zero;

	private float randomScale = 0f;
	private float randomScaleDelay = 0f;
	public float randomScaleMin = 0.5f;
	public float randomScaleMax = 0.7f;
	public float scaleSpeed = 1f;
	private Vector3 origScale = Vector3.one;

	public float moveCompleteTime = 0f;
	public float circleMoveWidth = 0f;
	public float circleMoveHeight = 0f;
	public float circleStartAngle = 0f;
	public MoveMode moveMode = MoveMode.None;
	public MoveDirection moveDirection = MoveDirection.Forward;
	public MoveAnimMode moveAnimMode = MoveAnimMode.Normal;
	private float moveStartTime = 0f;
	private LoopPath loopPath;
	private Vector3 [] loopPathNodes;
	public Material pathVisualMaterial = null;

	private System.IntPtr bodyPtr = System.IntPtr.Zero;

	void Awake() 
	{
		ChipmunkCircleShape shape = gameObject.GetComponent<ChipmunkCircleShape>();
		// Radius grows with capacity from a base of 0.65: a capacity of 30 gives 0.65 × 30/15 =
		// 1.3.
		shape.radius = 0.65f * ((float) totalParticleToSuck / minTotalParticleToSuck);

		loopPath = transform.GetComponentInChildren<LoopPath>();
		flyingCharacterClone = Instantiate(flyingCharacter, transform.position, Quaternion.identity) as Transform;
		flyingCharacterClone.gameObject.SetActive(false);
	}

	void Start() 
	{
		if (randomTextureSet.Length > 0)
			baloonTransform.spriteName = randomTextureSet[Random.Range(0, randomTextureSet.Length)];

		transform.localScale = transform.localScale * ((float) totalParticleToSuck / minTotalParticleToSuck);
		
		origPosition = transform.position;
		randomMove = Random.Range(randomMoveMin, randomMoveMax);
		randomMoveDelay = Random.Range(0f, Mathf.PI*2f);

		origScale = transform.localScale;
		randomScale = Random.Range(randomScaleMin, randomScaleMax);
		randomScaleDelay = Random.Range(0f, Mathf.PI*2f);

		SuckedWaterParticleCount = startingWater;

		if (moveMode != MoveMode.None) 
			moveStartTime = Time.time;
		
		// instantiate path from loop path; only the path mode needs one
		if (loopPath != null)
			loopPathNodes = loopPath.nodes.ToArray();

		if (moveMode == MoveMode.Path) 
		{	
			// instantiate visual path
			LoopPath.GeneratePathVisual(loopPathNodes, pathVisualMaterial, 10, transform.position.z, loopPath.lineStyle);
		} 
		else if (moveMode == MoveMode.Circular) 
		{	
			// instantiate visual path from circular node
			Vector3 [] nodes = new Vector3[41];
			// Forty-one nodes at steps of 1/40 turn; node 40 lands back on node 0 and closes the
			// drawn ellipse, which starts at angle 0 rather than at circleStartAngle.
			for (int i=0; i<=40; ++i) 
			{
				float angle = i / 40f;
				float x = Mathf.Cos(angle*Mathf.PI*2f) * circleMoveWidth;
				float y = Mathf.Sin(angle*Mathf.PI*2f) * circleMoveHeight;
				nodes[i] = new Vector3(origPosition.x + x, origPosition.y + y, origPosition.z);
			}
		
			LoopPath.GeneratePathVisual(nodes, pathVisualMaterial, 1, transform.position.z, LoopPath.LineStyle.Loop);
		}

		// add me (badboy) to instances
		bool hasNullInstance = false;
		// A null entry means a registered enemy has been destroyed, so the list is emptied before
		// this one is added.
		foreach (var badBoy in instances) 
		{
			if (badBoy == null) 
			{
				hasNullInstance = true;
				break;
			}
		}
		
		if (hasNullInstance) instances.Clear();
		
		instances.Add(this);
	}
	
	void Update() 
	{
		if (bodyPtr == System.IntPtr.Zero)
			bodyPtr = gameObject.GetComponent<ChipmunkBody>().handle;			

		Vector3 newPos = DoMovement();
		transform.position = newPos;
			
		// Wobble traces a circle of radius randomMove around the DoMovement point; the random
		// phase randomMoveDelay keeps enemies out of step.
		transform.position = new Vector3(newPos.x + Mathf.Cos(randomMoveDelay + Time.time * moveSpeed) * randomMove, 
		                                 newPos.y + Mathf.Sin(randomMoveDelay + Time.time * moveSpeed) * randomMove, 
										 newPos.z);
		
		// (cos + 1) × 0.5 stays within 0..1, so each axis swings between origScale and origScale +
		// randomScale; x uses cosine and y sine, so they peak at different times.
		transform.localScale = new Vector3(origScale.x + (Mathf.Cos(randomScaleDelay + Time.time * scaleSpeed) + 1) * 0.5f * randomScale, 
		                                   origScale.y + (Mathf.Sin(randomScaleDelay + Time.time * scaleSpeed) + 1) * 0.5f * randomScale, 
		                                   origScale.z);
		
		// Writing the final position into the physics body keeps the Chipmunk sensor on the drawn
		// balloon.
		ChipmunkBinding.cpBodySetPos(bodyPtr, new Vector2(transform.position.x, transform.position.y));
		
		// update sucked water particle count
		SuckedWaterParticleCount = suckedWaterParticleCount;
	}
	
	private Vector3 DoMovement() 
	{
		// With no movement, or a non-positive cycle time, the start point is returned; this also
		// keeps the modulo and division below from using zero.
		if (moveMode == MoveMode.None || moveCompleteTime <= 0f) 
			return origPosition;

		// Normalised phase of the current cycle: with moveCompleteTime 4 and 5 s elapsed, t = (5 %
		// 4) / 4 = 0.25.
		float t = ((Time.time - moveStartTime) % moveCompleteTime) / moveCompleteTime;

		// PingPong runs out and back within one cycle: t 0.25 becomes 0.5, while t 0.75 becomes
		// 1.5 and then 2 − 1.5 = 0.5.
		if (moveAnimMode == MoveAnimMode.PingPong) 
		{
			t *= 2;
			if (t >= 1) 
			{
				t = 2-t;
			}
		}

		if (moveDirection == MoveDirection.Backward) 
		{
			t = 1-t;
		}

		Vector3 nodePos = origPosition;

		if (moveMode == MoveMode.Circular) 
		{
			// circleStartAngle is in degrees and is converted to radians; width and height are the
			// ellipse's x and y radii around origPosition.
			float x = Mathf.Cos(t * Mathf.PI * 2f + circleStartAngle / 180f * Mathf.PI) * circleMoveWidth;
			float y = Mathf.Sin(t * Mathf.PI * 2f + circleStartAngle / 180f * Mathf.PI) * circleMoveHeight;
			
			nodePos = new Vector3(origPosition.x + x, origPosition.y + y, origPosition.z);
		}
		else if (moveMode == MoveMode.Path) 
		{
			nodePos = LoopPath.PointOnPath(loopPathNodes, t);
		}

		return nodePos;
	}

	void OnDrawGizmosSelected() 
	{
		if (moveMode == MoveMode.Circular) 
		{
			Gizmos.color = Color.green;
			Gizmos.matrix = Matrix4x4.identity;

			// just to make sure the src pos is correct
			Vector3 src = Vector3.zero;
			// During play the transform moves, so the ellipse is drawn around the stored
			// origPosition; in the editor the current position is the centre.
			if (Application.isPlaying) 
				src = origPosition;
			else 
				src = transform.position;
			
			Vector3 firstNode = new Vector3(src.x + Mathf.Cos(0) * circleMoveWidth, 
			                                src.y + Mathf.Sin(0) * circleMoveHeight, 
			                                src.z);
			
			Vector3 curNode = firstNode;
			for (int i=1; i<80; ++i) 
			{
				float angle = (i % 80f) / 80f;
				float x = Mathf.Cos(angle*Mathf.PI*2f) * circleMoveWidth;
				float y = Mathf.Sin(angle*Mathf.PI*2f) * circleMoveHeight;
				
				Vector3 nextNode = new Vector3(src.x + x, src.y + y, src.z);
				
				Gizmos.DrawLine(curNode, nextNode);
				
				curNode = nextNode;
			}
			
			Gizmos.DrawLine(curNode, firstNode);
			
			float angleStart = (circleStartAngle % 360f) / 180f * Mathf.PI;
			float xStart = Mathf.Cos(angleStart) * circleMoveWidth;
			float yStart = Mathf.Sin(angleStart) * circleMoveHeight;

			Vector3 nextNodeStart = new Vector3(src.x + xStart, src.y + yStart, src.z);
			
			Gizmos.color = Color.yellow;
			Gizmos.DrawSphere(nextNodeStart, 0.2f);
		} 
		else if (moveMode == MoveMode.Path) 
		{
			if (loopPath != null) 
				loopPath.DrawGizmoHandler(Color.green);
			
			else 
				GetComponentInChildren<LoopPath>().DrawGizmoHandler(Color.green);
		}
	}

	void OnSensor(GameObject otherObject) 
	{
		// Only water counts, and only while the game is running and the balloon is below capacity,
		// so nothing is taken in after the burst is triggered.
		if (otherObject.tag == "WaterParticle" && ! GameManagerScript.instance.IsGameEnded() && SuckedWaterParticleCount < totalParticleToSuck)
		{
			// Each absorbed particle enlarges the scale pulse by extraScale for 0.1 s, giving a
			// brief swell.
			randomScale += extraScale;
			StartCoroutine(RemoveExtraScale());

			SuckedWaterParticleCount++;
			otherObject.GetComponent<WaterParticleScript>().Kill();	

			// Reaching capacity reports the failure at once, passing the same delay the burst
			// waits before it happens.
			if (SuckedWaterParticleCount >= totalParticleToSuck) 
			{
				GameManagerScript.instance.BadBoyFail(explodeDelay);
				StartCoroutine(Explode());
			}
		}
	}

	IEnumerator RemoveExtraScale() 
	{
		yield return new WaitForSeconds(0.1f);
		randomScale -= extraScale;
	}

	IEnumerator Explode() 
	{
		yield return new WaitForSeconds(explodeDelay);
		if (SoundManager.instance != null) 
			SoundManager.instance.PlayBadBoyPop();

		// Spawns as many particles as the capacity, spread evenly around a circle: with 15,
		// particle i leaves at i × 24°, each at explosionForce speed.
		for (int i=0; i<totalParticleToSuck; i++) 
		{
			Transform water = WaterPoolManager.instance.Instantiate(transform.position, Quaternion.identity).transform;

			Vector2 force = new Vector2(Mathf.Cos((float) i / totalParticleToSuck * Mathf.PI * 2f) * explosionForce,
				Mathf.Sin((float) i / totalParticleToSuck * Mathf.PI * 2f) * explosionForce);
			water.GetComponent<ChipmunkBody>().velocity = force;
		}
		Kill();
	}
	
	private void Kill() 
	{
		BubblePopParticleManager.instance.EmitParticle(transform.position);

		flyingCharacterClone.position = transform.position;
		// The clone takes the enemy's base scale multiplied by the flyingCharacter prefab's own
		// scale.
		flyingCharacterClone.localScale = new Vector3(origScale.x * flyingCharacter.transform.localScale.x, 
		                                              origScale.y * flyingCharacter.transform.localScale.y,
		                                              origScale.z * flyingCharacter.transform.localScale.z);
		flyingCharacterClone.gameObject.SetActive(true);
		// The clone goes under this enemy's parent rather than under the enemy, so it stays active
		// when the enemy is switched off below.
		flyingCharacterClone.parent = transform.parent;

		gameObject.SetActive(false);
	}
}
