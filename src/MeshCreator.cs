/*
 * Builds level geometry from outlines in the editor. CreateMesh flattens a point list,
 * triangulates it with Triangulator and adds a renderable child mesh object that carries its
 * vertices. createCollider extrudes the stored vertex loop into side walls for a MeshCollider.
 * Triangulator uses ear clipping: it orders the polygon counter-clockwise, then repeatedly cuts
 * off a convex corner that contains no other vertex until three points remain.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Runs in edit mode, so Update keeps the transform fixed while the level is being edited.
/// </summary>
[ExecuteInEditMode]
public class MeshCreator : MonoBehaviour {

	public Material meshMaterial;
	public Material borderMaterial;
	public GameObject chipmunkSegment;
	
	public List<Vector3> vertices = new List<Vector3>();
	
	void Start () {
	
	}
	
	void Update () {
	
		// Keeps the parent at position (0,0,1) with no rotation or scale, so the children's local
		// coordinates are offset from world space only along z.
		transform.position = Vector3.forward;
		transform.rotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}
	
	/// <summary>
	/// Produces only the side walls between the front outline and a copy at z = colliderWidth. The
	/// front and back faces are not capped.
	/// </summary>
	public void createCollider (int colliderWidth, MeshCollider collider) {
		
		Mesh mesh = new Mesh();
		
		List<Vector3> frontVertexList = new List<Vector3>(vertices);
		List<Vector3> backVertexList = new List<Vector3>();
		
		List<int> triangleList = new List<int>();
		
		//Generate back vertex list:
		for (int i = 0; i < frontVertexList.Count; i++) {
			
			backVertexList.Add(new Vector3(frontVertexList[i].x, frontVertexList[i].y,colliderWidth));
			
		}
		
		//Combine vertexlists into all vertices:
		frontVertexList.AddRange(backVertexList);
		
		
		//Generate triangles:
		
		for (int i = 0; i < vertices.Count; i++) {
		 //'botLeft', 'topLeft', 'topRight', and 'botRight' are indices into the vert array
		int numVerts = vertices.Count;
		
		int botLeft = i+0;
		// The modulo closes the loop. With 4 vertices and i = 3: botLeft 3, topLeft 0, botRight 7,
		// topRight 4.
		int topLeft = (i+1)%numVerts;
		int botRight = i + numVerts;
		int topRight = topLeft + numVerts;
		
		    // Two triangles per edge form the quad joining that edge's front and back vertices.
		    triangleList.Add(botLeft);
		    triangleList.Add(botRight);
		    triangleList.Add(topRight);
		
		    triangleList.Add(botLeft);
		    triangleList.Add(topRight);
		    triangleList.Add(topLeft);
		
		}
		
		
		mesh.vertices = frontVertexList.ToArray();
		mesh.triangles = triangleList.ToArray();
		
		
		collider.sharedMesh = mesh;
		
	}
	
	public void CreateMesh (string meshName, List<Vector3> vertexList) {

		List<Vector2> tempPointList = new List<Vector2>();
		
		for (int i = 0; i < vertexList.Count; i++) {
			tempPointList.Add (new Vector2(vertexList[i].x,vertexList[i].y));
		}
		
		Vector2[] input = tempPointList.ToArray();


		GameObject meshObject = new GameObject("Mesh");
		
		meshObject.name = meshName;
		MeshFilter meshFilter = meshObject.AddComponent<MeshFilter>();
		MeshRenderer meshRenderer = meshObject.AddComponent<MeshRenderer>();
		
		Mesh mesh = new Mesh();
		
		meshFilter.sharedMesh = mesh;
		
		meshRenderer.material = meshMaterial;
		
		//Parse input vertices into vertices in 3d-space, with every position's z => 0:
		Vector3[] vertices = new Vector3[input.Length];
		for (int i = 0; i < vertices.Length; i++) {
			vertices[i] = new Vector3(input[i].x,input[i].y,0);
			
		}


		//Generate UV's:
		Vector2[] uvs = new Vector2[input.Length];
		for (int i = 0; i < input.Length; i++) {
			// UVs equal the x,y positions, so the material's texture repeats once per world unit.
			uvs[i] = new Vector2(input[i].x, input[i].y);
		}
		
		
		//Generate triangles:
		Triangulator tr = new Triangulator (input);
		int[] triangles = tr.Triangulate();

		//Write mesh object:	
		meshFilter.sharedMesh.vertices = vertices;
		meshFilter.sharedMesh.uv = uvs;
		meshFilter.sharedMesh.triangles = triangles;
        meshFilter.sharedMesh.RecalculateNormals();
		meshFilter.sharedMesh.RecalculateBounds();
		meshFilter.sharedMesh.Optimize();




		//Add CreatedMeshScript to newly created mesh (This mesh is created in editMode only and must be serialized):
		CreatedMeshScript createdMeshScript = meshObject.AddComponent<CreatedMeshScript>();
		// Keeps the vertices on the created object so the outline is available after
		// serialisation.
		createdMeshScript.vertexList.AddRange(vertices);
		createdMeshScript.meshCreator = this;
		
		ShadowScript shadowScript = meshObject.AddComponent<ShadowScript>();
		shadowScript.useBiggerOffset = true;
		
		//Parent it to transform:
		meshObject.transform.parent = this.transform;
		
	}
	

    
}

[System.Serializable]
public class Triangulator {
    
	/// <summary>
	/// Polygon outline in order. It may be clockwise or counter-clockwise.
	/// </summary>
	private List<Vector2> m_points = new List<Vector2>();
	
    public Triangulator (Vector2[] points) {
        
		m_points = new List<Vector2>(points);

    }
	
	//triangulate the vertices
    public int[] Triangulate()
    {
		
        List<int> indices = new List<int>();
		
		int n = m_points.Count;
        // Fewer than three points give an empty index array.
        if (n < 3)
            return indices.ToArray();
		
        int[] V = new int[n];
		// A positive signed area means counter-clockwise. Otherwise the index order is reversed so
		// the clipping always walks counter-clockwise.
		if (Area() > 0) {
			
	        for (int v = 0; v < n; v++){
	            V[v] = v;
			}
		}
        else {
	        for(int v = 0; v < n; v++){
	            V[v] = (n - 1) - v;
			}
		}
		
        int nv = n;
        // Guard: after 2 * nv tries without finding an ear, for example on a self-intersecting
        // outline, it returns the triangles found so far.
        int count = 2 * nv;
		
		int iteratorTriangles = 0;
        for (int v = nv - 1; nv > 2; )
        {
            if ((count--) <= 0)
                return indices.ToArray();
			
            // u, v and w are three consecutive remaining vertices, wrapping at nv.
            int u = v;
            if (nv <= u)
                u = 0;
            v = u + 1;
            if (nv <= v)
                v = 0;
            int w = v + 1;
            if (nv <= w)
                w = 0;
		
		if (Snip(u, v, w, nv, V))
		{
		    int a;
		    int b;
		    int c;
		    int s;
			int t;
		    a = V[u];
			b = V[v];
		    c = V[w];
			indices.Add(a);
			indices.Add(b);
			indices.Add(c);
			iteratorTriangles++;
		    // Removes the clipped middle vertex by shifting the rest down, then resets the guard
		    // for the smaller polygon.
		    for (s = v, t = v + 1; t < nv; s++, t++)
		        V[s] = V[t];
		    nv--;
		    count = 2 * nv;
		}
		
        }
		
		//Have to flip triangles order to prevent faces from being flipped....:
		indices.Reverse();
		
        return indices.ToArray();
		
    }
	
	//calculate area of the contour path
    private float Area() {
		
		int n = m_points.Count;
		
        float A = 0.0f;
        // Shoelace sum over each edge. The square (0,0),(1,0),(1,1),(0,1) gives 1.
        for (int p = n - 1, q = 0; q < n; p = q++){
         
            Vector2 pval = m_points[p];
            Vector2 qval = m_points[q];
	
            A += pval.x * qval.y - qval.x * pval.y;
        }
        return (A * 0.5f);
		
    }
	
	//decides if a point P is Inside of the triangle defined by A, B, C
    private bool InsideTriangle(Vector2 A, Vector2 B, Vector2 C, Vector2 P) {
        
		float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
        float cCROSSap, bCROSScp, aCROSSbp;

        ax = C.x - B.x; ay = C.y - B.y;
        bx = A.x - C.x; by = A.y - C.y;
        cx = B.x - A.x; cy = B.y - A.y;
        apx= P.x - A.x; apy= P.y - A.y;
        bpx= P.x - B.x; bpy= P.y - B.y;
        cpx= P.x - C.x; cpy= P.y - C.y;

        aCROSSbp = ax * bpy - ay * bpx;
        cCROSSap = cx * apy - cy * apx;
        bCROSScp = bx * cpy - by * cpx;

        // Points lying on an edge count as inside, since zero cross products pass.
        return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));		
    }
		
    private bool Snip (int u, int v, int w, int n, int[] V)
    {
		
        int p;
        Vector2 A = m_points[V[u]];
        Vector2 B = m_points[V[v]];
        Vector2 C = m_points[V[w]];
        // Rejects reflex or degenerate corners, where the cross product is below Mathf.Epsilon.
        if ( Mathf.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x))) )
            return false;
        for (p = 0; p < n; p++)
        {
			
            // Any other remaining vertex inside the candidate triangle makes it invalid as an ear.
            if( (p == u) || (p == v) || (p == w) ) continue;
			
            Vector2 P = m_points[V[p]];
			
            if (InsideTriangle(A, B, C, P))
                return false;
			
        }
        return true;
    }
}
