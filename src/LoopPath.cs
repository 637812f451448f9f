/*
 * A path through world-space nodes, on a child of portal points, bubbles and bad boys. The path is a
 * Catmull-Rom curve through the nodes; it closes smoothly when the last node repeats the first.
 * A Loop path's visual and gizmo add that closing node when it is missing.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoopPath : MonoBehaviour
{
	public enum LineStyle
	{
		Open,
		Loop
	}

	public List<Vector3> nodes = new List<Vector3>();
	public LineStyle lineStyle = LineStyle.Open;

	private const float PathWidth = 0.1f;

	// The point at fraction t (0..1) of the curve through nodes, each segment taking an equal share.
	public static Vector3 PointOnPath(Vector3[] nodes, float t)
	{
		if (nodes.Length < 2)
			return nodes.Length == 1 ? nodes[0] : Vector3.zero;

		bool closed = nodes.Length > 2 && IsClosed(nodes);
		int segments = nodes.Length - 1;
		float u = Mathf.Clamp(t, 0f, 1f) * segments;
		int i = System.Math.Min((int)u, segments - 1);
		float f = u - i;

		Vector3 p0 = Node(nodes, i - 1, closed);
		Vector3 p1 = Node(nodes, i, closed);
		Vector3 p2 = Node(nodes, i + 1, closed);
		Vector3 p3 = Node(nodes, i + 2, closed);
		return (p1 * 2f + (p2 - p0) * f + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * (f * f) + (p1 * 3f - p0 - p2 * 3f + p3) * (f * f * f)) * 0.5f;
	}

	// A strip of quads along the path at depth z, subdivisions quads per segment between nodes.
	public static GameObject GeneratePathVisual(Vector3[] nodes, Material material, int subdivisions, float z, LineStyle style)
	{
		List<Vector3> points = SamplePath(nodes, subdivisions, style);
		Vector3[] vertices = new Vector3[points.Count * 2];
		Vector2[] uvs = new Vector2[points.Count * 2];
		int[] triangles = new int[(points.Count - 1) * 6];
		Vector3 side = new Vector3(0f, PathWidth * 0.5f, 0f);

		for (int i = 0; i < points.Count; i++)
		{
			Vector3 direction = points[System.Math.Min(i + 1, points.Count - 1)] - points[System.Math.Max(i - 1, 0)];
			if (direction.x * direction.x + direction.y * direction.y > 0.000001f)
				side = new Vector3(-direction.y, direction.x, 0f).normalized * (PathWidth * 0.5f);

			Vector3 point = new Vector3(points[i].x, points[i].y, z);
			vertices[i * 2] = point + side;
			vertices[i * 2 + 1] = point - side;
			float v = (float)i / (points.Count - 1);
			uvs[i * 2] = new Vector2(v, 1f);
			uvs[i * 2 + 1] = new Vector2(v, 0f);

			if (i > 0)
			{
				int k = (i - 1) * 6;
				int a = (i - 1) * 2;
				triangles[k] = a;
				triangles[k + 1] = a + 2;
				triangles[k + 2] = a + 1;
				triangles[k + 3] = a + 1;
				triangles[k + 4] = a + 2;
				triangles[k + 5] = a + 3;
			}
		}

		GameObject pathVisual = new GameObject("PathVisual", typeof(MeshRenderer), typeof(MeshFilter));
		Mesh mesh = new Mesh();
		mesh.name = "PathVisualMesh";
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = uvs;
		mesh.RecalculateNormals();
		pathVisual.GetComponent<MeshFilter>().mesh = mesh;
		pathVisual.GetComponent<MeshRenderer>().sharedMaterial = material;
		return pathVisual;
	}

	public void DrawGizmoHandler(Color color)
	{
		if (nodes.Count < 2)
			return;

		Gizmos.color = color;
		Gizmos.matrix = Matrix4x4.identity;
		List<Vector3> points = SamplePath(nodes.ToArray(), 10, lineStyle);
		for (int i = 1; i < points.Count; i++)
		{
			Gizmos.DrawLine(points[i - 1], points[i]);
		}
	}

	private static List<Vector3> SamplePath(Vector3[] nodes, int subdivisions, LineStyle style)
	{
		if (style == LineStyle.Loop && nodes.Length > 1 && !IsClosed(nodes))
		{
			List<Vector3> closedNodes = new List<Vector3>(nodes);
			closedNodes.Add(nodes[0]);
			nodes = closedNodes.ToArray();
		}

		int count = System.Math.Max(1, (nodes.Length - 1) * System.Math.Max(1, subdivisions));
		List<Vector3> points = new List<Vector3>();
		for (int i = 0; i <= count; i++)
		{
			points.Add(PointOnPath(nodes, (float)i / count));
		}
		return points;
	}

	private static bool IsClosed(Vector3[] nodes)
	{
		return Vector3.Distance(nodes[0], nodes[nodes.Length - 1]) < 0.0001f;
	}

	// A node by index: clamped at the ends of an open path, wrapped over the distinct nodes of a closed one.
	private static Vector3 Node(Vector3[] nodes, int i, bool closed)
	{
		int last = nodes.Length - 1;
		if (closed)
			return nodes[((i % last) + last) % last];
		return nodes[System.Math.Max(0, System.Math.Min(i, last))];
	}
}
