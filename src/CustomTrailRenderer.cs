/*
 * Draws a ribbon mesh behind the moving object. Each frame, Update adds a trail point once the
 * object has moved far enough. It then rebuilds the mesh from all stored points plus the object's
 * current position as the head, and drops points older than time. Every point, and the head, gets
 * two vertices, one on each side of the path along that point's bisector, all in world
 * coordinates. The Trail child is kept at the world origin so those coordinates render in place.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomTrailRenderer : MonoBehaviour
{
	/// <summary>
	/// Lifetime in seconds; ClearTimedoutTrailPoints removes a point once it is at least this old.
	/// </summary>
	public float time = 1; // How long do points exist on the trail?
	/// <summary>
	/// startWidth applies at the head and endWidth at the oldest point, with linear interpolation
	/// between them.
	/// </summary>
	public float startWidth = 1;
	public float endWidth = 1;
	public float minVertexDistance = 0.1f; // How far must the object move to spawn a new trail point?
	public Material material;
	public bool isDebug = false;
	

	
	Vector3 lastTrailPosition;
	float lastTrailTime;
	Vector3 lastObjectPosition;
	/// <summary>
	/// Sideways unit vector for the head, kept from the last frame in which the object moved.
	/// </summary>
	Vector2 lastObjectBisector;
	List<TrailPoint> trailPoints = new List<TrailPoint>();
	/// <summary>
	/// Always in pairs: 2i and 2i+1 belong to trail point i and the last pair to the head, giving 2
	/// × (points + 1). It is empty when there are no points.
	/// </summary>
	List<Vector3> vertices = new List<Vector3>();
	List<int> triangles = new List<int>();
	List<Vector2> UVs = new List<Vector2>();
	GameObject trailGameObject;
	Mesh trailMesh;
	
	public class TrailPoint
	{
		public Vector3 position;
		public float creationTime;
		/// <summary>
		/// Unit vector across the path at this point; it stays zero until GenerateTrailMesh sets
		/// it.
		/// </summary>
		public Vector2 bisector;
		
		public TrailPoint(Vector3 _position)
		{
			position = _position;
			creationTime = Time.time;
		}
		
		public TrailPoint(Vector3 _position, float _creationTime)
		{
			position = _position;
			creationTime = _creationTime;
		}
	}	
	/// <summary>
	/// The Trail child is created in Awake, so it exists before the first Update; its mesh is
	/// rewritten every frame.
	/// </summary>
	void Awake ()
	{
		trailGameObject = new GameObject("Trail", new System.Type[]{typeof( MeshRenderer),  typeof(MeshFilter)});
		trailGameObject.transform.parent = this.transform;
		// The child moves with this object, so Update resets it to the world origin every frame;
		// the vertices hold world coordinates.
		trailGameObject.transform.position = Vector3.zero;
		trailMesh = new Mesh();
		trailMesh.name = "TrailMesh";
		trailGameObject.GetComponent<MeshFilter>().mesh = trailMesh;
		MeshRenderer trailMeshRenderer = trailGameObject.GetComponent<MeshRenderer>();
		trailMeshRenderer.sharedMaterial = material;
	}
	
	// Use this for initialization
	void Start ()
	{
		lastTrailPosition = transform.position;
		lastTrailTime = Time.time;
		lastObjectPosition = transform.position;
		lastObjectBisector = Vector2.zero;
	}
	
	void Update ()
	{
		// Generate trail point
		
		TrailPoint newTrailPoint = CheckForNewTrailPoints();
		
		// ClearTimedoutTrailPoints then trims the vertex list in step with the points it removes,
		// so the pairing holds when the next frame adds to it.
		GenerateTrailMesh(newTrailPoint);
		
		// Delete old trail points
		ClearTimedoutTrailPoints();
		
		// Reset trail object position
		trailGameObject.transform.position = Vector3.zero;
		
		// Remembered so the head bisector can be taken from next frame's movement.
		lastObjectPosition = transform.position;
	}
	
	void OnDrawGizmos () {
		if(!isDebug) return;
		// Draw trail points
		Gizmos.color = Color.white;
       
		foreach( TrailPoint point in trailPoints){
			
			Gizmos.DrawSphere(point.position, 0.1f);
		}
		// Draw trail vertices
		Gizmos.color = Color.green;
		
		foreach( Vector3 vert in vertices){
			
			Gizmos.DrawSphere(vert, 0.1f);
		}
	}
	
	void OnGUI () {
		if(!isDebug) return;
		for (int i = 0; i < vertices.Count; i++) 
        {
			Vector3 point = Camera.main.WorldToScreenPoint(vertices[i]);
            // GUI rects measure y from the top of the screen while WorldToScreenPoint measures
            // from the bottom, hence the flip. This needs a camera tagged as main.
            GUI.Label(new Rect(point.x, Screen.height - point.y, 100, 40), i.ToString());
        }
        
	}
	
	//adds a new trail point once the object has moved at least the minimum distance
	TrailPoint CheckForNewTrailPoints(){
		// The stored point is the previous trail position, with the time it was reached; the
		// current position is always the head. Example: minVertexDistance 0.1, last trail position
		// (0,0), object now at (0.12,0). A point at (0,0) is added, and (0.12,0) becomes the next
		// position to store.
		if(Vector3.Distance(lastTrailPosition, transform.position)>= minVertexDistance){
			TrailPoint newTrailPoint = new TrailPoint(lastTrailPosition, lastTrailTime);
			trailPoints.Add(newTrailPoint);

			lastTrailPosition = this.transform.position;
			lastTrailTime = Time.time;
			return newTrailPoint;
		}
		else{ 
			return null;
		}
	}
	
	void GenerateTrailMesh (TrailPoint newTrailPoint){
		//check for new trail points
		if(newTrailPoint != null){ // new  trail point
			//generate vertices
			if(vertices.Count == 0){
				// The first point also adds the head's pair, so the count becomes four; later
				// points add one pair each.
				vertices.Add(Vector3.zero);
				vertices.Add(Vector3.zero);
			}
			vertices.Add(Vector3.zero);
			vertices.Add(Vector3.zero);
		}
		//calculate bisector for last point
		if(newTrailPoint != null && trailPoints.Count > 1){
			Vector2 prevPoint = new Vector2(trailPoints[trailPoints.Count - 2].position.x, trailPoints[trailPoints.Count - 2].position.y);
			Vector2 currentPoint = new Vector2(trailPoints[trailPoints.Count - 1].position.x, trailPoints[trailPoints.Count - 1].position.y);
			// The object's current position stands in as the next point, since the newest stored
			// point is the middle of the corner.
			Vector2 nextPoint = new Vector2(this.transform.position.x, this.transform.position.y);
			
			Vector2 vPrev = (prevPoint - currentPoint).normalized;
			Vector2 vNext = (nextPoint - currentPoint).normalized;
			newTrailPoint.bisector = (vPrev + vNext).normalized;     

			Vector3 vPrev3 = new Vector3(vPrev.x, vPrev.y, 0);
			Vector3 vNext3 = new Vector3(vNext.x, vNext.y, 0);
			// When the path bends, the flip on a negative cross keeps the bisector on the right of
			// travel. Heading along +x and turning up, the sum points up and cross z is negative,
			// so it flips down. Turning down, the sum already points down and the cross is
			// positive.
			Vector3 vCross = Vector3.Cross(vPrev3, vNext3);

			//neat trick
			if(newTrailPoint.bisector.magnitude == 0){
				newTrailPoint.bisector = new Vector2(vPrev.y, -vPrev.x);
			}
			else if(vCross.z < 0){
				 newTrailPoint.bisector = -newTrailPoint.bisector;
			}
		}
		//calculate bisector for the first point
		else if(trailPoints.Count == 1){
			Vector2 trailVector = new Vector2(this.transform.position.x - trailPoints[0].position.x, this.transform.position.y - trailPoints[0].position.y);
			trailPoints[0].bisector = new Vector2(trailVector.y, -trailVector.x).normalized;
		}
		if(trailPoints.Count > 0){
			int trailPointsCount = trailPoints.Count;
			// Generate the trail mesh vertices
			for (int i = 0; i < trailPointsCount + 1; i++)
			{
				bool isEndLoop = i == trailPointsCount;
				// step runs from 0 at the oldest point to 1 at the head; width is halved because
				// it is applied to both sides. Example: four points, startWidth 1, endWidth 0:
				// point 2 has step 0.5, and each side sits 0.25 from the path.
				float step = (float)i / trailPointsCount;
				float width = (Mathf.Lerp(endWidth, startWidth, step)) / 2;
				int vertIndexEven = i * 2;
				int vertIndexOdd = i * 2 + 1;
				
				if(!isEndLoop){
					vertices[vertIndexEven] = new Vector3(trailPoints[i].position.x + trailPoints[i].bisector.x * width, trailPoints[i].position.y + trailPoints[i].bisector.y * width, trailPoints[i].position.z);
					vertices[vertIndexOdd] = new Vector3(trailPoints[i].position.x - trailPoints[i].bisector.x * width, trailPoints[i].position.y - trailPoints[i].bisector.y * width, trailPoints[i].position.z);
				}
				else{
					//if no movement take last bisector
					if(this.transform.position != lastObjectPosition){
						// The head bisector is the perpendicular of this frame's movement. Without
						// movement it keeps the previous value, which stays zero until the object
						// first moves, putting both head vertices on the position.
						Vector2 bisector = new Vector2(this.transform.position.x - lastObjectPosition.x, this.transform.position.y - lastObjectPosition.y);
						lastObjectBisector = new Vector2(bisector.y, -bisector.x).normalized;
					}

					vertices[vertIndexEven] = new Vector3(this.transform.position.x + lastObjectBisector.x * width, this.transform.position.y + lastObjectBisector.y * width, this.transform.position.z);
					vertices[vertIndexOdd] = new Vector3(this.transform.position.x - lastObjectBisector.x * width, this.transform.position.y - lastObjectBisector.y * width, this.transform.position.z);
				}
			}
		}
		//draw triangles
		if(vertices.Count >= 4){
			triangles.Clear();
			// A strip of V vertices gives V−2 triangles; odd ones swap their last two indices so
			// every triangle winds the same way.
			for(int i = 0; i < vertices.Count - 2; i++){
				if(i % 2 == 0){
					triangles.Add(i);
					triangles.Add(i + 1);
					triangles.Add(i + 2);
				}
				else{

					triangles.Add(i);
					triangles.Add(i + 2);
					triangles.Add(i + 1);						
				}
			}
			
		}
		if(vertices.Count >= 4){
			UVs.Clear();
			//draw UVs
			for(int i = 0; i < vertices.Count; i++){
				// u is 0 on one side and 1 on the other, and v grows with vertex order; for
				// example, six vertices get v 0, 0.2, 0.4, 0.6, 0.8, 1.
				float step = (float)i / (vertices.Count - 1);
				if(i % 2 == 0){
					UVs.Add(new Vector2(0, step));
				}
				else{
					UVs.Add(new Vector2(1, step));
				}
			}
		}
		// Assign to mesh
		trailMesh.triangles = null;
		// Together with the triangles line above, this drops the old index and UV data before the
		// new vertex array is set. That way a shorter vertex array is never paired with data sized
		// for the previous frame.
		trailMesh.uv = null;
		trailMesh.vertices = vertices.ToArray();
		trailMesh.triangles = triangles.ToArray();
		trailMesh.uv = UVs.ToArray();
		trailMesh.RecalculateNormals();
	}
	
	void ClearTimedoutTrailPoints ()
	{
		List<TrailPoint> removeList = new List<TrailPoint>();
		foreach(TrailPoint point in trailPoints){
			// Points are appended in time order, so the expired ones form a prefix of the list,
			// which the RemoveRange calls below rely on.
			if(Time.time - point.creationTime >= time){
				removeList.Add(point);
			}
		}
		//remove timed out vertices first
		vertices.RemoveRange(0, removeList.Count * 2);
		// Per removed point this drops 2 vertices, 6 triangle indices and 2 UVs; triangles and UVs
		// are rebuilt on the next mesh generation anyway.
		triangles.RemoveRange(0,removeList.Count * 6);
		UVs.RemoveRange(0,removeList.Count * 2);
		//end clear mesh if only last and first vertices are present
		if(vertices.Count <= 2){
			// Only the head pair is left once every point has expired, so the lists are emptied
			// and the next new point starts again with four vertices.
			vertices.Clear();
			triangles.Clear();
			UVs.Clear();
		}
		//finally remove timed out trail points
		foreach(TrailPoint point in removeList){
			trailPoints.Remove(point);
		}
		removeList.Clear();
	}
}
