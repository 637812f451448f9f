using UnityEngine;
using System.Collections.Generic;

public class PreDrawnLineScript : MonoBehaviour
{
	// World positions of the line, set by LevelLoader_G.
	public List<Vector3> nodes = new List<Vector3>();

	void Start()
	{
		LineDrawer.instance.GeneratePreDrawnLine(nodes);
	}
}
