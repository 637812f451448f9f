/*
 * Turns a generated 2D mesh into physics shapes and a visible outline. When play starts, Start
 * splits the attached mesh into triangles and gives each one its own copy of a ChipmunkPolyShape
 * segment prefab, parented to this object. It then calls GenerateBorderMesh, which pushes each
 * point of vertexList outward into a closed strip drawn on a separate Border child. The parent
 * object must carry a MeshCreator, which supplies both the fallback segment prefab and the border
 * material.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Because of this attribute, Update also runs in the editor, so the transform reset below applies
/// while editing as well as in play.
/// </summary>
[ExecuteInEditMode()]
public class CreatedMeshScript : MonoBehaviour {

	public MeshCreator meshCreator;
	public Transform chipmunkSegment;
	/// <summary>
	/// Static, so one value is shared by every instance; it is the distance each border point is
	/// pushed from its outline point along the corner bisector.
	/// </summary>
	public static float borderThickness = 0.2f;
	/// <summary>
	/// Also shared by every instance; it is added to this object's z to give the Border child its
	/// own depth.
	/// </summary>
	public static float zDifference = -0.2f;
	/// <summary>
	/// Outline points in order. GenerateBorderMesh treats them as a closed loop, so the last point
	/// joins back to the first. It needs at least two points, because the first iteration reads
	/// index 1.
	/// </summary>
	[HideInInspector]
	public  List<Vector3> vertexList = new List<Vector3>();
	System.IntPtr bodyPtr;
	GameObject border;
	Mesh borderMesh;
	Material borderMaterial;
	
	List<Vector3> debugList;

	// Use this for initialization
	void Start () {
		if(Application.isPlaying){
			if(chipmunkSegment == null){
				chipmunkSegment = meshCreator.chipmunkSegment.transform;
			}
			MeshFilter meshFilter = GetComponent<MeshFilter>();
			for (int i = 0; i < meshFilter.mesh.triangles.Length ; i += 3)
			{
				// Each group of three indices is one triangle; the cast to Vector2 drops z, so the
				// physics shape uses only x and y.
				Vector2 point1 = (Vector2)meshFilter.mesh.vertices [meshFilter.mesh.triangles [i]];
				Vector2 point2 = (Vector2)meshFilter.mesh.vertices [meshFilter.mesh.triangles [i + 1]];
				Vector2 point3 = (Vector2)meshFilter.mesh.vertices [meshFilter.mesh.triangles [i + 2]];
		
				// One prefab copy per triangle, each a child of this object, so the physics shapes
				// move with it.
				Transform segment = Instantiate(chipmunkSegment, Vector3.zero, Quaternion.identity) as Transform;
				segment.parent = this.transform;
				ChipmunkPolyShape polyShape = segment.GetComponent<ChipmunkPolyShape>();
				polyShape.verts = new Vector2[3] {point1, point2, point3};
			}		
			GenerateBorderMesh ();	
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Every frame, and in the editor too, this undoes any move, rotation or scale of this
		// object, so only the parent places it; position and scale are reset locally, rotation in
		// world space.
		this.transform.localPosition = Vector3.zero;
		this.transform.rotation = Quaternion.identity;
		this.transform.localScale = Vector3.one;
	}
	void GenerateBorderMesh(){
		border = new GameObject("Border", new System.Type[]{typeof(MeshRenderer), typeof(MeshFilter)});
		border.transform.parent = this.transform;
		// The border sits at this object's world position shifted by zDifference along z, so it is
		// drawn at a different depth from the filled mesh.
		border.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z + zDifference);
		borderMesh = new Mesh();
		borderMesh.name = "BorderMesh";
		border.GetComponent<MeshFilter>().mesh = borderMesh;
		
		// Requires the parent to have a MeshCreator; its borderMaterial is assigned as a shared
		// material rather than an instance.
		borderMaterial = this.transform.parent.GetComponent<MeshCreator>().borderMaterial;
		MeshRenderer borderMeshRenderer = border.GetComponent<MeshRenderer>();
		borderMeshRenderer.sharedMaterial = borderMaterial;
		List<Vector3> verts = new List<Vector3>();
		List<int> tris = new List<int>();
		List<Vector2> uvs = new List<Vector2>();
		// Vertices go in pairs: index 2i is outline point i and 2i+1 is its offset border point.
		// The triangle loop below relies on this layout.
		for(int i = 0; i < vertexList.Count; i++){
			verts.Add (vertexList[i]);
			Vector2 previousPoint;
			Vector2 currentPoint = new Vector2(vertexList[i].x, vertexList[i].y);
			Vector2 nextPoint;
			// The first and last points take their missing neighbour from the other end of the
			// list, closing the loop.
			if(i == 0){
				previousPoint = new Vector2(vertexList[vertexList.Count - 1].x, vertexList[vertexList.Count - 1].y);
				nextPoint = new Vector2(vertexList[i + 1].x, vertexList[i + 1].y);
			}
			else if(i == vertexList.Count - 1){
				previousPoint = new Vector2(vertexList[i - 1].x, vertexList[i - 1].y);
				nextPoint = new Vector2(vertexList[0].x, vertexList[0].y);
			}
			else{
				previousPoint = new Vector2(vertexList[i - 1].x, vertexList[i - 1].y);
				nextPoint = new Vector2(vertexList[i + 1].x, vertexList[i + 1].y);
			}
			Vector2 left = (previousPoint - currentPoint).normalized;
			Vector2 right = (nextPoint - currentPoint).normalized;

			// The normalized sum of the two edge directions bisects the corner. Example, square
			// (0,0),(1,0),(1,1),(0,1) at (0,0): left (0,1), right (1,0), sum (0.71,0.71); cross z
			// is -1, so it flips to (-0.71,-0.71). With thickness 0.2 the border point is
			// (-0.14,-0.14). The cross sign keeps convex and reflex corners offset to the same
			// side of the outline.
			Vector2 sum = (left + right).normalized;
			
			//cross to check for clockwise or counter clockwise
			Vector3 outProd = Vector3.Cross(left, right);
			//add border vertex after normalized sum of nodes and user defined thickness
			//if sum magnitude is 0 calculate normals
			if(sum.magnitude != 0){
				//check for out prod direction and invert normal to point outwards always
				if(outProd.z < 0){
					sum = -sum;
				}
			}
			else{
				//calculate normal
				sum = new Vector2(-left.y, left.x);
			}
			// When the neighbours lie on a straight line the sum is zero, so the perpendicular of
			// left is used. The offset runs along the bisector, so measured square to the edges
			// the band is thinner at sharp corners: at a right angle about 0.14 for thickness 0.2.
			Vector3 borderPoint = new Vector3(currentPoint.x + sum.x * borderThickness, currentPoint.y + sum.y * borderThickness, vertexList[i].z);
			
			verts.Add(borderPoint);
		}
		
		//create triangles that represent border mesh
	
		for(int i = 0; i < verts.Count / 2; i++){
			// k is the outline index of pair i; each quad joins pair k, k+1 to the next pair k+2,
			// k+3 with two triangles.
			int k = i * 2;
			if(k != verts.Count - 2){
				
				tris.Add(k);
				tris.Add(k + 2);
				tris.Add(k + 1);
				
				tris.Add(k + 1);
				tris.Add(k + 2);
				tris.Add(k + 3);
			}
			else{
				// The last pair wraps to pair 0. Example, four outline points: eight vertices, and
				// the final quad is (6,0,7) and (7,0,1).
				tris.Add(k);
				tris.Add(0);
				tris.Add(k + 1);
				
				tris.Add(k + 1);
				tris.Add(0);
				tris.Add(1);
			}
			
		}
		// All UVs are zero, so the border material samples a single texture point across the whole
		// strip.
		for(int i = 0; i < verts.Count; i++){
			uvs.Add(Vector2.zero);
		}
		borderMesh.vertices = verts.ToArray();
		borderMesh.triangles = tris.ToArray();
		borderMesh.uv = uvs.ToArray();
		borderMesh.RecalculateNormals();
	}
	
	void OnDrawGizmos() {
		//draw debug points
		if(debugList  != null){
			// Each point is drawn as a sphere of radius 0.1, and only when debugList has been
			// assigned.
			foreach( Vector3 point in debugList){
				Gizmos.DrawSphere(point, 0.1f);
			}
		}
	}
}
