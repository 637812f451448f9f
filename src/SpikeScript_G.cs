/*
 * Hazard made of a row of spike pieces that can slide back and forth and spin, kills water
 * particles it senses, and fails the game when it touches the player. Start sizes the physics box
 * and sprite from the piece count, records both endpoints and calls Play. From then on, Update
 * moves the transform and copies its position and angle into the Chipmunk body. Reset clears
 * playStartTime to stop that motion and puts the spike back at its start point.
 */
using UnityEngine;

public class SpikeScript_G : LevelObject {
	
	public enum TurnDirection {Left, Right};
	
	private GameManagerScript gameManager;
	
	public UISprite visualSprite;
	public int spikePieceCount = 1;
	
	public Vector2 moveDist = Vector2.zero;		//Relative to current position
	public float moveSpeed;
	private float moveFactor;
	
	public TurnDirection turnDirection;
	public float turnSpeed;
		
	private ChipmunkBody spikeBody;
	private ChipmunkBoxShape spikeBoxShape;
	
	private Vector3 startPos = Vector3.zero;
	private Vector3 endPos = Vector3.zero;
	
	private float playStartTime = -1;
	private Vector2 spikePieceSize = Vector2.zero;

	void Awake () {
	}
	
	public override void Start() {
		
		spikeBody = GetComponent<ChipmunkBody>();
		spikeBoxShape = GetComponent<ChipmunkBoxShape>();
		
		// Each piece is 0.7 units wide, so three pieces give a 2.1 by 0.7 box, the same size
		// OnDrawGizmos draws.
		spikeBoxShape.size = new Vector2(0.7f * spikePieceCount, 0.7f);
		
		gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManagerScript>();
		
		base.Start();
		
		// Sprite width grows by 28 per piece, e.g. 84 for three pieces, to match the box.
		visualSprite.transform.localScale = new Vector3(spikePieceCount * 28, visualSprite.transform.localScale.y, visualSprite.transform.localScale.z);
		
		startPos = transform.position;
		endPos = transform.position + new Vector3(moveDist.x, moveDist.y, 0);
		
		Play();
	}
	
	// Update is called once per frame
	void Update () {
		
		if (playStartTime >= 0) {
			
			//Reverse the movement phase when reaching to an endpoint
			if (moveSpeed > 0) {
				// moveFactor runs from 0 to 2 and wraps. From 0 to 1 it lerps start to end, and
				// from 1 to 2 it lerps back. With moveSpeed 0.5, a full round trip takes 4
				// seconds.
				moveFactor += moveSpeed * Time.deltaTime;
				moveFactor %= 2;
				
				if (moveFactor < 1)
					transform.position = Vector3.Lerp(startPos, endPos, moveFactor);
				else
					transform.position = Vector3.Lerp(endPos, startPos, moveFactor % 1);
			}
			
			// Left rotates by positive degrees about Z and Right by negative degrees, scaled by
			// frame time.
			if (turnSpeed > 0)
				transform.Rotate((turnDirection == TurnDirection.Left ? 1f : -1f) * Vector3.forward * turnSpeed * Time.deltaTime);
			
			// The body is set straight from the transform each frame so the physics shape follows
			// the scripted motion. The angle is converted from degrees to radians.
			ChipmunkBinding.cpBodySetPos(spikeBody.handle, new Vector2(transform.position.x, transform.position.y));
			ChipmunkBinding.cpBodySetAngle(spikeBody.handle, transform.eulerAngles.z * Mathf.Deg2Rad);
		}
	}
	
	void OnDrawGizmos() {
		
		if (spikePieceCount > 0) {
			Vector3 size = new Vector3(spikePieceCount * 0.7f, 0.7f, 0);
			
			Gizmos.color = Color.white;
			Gizmos.matrix = transform.localToWorldMatrix;
			Gizmos.DrawWireCube(Vector3.zero, size);
		}
	}
	
	void OnCollisionEnter(Collision collision) {
		
		// Each contact with a Player-tagged object calls FailGame.
		foreach (ContactPoint point in collision.contacts) {
			
			GameObject collidedObject = point.otherCollider.gameObject;
			
			if (collidedObject.tag == "Player")
				gameManager.FailGame();
		}
	}
	
	void OnSensor(GameObject otherObject) {
		
		if (otherObject.tag == "WaterParticle")
			otherObject.GetComponent<WaterParticleScript>().Kill();
	}
	
	void OnSensorEnd (GameObject otherObject) {
	}
	
	public override void Play() {
		
		base.Play();
		playStartTime = Time.time;
	}
	
	public override void Reset() {
		
		base.Reset();
		// A playStartTime of -1 makes Update skip all movement until Play runs again.
		playStartTime = -1;
		transform.position = startPos;
		moveFactor = 0;
	}
}
