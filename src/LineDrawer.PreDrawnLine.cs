/*
 * Builds a line from points supplied in code instead of pointer input, using the first line type
 * and the same mesh and collider steps as hand-drawn lines.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class LineDrawer 
{
    public Transform lineSegment;
    public Vector2[] vertexPositions;

    public void GeneratePreDrawnLine(List<Vector3> nodes)
    {
        createdLine = new Line(lineTypes[0]);
        // Marks the line so it neither uses up nor is stopped by the draw budget.
        createdLine.preDrawn = true;
        createdLine.gameObject.transform.position = new Vector3(createdLine.gameObject.transform.localPosition.x, createdLine.gameObject.transform.localPosition.y, levelZ);
        SetFirstLineMeshData(createdLine, nodes[0]);

        for(int nodeIndex = 1; nodeIndex < nodes.Count; nodeIndex++)
        {
            ContinueLineMeshData(createdLine, nodes[nodeIndex]);
        }

        EndDrawing();
    }
}
