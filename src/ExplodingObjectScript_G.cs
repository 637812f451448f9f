/*
 * Drives a balloon that bobs and pulses, optionally travels an ellipse or a LoopPath, and fills
 * with water particles. Its position is computed each frame and pushed into its Chipmunk body, so
 * physics follows the transform. OnSensor counts each water particle absorbed. When the count
 * reaches totalParticleToSuck, it checks every registered instance and ends the game only if all
 * are full. After explodeDelay it sprays the water back out and replaces itself with an active
 * copy of flyingCharacter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ExplodingObjectScript_G : MonoBehaviour {
	/// <summary>
	/// PingPong covers the route out and back within one period.
	/// </summary>
	public enum MoveAnimMode {
		Normal,
		PingPong
	}
	
	public enum MoveDirection {
		Forward,
		Backward
	}
	
	/// <summary>
	/// None stays at the start position, Circular follows an ellipse around it, and Path follows
	/// the LoopPath nodes.
	/// </summary>
	public enum MoveMode {
		None,
		Circular,
		Path
	}
	/// <summary>
	/// Static, so it outlives scene loads; Start drops stale entries, and OnSensor reads it to
	/// decide whether the game ends.
	/// </summary>
	public static List<ExplodingObjectScript_G> instances = new List<ExplodingObjectScript_G>();
	public string[] randomTextureSet;
	public Transform waterPrefab;
	public UISprite baloonTransform;
	public UISprite fillerTransform;
	
	public Transform killParticle;
	public Transform flyingCharacter;
	private Transform flyingCharacterClone;
	
	
	public float explodeDelay = 0.5f;
	public float explosionForce = 10;
	public int totalParticleToSuck = 15;
	/// <summary>
	/// Reference size: the ratio totalParticleToSuck / 15 scales both the collider radius and the
	/// transform. Example: 30 particles give a radius of 1.3 and double scale.
	/// </summary>
	int minTotalParticleToSuck = 15;// for scaling purpose
	public int startingWater;
	private int suckedWaterParticleCount;
	
	private List<GameObject> suckedWaterParticles = new List<GameObject>();
	public int SuckedWaterParticleCount{
		get{
			return suckedWaterParticleCount;
		}
		// Setting the count also refreshes the filler sprite; for example, 6 of 15 sets fillAmount
		// to 0.4.
		set{
			suckedWaterParticleCount = value;
			fillerTransform.fillAmount = (float)suckedWaterParticleCount/totalParticleToSuck;
		}
	}	
	
	
	/// <summary>
	/// Range for the radius of the idle bobbing circle, picked once in Start.
	/// </summary>
	public float randomMoveMin = 0.1f;
	public float randomMoveMax = 0.2f;
	public float moveSpeed = 1;
	Vector3 origPosition = Vector3.zero;
	
	private float randomMove;
	private float randomMoveDelay;
	
	/// <summary>
	/// Range for how far the scale can grow above its starting size, picked once in Start.
	/// </summary>
	public float randomScaleMin = 0.5f;
	public float randomScaleMax = 0.7f;
	public float scaleSpeed = 1;
	Vector3 origScale = Vector3.one;

	private float randomScale;
	private float randomScaleDelay;
	private bool bounceAvailable = true;
	/// <summary>
	/// Added to randomScale for 0.1 seconds per absorbed particle, giving a short bulge.
	/// </summary>
	private float extraScale = 0.1f;
	
	/// <summary>
	/// Native Chipmunk body handle; zero means it has not been read yet.
	/// </summary>
	System.IntPtr bodyPtr = System.IntPtr.Zero;
	
	public MoveMode moveMode;
	public MoveDirection moveDirection;
	public MoveAnimMode moveAnimMode;
	
	/// <summary>
	/// Seconds per full cycle; zero or less disables movement.
	/// </summary>
	public float moveCompleteTime;
	
	public float circleMoveWidth;
	public float circleMoveHeight;
	/// <summary>
	/// In degrees.
	/// </summary>
	public float circleStartAngle = 0;
	
	float moveStartTime;
	
	LoopPath loopPath;
	
	Vector3[] loopPathNodes;
	
	public Material pathVisualMaterial;
	
	void Awake(){
		ChipmunkCircleShape circleShape = gameObject.GetComponent<ChipmunkCircleShape>();
		circleShape.radius = 0.65f * ((float)totalParticleToSuck/minTotalParticleToSuck);
		loopPath = transform.GetComponentInChildren<LoopPath>();
		//clone to not abstract the original parameters
		flyingCharacterClone = Instantiate(flyingCharacter, transform.position, Quaternion.identity) as Transform;
		flyingCharacterClone.gameObject.SetActive(false);
	}
	
	// Use this for initialization
	void Start () {
		
		if(randomTextureSet.Length > 0){
			baloonTransform.spriteName = randomTextureSet[Random.Range(0, randomTextureSet.Length)];
		}
		
		// The float cast avoids integer division. origScale is read after this, so the pulsing
		// builds on the scaled size.
		transform.localScale = transform.localScale * ((float)totalParticleToSuck/minTotalParticleToSuck);
		
		origPosition = transform.position;
		randomMove = Random.Range(randomMoveMin, randomMoveMax);
		// Random phases keep balloons from bobbing in step.
		randomMoveDelay = Random.Range(0, Mathf.PI * 2);
		
		origScale = transform.localScale;
		randomScale = Random.Range(randomScaleMin, randomScaleMax);
		randomScaleDelay = Random.Range(0, Mathf.PI * 2);
		
		SuckedWaterParticleCount = startingWater;
		
		if(moveMode != MoveMode.None){
			moveStartTime = Time.time;
		}
		
		if(loopPath != null){
			loopPathNodes = loopPath.nodes.ToArray();
		}
		if(moveMode == MoveMode.Path){
			// Path mode requires a LoopPath among the children, since loopPath is dereferenced
			// here.
			LoopPath.GeneratePathVisual(loopPathNodes, pathVisualMaterial, 10, transform.position.z, loopPath.lineStyle);
		}
		else if(moveMode == MoveMode.Circular){
			int segments = 40;
			Vector3[] circlePathNodes = new Vector3[segments + 1];
			// segments + 1 nodes, so the last node equals the first and the drawn loop closes.
			for(int i = 0; i <= segments; i++){
				float stepCircle = (float)i / segments;
				float xCircle = Mathf.Cos(stepCircle * Mathf.PI * 2) * circleMoveWidth;
				float yCircle = Mathf.Sin(stepCircle * Mathf.PI * 2) * circleMoveHeight;
				
				circlePathNodes[i] = new Vector3(origPosition.x + xCircle, origPosition.y  + yCircle, origPosition.z);
			}
			LoopPath.GeneratePathVisual(circlePathNodes, pathVisualMaterial, 1, transform.position.z, LoopPath.LineStyle.Loop);
		}
		//Remove all nulls from instances in case of static instances and object was destroyed without unregistering
		bool hasNullInstance = false;
		foreach(ExplodingObjectScript_G script in instances){
			// The comparison goes through UnityEngine.Object equality, which reports destroyed
			// objects as null; entries left over from an earlier scene show up this way.
			if((script as Object) == null){
				hasNullInstance = true;
				break;
			}
		}
		//clear the entire registration list if gaps are present
		if(hasNullInstance){
			instances.Clear();
		}
		
		instances.Add(this);
	}
	
	void Update () {
		
		// Read once; later frames reuse the stored handle.
		if(bodyPtr == System.IntPtr.Zero){
			bodyPtr = GetComponent<ChipmunkBody>().handle;
		}
		Vector3 moveOffset = DoMovement();

		transform.position = moveOffset;
		transform.position = new Vector3(moveOffset.x + Mathf.Cos( randomMoveDelay + Time.time * moveSpeed ) * randomMove 
		, moveOffset.y + Mathf.Sin( randomMoveDelay + Time.time * moveSpeed ) * randomMove 
		, moveOffset.z);
		// Each axis grows between 0 and randomScale above origScale, x on cosine and y on sine, so
		// they peak a quarter cycle apart. Example: randomScale 0.6 swings x between origScale.x
		// and origScale.x + 0.6.
		transform.localScale = new Vector3(origScale.x + (Mathf.Cos( randomScaleDelay + Time.time * scaleSpeed ) + 1)*0.5f * randomScale, origScale.y + (Mathf.Sin( randomScaleDelay + Time.time * scaleSpeed ) + 1)*0.5f * randomScale , origScale.z);
		
		// Moves the physics body to the animated transform so collisions follow it; only x and y
		// are passed.
		ChipmunkBinding.cpBodySetPos(bodyPtr, new Vector2(transform.position.x, transform.position.y));
		
		// Reassigning through the setter refreshes the filler every frame.
		SuckedWaterParticleCount = suckedWaterParticleCount;
	}
	
	Vector3 DoMovement(){
		// Checking moveCompleteTime here also keeps the modulo and division below away from zero.
		if(moveMode == MoveMode.None || moveCompleteTime <= 0){
			return origPosition;
		}
		// Fraction of the current cycle, in [0,1).
		float movePercentage = ((Time.time - moveStartTime) % moveCompleteTime) / moveCompleteTime;
		if(moveAnimMode == MoveAnimMode.PingPong){
			movePercentage *= 2;
			// Example: period 4, elapsed 3. 0.75 doubles to 1.5 and reflects to 0.5, so the second
			// half of the period travels back.
			if(movePercentage >= 1){
				movePercentage = 2 -  movePercentage;
			}
		}
		if(moveDirection == MoveDirection.Backward){
			movePercentage = 1 - movePercentage;
		}
		
		Vector3 targetPosition = origPosition;
		if(moveMode == MoveMode.Circular){
			
			// circleStartAngle is converted from degrees to radians; 90 starts the balloon at the
			// top of the ellipse, origin y plus circleMoveHeight.
			float x = Mathf.Cos(movePercentage * Mathf.PI * 2 + (circleStartAngle/180)*Mathf.PI) * circleMoveWidth;
			float y = Mathf.Sin(movePercentage * Mathf.PI * 2 + (circleStartAngle/180)*Mathf.PI) * circleMoveHeight;
			targetPosition = new Vector3(origPosition.x + x, origPosition.y + y, origPosition.z);
		}
		else if (moveMode == MoveMode.Path){
			targetPosition = LoopPath.PointOnPath(loopPathNodes, movePercentage);
		}
		return targetPosition;
	}
	
	void OnDrawGizmosSelected(){
		if(moveMode == MoveMode.Circular){
			Gizmos.color = Color.green;
			Gizmos.matrix = Matrix4x4.identity;
			
			Vector3 originPoint = Vector3.zero; 
			// During play the transform moves, so the ellipse is drawn around the stored
			// origPosition instead.
			if( Application.isPlaying){
				originPoint = origPosition;
			}
			else{
				originPoint = transform.position;
			}
			int segments = 80;
			Vector3 startPoint = new Vector3(originPoint.x + Mathf.Cos(0) * circleMoveWidth, originPoint.y + Mathf.Sin(0) * circleMoveHeight, originPoint.z);
			Vector3 prev = startPoint;
			for(int i = 1; i <  segments; i++){
				float step = (float)i / segments;
				float x = Mathf.Cos(step * Mathf.PI * 2) * circleMoveWidth;
				float y = Mathf.Sin(step * Mathf.PI * 2) * circleMoveHeight;
				//draw tiny line
				Vector3 point = new Vector3(originPoint.x + x, originPoint.y  + y, originPoint.z);
				Gizmos.DrawLine(prev, point);
				
				prev = point;
			}
			
			// Joins the last segment back to the start to close the outline.
			Gizmos.DrawLine(prev, startPoint);

			float startX = Mathf.Cos(circleStartAngle/180 * Mathf.PI) * circleMoveWidth;
			float startY = Mathf.Sin(circleStartAngle/180 * Mathf.PI) * circleMoveHeight;
			Vector3 startPointSignal = new Vector3(originPoint.x + startX, originPoint.y  + startY, originPoint.z);
			
			Gizmos.color = Color.yellow;
			Gizmos.DrawSphere(startPointSignal, 0.2f);
		}
		else if (moveMode == MoveMode.Path){
			
			if(loopPath != null){
				loopPath.DrawGizmoHandler(Color.green);
			}
			else{
				// loopPath is only set in Awake, so outside play it is looked up here.
				GetComponentInChildren<LoopPath>().DrawGizmoHandler(Color.green);
			}
			
		}
		
		
	}
	
	void OnSensor (GameObject otherObject)
	{
		// Absorbs only while the game runs and the balloon is not yet full; other objects and
		// surplus particles are ignored.
		if (otherObject.tag == "WaterParticle" && !GameManagerScript.instance.IsGameEnded() && SuckedWaterParticleCount < totalParticleToSuck)
		{
			randomScale = randomScale + extraScale;
			StartCoroutine(RemoveExtraScale());
			SuckedWaterParticleCount++;
			otherObject.GetComponent<WaterParticleScript>().Kill();
			if(SuckedWaterParticleCount >= totalParticleToSuck){
				//check if other bottles with the same name but not active are full
				bool endGameConditionMet = true;
				// Balloons that have already exploded stay in the list, deactivated and full, so
				// they do not block the end; any instance below its total does.
				foreach(ExplodingObjectScript_G script in instances){
					
					if(script.totalParticleToSuck > script.SuckedWaterParticleCount){
						
						endGameConditionMet = false;
						break;
					}
					
				}
				if(endGameConditionMet){
					GameManagerScript.instance.EndGame(explodeDelay);
				}
				
				// The explosion starts whether or not the game ends.
				StartCoroutine(Explode());
			}
		}
	}
	
	void OnSensorEnd (GameObject otherObject)
	{
	}
	
	IEnumerator RemoveExtraScale(){
		// Undoes the bulge added in OnSensor after 0.1 seconds.
		yield return new WaitForSeconds(0.1f);
		randomScale = randomScale - extraScale;
	}
	
	IEnumerator Explode(){
		yield return new WaitForSeconds(explodeDelay);
		if(SoundManager.instance != null){
			SoundManager.instance.PlayPopAndEscape();
		}
		
		for(int i = 0; i < totalParticleToSuck; i++){
			Transform water = WaterPoolManager.instance.Instantiate(transform.position, Quaternion.identity).transform;
			// Particles are spread evenly around a circle at speed explosionForce. Example: 4
			// particles at force 10 get velocities (10,0), (0,10), (−10,0) and (0,−10), up to
			// rounding.
			Vector2 force = new Vector2(Mathf.Cos((float)i/totalParticleToSuck * Mathf.PI * 2)  * explosionForce, Mathf.Sin((float)i/totalParticleToSuck * Mathf.PI * 2)  * explosionForce);
			water.GetComponent<ChipmunkBody>().velocity = force;
		}
		Kill();
	}
	
	
	void Kill(){
		BubblePopParticleManager.instance.EmitParticle(transform.position);
		// The clone's scale is origScale times the prefab's own scale per axis, so the character
		// matches the balloon's size factor.
		flyingCharacterClone.position = transform.position;
		flyingCharacterClone.localScale = new Vector3(origScale.x * flyingCharacter.transform.localScale.x, origScale.y * flyingCharacter.transform.localScale.y, origScale.z * flyingCharacter.transform.localScale.z);
		flyingCharacterClone.gameObject.SetActive(true);
		// The clone goes under the balloon's parent before the balloon hides itself; the hidden
		// balloon stays in instances.
		flyingCharacterClone.parent = transform.parent;
		
		gameObject.SetActive(false);
	}
}
