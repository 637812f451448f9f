using UnityEngine;
using System.Collections.Generic;

public class PreDrawnLineScript : MonoBehaviour
{
	// World positions of the line, set by LevelLoader_G.
	public List<Vector3> nodes = new List<Vector3>();

	void Start()
	{
		if (nodes.Count > 0)
			LineDrawer.instance.GeneratePreDrawnLine(nodes);
	}
}
