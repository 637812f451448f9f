/*
 * Turns pointer drags into ribbon-shaped line meshes with Chipmunk segment colliders, and erases
 * parts of those lines with a circular eraser. Update routes mouse or touch input to StartDrawing,
 * ContinueDrawing and EndDrawing. These grow a Line's LineMeshData one evenly spaced sample,
 * called a circle, at a time and rebuild its Mesh after each step. Finished lines go into
 * createdLines, and SetLineColliderOf rebuilds their native shapes whenever the samples change.
 * EraseLines trims, splits or deletes lines in place, keeping the per-circle lists, vertices and
 * triangle indices in step. A budget counts drawn circles times each line type's multiplier.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public partial class LineDrawer : MonoBehaviour
{
	/// <summary>
	/// Static, so the last chosen tool outlives this instance; Start reads it to reselect the
	/// eraser, and ChangeDrawModeTo sets 0 for drawing and -1 for erasing.
	/// </summary>
	public static int lastSelectedToolIndex = 0;

	public delegate void LineDrawStartedHandler();
	public delegate void LineDrawEndedHandler();

	public event LineDrawStartedHandler LineDrawStarted;
	public event LineDrawEndedHandler LineDrawEnded;

	/// <summary>
	/// Set in Awake and cleared in OnDisable.
	/// </summary>
	public static LineDrawer instance = null;
	
	public Camera mainCamera;
	/// <summary>
	/// Z at which line objects are placed; the input plane sits one unit further, at levelZ + 1.
	/// </summary>
	public float levelZ;
	
    /// <summary>
    /// Indexes into lineTypes that the level allows; -1 stands for the eraser.
    /// </summary>
    public List<int> allowedLineTypeIndexes = new List<int>();
	public LineType[] lineTypes;
	
	public UICheckbox lineCheckBox;
	public UICheckbox eraserCheckBox;
	
	/// <summary>
	/// Vertices per circle; each circle adds this many vertices and UVs and six times as many
	/// triangle indices.
	/// </summary>
	int circleVerticeIntensity = 2;
	/// <summary>
	/// Half-width of the ribbon: a circle's two vertices sit this far on either side of its
	/// position.
	/// </summary>
	public float lineThickness = 0.5f;
	
	public float diffAngleLimit = 90f;	
	/// <summary>
	/// Spacing between consecutive circles; pointer moves shorter than this from the last circle
	/// add nothing.
	/// </summary>
	public float positionLimit = 0.2f;
	
	/// <summary>
	/// Length along the line covered by one UV repeat.
	/// </summary>
	public float uvTileLength = 0.5f;
	public float eraserRadius = 1f;

	[HideInInspector]
	public bool availableToMouseClick= true;
	public int layerID = -1;
	
	
	
	/// <summary>
	/// One stroke: its mesh data, a GameObject with a mesh and a zero-mass kinematic Chipmunk body,
	/// and the native segment shapes listed in shapePtrList, which are removed from the space and
	/// freed before the line is destroyed.
	/// </summary>
	public class Line
	{
		public LineMeshData lineMeshData;

		public GameObject gameObject;
		public Mesh mesh;
		public MeshRenderer meshRenderer;
		public IntPtr b2dBodyPtr;
		public ChipmunkBody chipmunkBody;
		/// <summary>
		/// Number of circles, kept equal to circlePositions.Count; all vertex and triangle index
		/// arithmetic is based on it.
		/// </summary>
		public int currentCircleCount;
		public LineType lineType;
        public bool preDrawn;
		
		public List<System.IntPtr> shapePtrList = new List<IntPtr>();
		
		public Line(LineType _lineType)
		{
			lineMeshData = new LineMeshData();
			lineType = _lineType;
			gameObject = new GameObject("LineObject", typeof(MeshRenderer), typeof(MeshFilter));
			
			mesh = new Mesh();
			mesh.name = "LineBlockMesh";
			gameObject.GetComponent<MeshFilter>().mesh = mesh;
			
			LineScript createdLine = gameObject.AddComponent("LineScript") as LineScript;
			createdLine.lineType = lineType;
			
			meshRenderer = gameObject.GetComponent<MeshRenderer>();
			meshRenderer.sharedMaterial = lineType.visualMaterial;
			
			chipmunkBody = gameObject.AddComponent<ChipmunkBody>();
			chipmunkBody.mass = 0;
			chipmunkBody.isKinematic = true;
		}
	}
	
	/// <summary>
	/// Per-circle lists run in parallel, with angles in radians. Vertices and UVs hold
	/// circleVerticeIntensity entries per circle. Triangles hold 6 × circleVerticeIntensity indices
	/// per circle except circle 0, so with intensity 2, circle c's indices start at (c - 1) × 12.
	/// </summary>
	public class LineMeshData
	{	
		public List<Vector2> circlePositions = new List<Vector2>();
		public List<float> circleAngles = new List<float>();
		public List<bool> circleExists = new List<bool>();
		
		public List<Vector3> vertices = new List<Vector3>();
		public List<int> triangles = new List<int>();
		public List<Vector2> UVs = new List<Vector2>();
		
		/// <summary>
		/// Running U coordinate, advanced by CircleUVs for each new circle.
		/// </summary>
		public float lastUV = 0;
	}
	
	/// <summary>
	/// Inclusive range of circle indices removed in one erase pass.
	/// </summary>
	public class LineEraseRange
	{
		public int startingCircleIndex;
		public int endingCircleIndex;
		
		public LineEraseRange(int startIndex, int endIndex)
		{
			startingCircleIndex = startIndex;
			endingCircleIndex = endIndex;
		}
	}
	
	List<Line> createdLines = new List<Line>();
	/// <summary>
	/// Line being drawn; null when no stroke is in progress.
	/// </summary>
	Line createdLine;
	bool isDrawing = false;
	
	[HideInInspector]
	public LineType selectedLineType;

	public DrawMode drawMode = DrawMode.Draw;
	Plane levelPlane;
	
	bool lineDrawingDisabled = false;
	bool erasingDisabled = false;
	/// <summary>
	/// Blocks drawing input until the end of the next Update, which clears it.
	/// </summary>
	bool interceptedDrawing = false;
	/// <summary>
	/// Budget used so far: circles added by hand-drawn lines times their type's multiplier.
	/// </summary>
	int drawnLineCircleCount;
	public int lineDrawLimit;

	
	void Awake()
	{
		instance = this;
	}

	void OnDisable()
	{
		instance = null;
	}

	void Start()
	{
		// Nothing is drawn or erased until ChangeDrawModeTo picks a mode.
		drawMode = DrawMode.None;
		
		levelPlane = new Plane();
		// Normal points toward -z; rays hit the plane at z = levelZ + 1, and only x and y of the
		// hit are used.
		levelPlane.SetNormalAndPosition(Vector3.back, new Vector3(0, 0, levelZ + 1));
		if(lineTypes.Length > 0)
		{
			selectedLineType = lineTypes[0];
		}

		for(int typeIndex = 0; typeIndex < lineTypes.Length; typeIndex++)
        {
            LineType lineType = lineTypes[typeIndex];
		    // Allowed types show their multiplier; for the others the label's parent is hidden.
		    if(allowedLineTypeIndexes.Contains(typeIndex))
            {
                lineType.multiplierLabel.text = "x" + lineType.multiplier;
            }
            else 
            {
                NGUITools.SetActive(lineType.multiplierLabel.transform.parent.gameObject, false);
            }
        }

        if(!allowedLineTypeIndexes.Contains(-1))
        {
            NGUITools.SetActive(eraserCheckBox.gameObject, false);
        }

        // Starting tool: the eraser if it was last used and is allowed, otherwise the first line
        // type, otherwise the eraser.
        if(allowedLineTypeIndexes.Contains(-1) && lastSelectedToolIndex == -1)
        {
            eraserCheckBox.isChecked = true;
        }
        else if(allowedLineTypeIndexes.Contains(0))
        {
            lineCheckBox.isChecked = true;
        }
        else if(allowedLineTypeIndexes.Contains(-1))
        {
            eraserCheckBox.isChecked = true;
        }

        // Lays out the tool table again after some entries were hidden.
        lineCheckBox.transform.parent.GetComponent<UITable>().Reposition();
	}

	void Update()
	{
		// A press starts a stroke, holding continues it, and any other frame ends one in progress;
		// isDrawing is also set in other modes, so a release still clears it.
		if(Input.GetMouseButtonDown(0) && availableToMouseClick && !lineDrawingDisabled && !interceptedDrawing)
		{
			isDrawing = true;
			if(drawMode == DrawMode.Draw)
			{
				StartDrawing();
			}
		}
		else if(Input.GetMouseButton(0) && availableToMouseClick && !lineDrawingDisabled && !interceptedDrawing)
		{
			if(isDrawing)
			{
				if(drawMode == DrawMode.Draw)
					ContinueDrawing();
			}
		}
		else
		{
			if(isDrawing)
			{
				isDrawing = false;
				if(drawMode == DrawMode.Draw)
					EndDrawing();
			}
			else
			{
				isDrawing = false;
			}
		}
		
		// Erasing runs every frame the button is held, independent of the drawing flags above.
		if(drawMode == DrawMode.Erase)
		{
			if(Input.GetMouseButton(0) && availableToMouseClick && !erasingDisabled)
			{
				EraseLines();
			}
		}
		
		interceptedDrawing = false;
	}
	
	void OnDrawGizmos()
	{
	}
	
	public void ChangeDrawModeTo(DrawMode _drawMode)
	{
		// A stroke in progress is finished first, so it is not left half-built under the new mode.
		isDrawing = false;
		if(createdLine != null)
		{
			EndDrawing();
		}
		
		drawMode = _drawMode;

		if(drawMode == DrawMode.Draw)
        {
            lastSelectedToolIndex = 0;
        }
        else if(drawMode == DrawMode.Erase)
        {
            lastSelectedToolIndex = -1;
        }
	}
	
	public void Play ()
	{
		SetAllLineColliders();
	}
	
	/// <summary>
	/// Each native shape is removed from the space before it is freed, then the line's GameObject
	/// is destroyed.
	/// </summary>
	public void Reset()
	{	
		foreach(Line createdLine in createdLines)
		{
			foreach(IntPtr shapePtr in createdLine.shapePtrList)
			{
				ChipmunkBinding.cpSpaceRemoveShape(Chipmunk.manager._space._handle, shapePtr);
				ChipmunkBinding.cpShapeFree(shapePtr);
			}
			
			Destroy(createdLine.gameObject);
		}
		
		createdLines.Clear();
	}
	
	void StartDrawing ()
	{
		// On mobile this stays at the origin if no touch is present.
		Vector2 startPoint = Vector2.zero;
		//if platform is mobile, takes the position of first touch
		if(!Application.isEditor && (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android))
		{
			if(Input.touches != null && Input.touches.Length > 0)
			{
				startPoint = GetLevelPlaneIntersection(Input.touches[0].position);
			}
		}
		else
		{
			startPoint = GetLevelPlaneIntersection(Input.mousePosition);
		}
		
		// The line object keeps its x and y and is moved to levelZ.
		createdLine = new Line(selectedLineType);
		createdLine.gameObject.transform.position = new Vector3 (createdLine.gameObject.transform.localPosition.x, createdLine.gameObject.transform.localPosition.y, levelZ);
		
		SetFirstLineMeshData(createdLine, startPoint);
		
		if(LineDrawStarted != null)
			LineDrawStarted();
	}

	void ContinueDrawing()
	{
		Vector2 position = Vector2.zero;
		
		if(!Application.isEditor && (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android))
		{
			if(Input.touches != null && Input.touches.Length > 0)
			{
				position = GetLevelPlaneIntersection(Input.touches[0].position);
			}
		}
		else
		{
			position = GetLevelPlaneIntersection(Input.mousePosition);	
		}
		
		// This may end the stroke itself when the budget runs out.
		ContinueLineMeshData(createdLine, position);
	}
	
	void EndDrawing()
	{
		// A stroke with a single circle has no segment and is discarded; LineDrawEnded fires in
		// both cases.
		if(createdLine.currentCircleCount < 2)
		{
			Destroy(createdLine.gameObject);
		}
		else
		{
			createdLines.Add(createdLine);
			createdLine.gameObject.layer = layerID;
			
			SetLineColliderOf(createdLine);
		}
		
		createdLine = null;
		
		if(LineDrawEnded != null)
			LineDrawEnded();
		
	}
	
	void SetAllLineColliders()
	{
		foreach(Line line in createdLines)
		{
			SetLineColliderOf(line);
		}
	}
	
	/// <summary>
	/// Earlier shapes are freed first, so calling this again after the samples change replaces the
	/// colliders instead of adding to them. Each pair of consecutive circles becomes one segment of
	/// radius 0.3, so 4 circles give 3 segments.
	/// </summary>
	void SetLineColliderOf(Line line)
	{
        foreach(IntPtr shapePtr in line.shapePtrList)
        {
            ChipmunkBinding.cpSpaceRemoveShape(Chipmunk.manager._space._handle, shapePtr);
            ChipmunkBinding.cpShapeFree(shapePtr);
        }

        line.shapePtrList.Clear();

        if(line.currentCircleCount < 2)
        {
            return;
        }

		vertexPositions = line.lineMeshData.circlePositions.ToArray();

        for(int vertexPositionIndex = 0; vertexPositionIndex < vertexPositions.Length; vertexPositionIndex++)
        {
            if(vertexPositionIndex < vertexPositions.Length - 1)
            {
                // Maps circle positions from this drawer's space into the body's local space.
                Matrix4x4 transformMatrix = BodyRelativeMatrix(line.chipmunkBody);

                IntPtr segmentPtr = ChipmunkBinding.cpSegmentShapeNew(line.chipmunkBody.handle, transformMatrix.MultiplyPoint(vertexPositions[vertexPositionIndex]), transformMatrix.MultiplyPoint(vertexPositions[vertexPositionIndex + 1]), 0.3f); 
                ChipmunkBinding.cpSpaceReindexShape(Chipmunk.manager._space._handle, segmentPtr);
                ChipmunkBinding.cpSpaceAddShape(Chipmunk.manager._space._handle, segmentPtr);
                ChipmunkBinding._cpShapeSetFriction(segmentPtr, 0.1f);
                ChipmunkBinding._cpShapeSetGroup(segmentPtr, ChipmunkBinding.InternString("joint"));

                line.shapePtrList.Add(segmentPtr);
            }
        }
	}
	
	/// <summary>
	/// Composes this drawer's local-to-world, the body's world-to-local and the body's local scale;
	/// without a body only local-to-world is returned.
	/// </summary>
	protected Matrix4x4 BodyRelativeMatrix (ChipmunkBody body)
	{
		if(body != null)
		{
			var rotationMatrix = body.transform.worldToLocalMatrix;
			var scaleRelative = body.transform.localScale;
			return Matrix4x4.Scale (scaleRelative) * rotationMatrix * transform.localToWorldMatrix;
		}
		
	    return transform.localToWorldMatrix;
	}
	
	void EraseLines()
	{
		// New and removed lines are collected and applied after the loops, since createdLines is
		// being enumerated.
		List<Line> linesToBeAdded = new List<Line>();
		List<Line> linesToBeRemoved = new List<Line>();
		List<Vector2> eraserPositions = new List<Vector2>();
		
		// On mobile every touch that has not ended or been cancelled erases; elsewhere the mouse
		// does.
		if(!Application.isEditor && (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android))
		{
			foreach(Touch touch in Input.touches)
			{
				if(touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
				{
					eraserPositions.Add(touch.position);
				}
			}
		}
		else
		{
			eraserPositions.Add(Input.mousePosition);	
		}
		
		foreach(Vector2 position in eraserPositions)
		{
			Vector2 centerPoint = GetLevelPlaneIntersection(position);
			Vector3 worldCenter = new Vector3(centerPoint.x, centerPoint.y, levelZ);
			
			foreach(Line createdLine in createdLines)
			{
				// Cheap bounds check before each circle of the line is tested.
				if(BoxCircleBoundHitTest(createdLine.meshRenderer.bounds, worldCenter, eraserRadius))
				{
					List<int> circleIDsToBeRemoved = new List<int>();
					
					for(int circleIndex = 0; circleIndex < createdLine.lineMeshData.circlePositions.Count; circleIndex++)
					{
						Vector2 circlePosition = createdLine.lineMeshData.circlePositions[circleIndex];
						
						if(Vector2.Distance(circlePosition, centerPoint) <= eraserRadius)
						{
							circleIDsToBeRemoved.Add(circleIndex);
							
							// Hitting circle 1 also removes circle 0, so no lone circle is left at
							// the start.
							if(circleIndex == 1 && !circleIDsToBeRemoved.Contains(0))
							{
								circleIDsToBeRemoved.Insert(0, 0);
							}
						}
					}
					
					// Likewise, hitting the second-to-last circle also removes the last.
					if(circleIDsToBeRemoved.Contains(createdLine.lineMeshData.circlePositions.Count - 2) &&
					!circleIDsToBeRemoved.Contains(createdLine.lineMeshData.circlePositions.Count - 1))
					{
						circleIDsToBeRemoved.Add(createdLine.lineMeshData.circlePositions.Count - 1);
					}
					
					List<LineEraseRange> eraseRanges = new List<LineEraseRange>();

					// Indices are ascending, so runs of consecutive ones become ranges: 0,1,2,5,6
					// gives 0–2 and 5–6.
					if(circleIDsToBeRemoved.Count > 1)
					{
						int startingFrom = circleIDsToBeRemoved[0];
						int lastId = circleIDsToBeRemoved[0];
						
						for(int circleIndex = 1; circleIndex < circleIDsToBeRemoved.Count; circleIndex++)
						{ 
							if((lastId + 1) == circleIDsToBeRemoved[circleIndex])
							{
								lastId++;
							}
							else
							{
								eraseRanges.Add(new LineEraseRange(startingFrom, lastId));
								startingFrom = lastId = circleIDsToBeRemoved[circleIndex];
							}
						}
						
						
						eraseRanges.Add(new LineEraseRange(startingFrom, lastId));
					}
					else if(circleIDsToBeRemoved.Count == 1)
					{
						eraseRanges.Add(new LineEraseRange(circleIDsToBeRemoved[0], circleIDsToBeRemoved[0]));
					}

					// Ranges with exactly one circle between them are merged, since one circle
					// alone forms no segment: 0–2 and 4–6 become 0–6. rangeIndex steps back so the
					// merged range is checked against the next one.
					if(eraseRanges.Count > 1)
					{
						for(int rangeIndex = 0; rangeIndex < eraseRanges.Count - 1; rangeIndex++)
						{
							if(eraseRanges[rangeIndex].endingCircleIndex + 2 == eraseRanges[rangeIndex + 1].startingCircleIndex)
							{
								eraseRanges[rangeIndex].endingCircleIndex = eraseRanges[rangeIndex + 1].endingCircleIndex;
								eraseRanges.RemoveAt(rangeIndex + 1);
								rangeIndex--;
							}
						}
					}

					circleIDsToBeRemoved.Clear();
					
					bool removingFromStartOrEndPoint = false;
					
					if(eraseRanges.Count == 1)
					{
						// A single range over every circle deletes the whole line.
						if(eraseRanges[0].startingCircleIndex == 0 && eraseRanges[0].endingCircleIndex == createdLine.currentCircleCount - 1)
						{
							eraseRanges.Clear();
							
							linesToBeRemoved.Add(createdLine);
							
							continue;
						}
						
						int startingCircleIndex = eraseRanges[0].startingCircleIndex;
						int endingCircleIndex = eraseRanges[0].endingCircleIndex;
						
						int removingCircleCount = endingCircleIndex - startingCircleIndex + 1;
						
						if(startingCircleIndex == 0)
						{
							// Triangle indices are then shifted down by the removed vertex count
							// so they still point at the kept vertices.
							createdLine.currentCircleCount -= removingCircleCount;

							createdLine.lineMeshData.circlePositions.RemoveRange(startingCircleIndex, removingCircleCount);
							createdLine.lineMeshData.circleAngles.RemoveRange(startingCircleIndex, removingCircleCount);
							
							createdLine.lineMeshData.UVs.RemoveRange(startingCircleIndex, removingCircleCount * circleVerticeIntensity);
							createdLine.lineMeshData.vertices.RemoveRange(startingCircleIndex, removingCircleCount * circleVerticeIntensity);
							
							createdLine.lineMeshData.triangles.RemoveRange(startingCircleIndex, removingCircleCount * 6 * circleVerticeIntensity);
							
							for(int triangleID = 0; triangleID < createdLine.lineMeshData.triangles.Count; triangleID++)
							{
								createdLine.lineMeshData.triangles[triangleID] -= removingCircleCount * circleVerticeIntensity;
							}
							
							removingFromStartOrEndPoint = true;
						}
						else if(endingCircleIndex == createdLine.currentCircleCount - 1)
						{
							// Circle c's triangles start at (c - 1) × 6 × intensity, so with 5
							// circles and range 3–4 removal starts at index 24, keeping the
							// triangles of circles 1 and 2.
							createdLine.currentCircleCount -= removingCircleCount;

							createdLine.lineMeshData.circlePositions.RemoveRange(startingCircleIndex, removingCircleCount);
							createdLine.lineMeshData.circleAngles.RemoveRange(startingCircleIndex, removingCircleCount);
							
							createdLine.lineMeshData.UVs.RemoveRange(startingCircleIndex * circleVerticeIntensity, removingCircleCount * circleVerticeIntensity);
							createdLine.lineMeshData.vertices.RemoveRange(startingCircleIndex * circleVerticeIntensity, removingCircleCount * circleVerticeIntensity);
							
							createdLine.lineMeshData.triangles.RemoveRange((startingCircleIndex - 1) * 6 * circleVerticeIntensity, removingCircleCount * 6 * circleVerticeIntensity);
							
							removingFromStartOrEndPoint = true;
						}
					}

					// Interior or multiple ranges split the line: the gap after each range becomes
					// a new Line, then the original keeps only the circles before the first range.
					if(!removingFromStartOrEndPoint && eraseRanges.Count > 0)
					{
						for(int eraseRangeIndex = 0; eraseRangeIndex < eraseRanges.Count; eraseRangeIndex++)
						{
							int lastErasedCircle = eraseRanges[eraseRangeIndex].endingCircleIndex;
							int newLineStartPoint = lastErasedCircle + 1;
							
							// Counts the circles from just after this range up to the next range's
							// start or the line's end.
							int createdLineNewCount = (eraseRangeIndex + 1 < eraseRanges.Count ? eraseRanges[eraseRangeIndex + 1].startingCircleIndex : createdLine.currentCircleCount) - newLineStartPoint;

							// A range ending at the line's end or right before the next range
							// leaves nothing to copy.
							if(createdLineNewCount == 0)
							{
								continue;
							}

							Line newLine = new Line(createdLine.lineType);
							newLine.gameObject.transform.position = new Vector3(0, 0, levelZ);
							newLine.currentCircleCount = createdLineNewCount;
							
							newLine.lineMeshData.circlePositions.AddRange(createdLine.lineMeshData.circlePositions.GetRange(newLineStartPoint, createdLineNewCount));
							newLine.lineMeshData.circleAngles.AddRange(createdLine.lineMeshData.circleAngles.GetRange(newLineStartPoint, createdLineNewCount));
							newLine.lineMeshData.UVs.AddRange(createdLine.lineMeshData.UVs.GetRange(newLineStartPoint * circleVerticeIntensity, createdLineNewCount * circleVerticeIntensity));
							newLine.lineMeshData.vertices.AddRange(createdLine.lineMeshData.vertices.GetRange(newLineStartPoint * circleVerticeIntensity, createdLineNewCount * circleVerticeIntensity));
							
							// Copies the triangles of circles newLineStartPoint + 1 onward and
							// shifts them so newLineStartPoint's vertices become 0 and 1; start 4
							// and count 3 copy indices 48–71 and subtract 8.
							for(int triangleIndex = newLineStartPoint * 6 * circleVerticeIntensity; triangleIndex < (newLineStartPoint + createdLineNewCount - 1) * 6 * circleVerticeIntensity; triangleIndex++)
							{
								newLine.lineMeshData.triangles.Add(createdLine.lineMeshData.triangles[triangleIndex] - newLineStartPoint * circleVerticeIntensity);
							}
							
							linesToBeAdded.Add(newLine);
							
							newLine.mesh.vertices = newLine.lineMeshData.vertices.ToArray();
							newLine.mesh.triangles = newLine.lineMeshData.triangles.ToArray();
							newLine.mesh.uv = newLine.lineMeshData.UVs.ToArray();
							
							newLine.mesh.RecalculateNormals();
							
							SetLineColliderOf(newLine);
						}
						
						int createdLineOldStartPoint = eraseRanges[0].startingCircleIndex;
						int createdLineOldCount = createdLine.currentCircleCount - createdLineOldStartPoint;
						
						// The original keeps circles 0 up to the first range's start; if that
						// range starts at 0 nothing is left, so the line is removed.
						if(eraseRanges[0].startingCircleIndex != 0)
						{
							createdLine.currentCircleCount = createdLine.currentCircleCount - createdLineOldCount;

							createdLine.lineMeshData.circlePositions.RemoveRange(createdLineOldStartPoint, createdLineOldCount);
							createdLine.lineMeshData.circleAngles.RemoveRange(createdLineOldStartPoint, createdLineOldCount);
							
							createdLine.lineMeshData.UVs.RemoveRange(createdLineOldStartPoint * circleVerticeIntensity, createdLineOldCount * circleVerticeIntensity);
							createdLine.lineMeshData.vertices.RemoveRange(createdLineOldStartPoint * circleVerticeIntensity, createdLineOldCount * circleVerticeIntensity);
							
							createdLine.lineMeshData.triangles.RemoveRange((createdLineOldStartPoint - 1) * 6 * circleVerticeIntensity, createdLineOldCount * 6 * circleVerticeIntensity);
						}
						else
						{
							eraseRanges.Clear();
							
							linesToBeRemoved.Add(createdLine);
							
							continue;
						}
					}

					eraseRanges.Clear();
					
					// At least two circles are needed for a ribbon; shorter lines are removed.
					if(createdLine.lineMeshData.vertices.Count >= 2 * circleVerticeIntensity)
					{
						
						// Clearing triangles and UVs first keeps the old index list from referring
						// past the new, shorter vertex array.
						createdLine.mesh.triangles = null;
						createdLine.mesh.uv = null;
						
						createdLine.mesh.vertices = createdLine.lineMeshData.vertices.ToArray();
						createdLine.mesh.triangles = createdLine.lineMeshData.triangles.ToArray();
						createdLine.mesh.uv = createdLine.lineMeshData.UVs.ToArray();
						
						createdLine.mesh.RecalculateNormals();
						
						SetLineColliderOf(createdLine);
					}
					else
					{
						linesToBeRemoved.Add(createdLine);
						
						continue;
					}
				}
			}
		}
		
		createdLines.AddRange(linesToBeAdded);
		linesToBeAdded.Clear();
		
		foreach(Line lineToRemove in linesToBeRemoved)
		{
			if(lineToRemove.shapePtrList.Count != 0)
	        {
                foreach(IntPtr shapePtr in lineToRemove.shapePtrList)
                {

                    ChipmunkBinding.cpSpaceRemoveShape(Chipmunk.manager._space._handle, shapePtr);
                    ChipmunkBinding.cpShapeFree(shapePtr);
                }

	            lineToRemove.shapePtrList.Clear();
	        }
			
			Destroy(lineToRemove.gameObject);
			createdLines.Remove(lineToRemove);
		}
		
		linesToBeRemoved.Clear();
	}
	
	/// <summary>
	/// Returns the x and y where the screen point's camera ray meets levelPlane, or (0, 0) if the
	/// ray misses.
	/// </summary>
	Vector2 GetLevelPlaneIntersection(Vector2 point)
	{
		Ray ray = mainCamera.ScreenPointToRay(point);
		float rayDistance = 0;
		
		Vector3 intersectionPoint = Vector3.zero;
		
		if(levelPlane.Raycast(ray, out rayDistance))
		{
			intersectionPoint = ray.GetPoint(rayDistance);		
		}
		
		return new Vector2(intersectionPoint.x, intersectionPoint.y);
	}
	
	/// <summary>
	/// Vertices for the first circle; CorrectLineVertices rewrites them once circle 1 exists and
	/// the direction is known.
	/// </summary>
	List<Vector3> FirstCircleVertices(Vector2 position)
	{	
		List<Vector3> firstCircleVertices = new List<Vector3>();
		
		for(int i = 0; i < circleVerticeIntensity; i++)
		{	
			float _p = i / (float)circleVerticeIntensity * Mathf.PI * 2f + Mathf.PI / 2f;
			firstCircleVertices.Add(new Vector3 (position.x, Mathf.Sin(_p) + position.y, Mathf.Cos(_p))*  lineThickness);
		}
		
		return firstCircleVertices;
	}
	
	/// <summary>
	/// Vertices across the direction prePosition to position: with intensity 2 and thickness 0.5,
	/// moving right gives position ± (0, 0.5), and moving up rotates these to position ± (0.5, 0).
	/// </summary>
	List<Vector3> CircleVertices(Vector2 prePosition, Vector2 position)
    {        
		List<Vector3> circleVertices = new List<Vector3>();
		
		Vector2 diff = position - prePosition;
        float angle = Vector2AngleDifference(Vector2.right, diff.normalized);
		
		for(int i = 0; i < circleVerticeIntensity; i++)
		{
			float _p = i / (float)circleVerticeIntensity * Mathf.PI * 2f + Mathf.PI / 2f;
			Vector3 _vertex = new Vector3 (0, Mathf.Sin(_p), Mathf.Cos(_p)) *  lineThickness;
			
			Vector2 _rotatedvertex = RotatePoint(new Vector2(_vertex.x, _vertex.y), angle);
			
			_vertex = new Vector3(position.x + _rotatedvertex.x, position.y + _rotatedvertex.y, _vertex.z);
			
			circleVertices.Add(_vertex);
		}
		
		return circleVertices;
   }
	
	/// <summary>
	/// Indices joining circle circleIndex to the previous circle, so circleIndex must be at least
	/// 1; for circle 1 with intensity 2 they are 1,0,2, 3,1,2, 0,1,3, 2,0,3.
	/// </summary>
	List<int> CircleTriangles(int circleIndex)
	{
		
		List<int> circleTriangles = new List<int>();
		
		for(int triangleID = 0; triangleID < circleVerticeIntensity; triangleID++)
		{
			int index = circleIndex * circleVerticeIntensity + triangleID;
			if(triangleID != circleVerticeIntensity - 1)
			{
				circleTriangles.Add(index - circleVerticeIntensity + 1);
				circleTriangles.Add(index - circleVerticeIntensity);
				
				circleTriangles.Add(index);
				circleTriangles.Add(index + 1);
				
				circleTriangles.Add(index - circleVerticeIntensity + 1);
				circleTriangles.Add(index);
			}
			else
			{
				circleTriangles.Add(index - circleVerticeIntensity * 2 + 1);
				circleTriangles.Add(index - circleVerticeIntensity);
				
				circleTriangles.Add(index);
				circleTriangles.Add(index - circleVerticeIntensity + 1);
				
				circleTriangles.Add(index - circleVerticeIntensity * 2 + 1);
				circleTriangles.Add(index);
			}
		}
		
		return circleTriangles;
	}

	/// <summary>
	/// Advances lastUV by length / uvTileLength and gives every vertex of the circle that U, with V
	/// spread from 0 to 1; with a tile of 0.5, a 0.2 step adds 0.4.
	/// </summary>
	List<Vector2> CircleUVs(int circleIndex, float length, ref float lastUV)
	{
		List<Vector2> circleUVs = new List<Vector2>();
		
		lastUV = lastUV + length / uvTileLength;
		
		for(int triangleID = 0; triangleID < circleVerticeIntensity; triangleID++)
		{
			circleUVs.Add(new Vector2(lastUV, (triangleID / (circleVerticeIntensity - 1f))));
		}
		
		return circleUVs;
	}

	/// <summary>
	/// Rotates counter-clockwise about the origin by an angle in radians.
	/// </summary>
	public static Vector2 RotatePoint(Vector2 point, float angle)
	{
		Vector2 result = new Vector2();
		
		result.x = Mathf.Cos(angle) * point.x - Mathf.Sin(angle) * point.y;
		result.y = Mathf.Sin(angle) * point.x + Mathf.Cos(angle) * point.y;
		
		return result;
	}
	
	/// <summary>
	/// Absolute difference of two angles in degrees, wrapped into 0–180: 350 and 10 give 20.
	/// </summary>
	float AngleDifference(float angle_1, float angle_2)
	{
		float diffAngle = angle_2 - angle_1;
		
		while(diffAngle < -180f)
		{
			diffAngle += 360f;
		}
		
		while(diffAngle > 180f)
		{
			diffAngle -= 360f;
		}
		
		return Mathf.Abs(diffAngle);
	}
	
	/// <summary>
	/// Signed angle in radians from vector_1 to vector_2, not wrapped.
	/// </summary>
	float Vector2AngleDifference(Vector2 vector_1, Vector2 vector_2)
	{
		return ((Mathf.Atan2(vector_2.y, vector_2.x) - Mathf.Atan2(vector_1.y, vector_1.x)));
	}
	
	/// <summary>
	/// Coarse test: the circle is replaced by its bounding cube of side 2 × radius.
	/// </summary>
	bool BoxCircleBoundHitTest(Bounds box, Vector3 circlePos, float circleRadius)
	{
		Bounds circleBoundsTemp = new Bounds(circlePos, Vector3.one * circleRadius * 2);
		
		return box.Intersects(circleBoundsTemp);
	}
	
	/// <summary>
	/// Starts a line with one circle, its vertices and its UVs, and does nothing if the line
	/// already has circles; there are no triangles until a second circle exists.
	/// </summary>
	void SetFirstLineMeshData(Line line, Vector2 position)
	{
		if(line.currentCircleCount > 0) { return; }
		
		line.lineMeshData.vertices.AddRange(FirstCircleVertices(position));
		line.lineMeshData.UVs.AddRange(CircleUVs(0, 0, ref line.lineMeshData.lastUV));
		
		line.currentCircleCount++;
		
		line.lineMeshData.circlePositions.Add(position);
		line.lineMeshData.circleAngles.Add(0);
		line.lineMeshData.circleExists.Add(true);
		
		line.mesh.vertices = line.lineMeshData.vertices.ToArray();
		line.mesh.triangles = line.lineMeshData.triangles.ToArray();
		line.mesh.uv = line.lineMeshData.UVs.ToArray();
		
		line.mesh.RecalculateNormals();
	}
	
	void ContinueLineMeshData(Line line, Vector2 position)
	{	
		Vector2 prePosition = line.lineMeshData.circlePositions[line.lineMeshData.circlePositions.Count - 1];
		Vector2 diff = position - prePosition;
		float angle = Vector2AngleDifference(Vector2.right, diff.normalized);
		
		// Moves under positionLimit wait until the pointer is farther from the last circle.
		if(Vector2.Distance(position, prePosition) < positionLimit)
		{
			return;
		}
		
		Vector2 newPosition = position;
		

		// Circles are placed every positionLimit toward the pointer, and the remainder waits for
		// the next call, which measures from the last placed circle: distance 0.5 with a limit of
		// 0.2 adds circles at 0.2 and 0.4.
		int loopCount = Mathf.FloorToInt(Vector2.Distance(position, prePosition) / positionLimit);
		for(int i = 0; i < loopCount; i++)
		{
			if(i != 0)
			{
				prePosition = line.lineMeshData.circlePositions[line.lineMeshData.circlePositions.Count - 1];
			}
			
			newPosition = prePosition + diff.normalized * positionLimit;
			line.lineMeshData.vertices.AddRange(CircleVertices(prePosition, newPosition));
			line.lineMeshData.triangles.AddRange(CircleTriangles(line.currentCircleCount));

			float length = Vector2.Distance(prePosition, newPosition);
			line.lineMeshData.UVs.AddRange(CircleUVs(line.currentCircleCount, length, ref line.lineMeshData.lastUV));
			
			line.currentCircleCount++;
			
			line.lineMeshData.circlePositions.Add(newPosition);
			line.lineMeshData.circleAngles.Add(angle);
			line.lineMeshData.circleExists.Add(true);

			// Re-orients the previous circle now that the circle after it is known.
			CorrectLineVertices(line);
			
			prePosition = newPosition;
		}
		
		line.mesh.vertices = line.lineMeshData.vertices.ToArray();
		line.mesh.triangles = line.lineMeshData.triangles.ToArray();
		line.mesh.uv = line.lineMeshData.UVs.ToArray();
		
		line.mesh.RecalculateNormals();

		if(!line.preDrawn)
        {
            drawnLineCircleCount += loopCount * line.lineType.multiplier;
        }

		// Reaching the budget ends the stroke and turns off further drawing.
		if(GetUsedLineCount() >= lineDrawLimit  && !line.preDrawn)
        {
            EndDrawing();
            isDrawing = false;
            lineDrawingDisabled = true;
        }

	}
	
	/// <summary>
	/// Turns the previous circle's vertices to face along the direction from the circle before it
	/// to the newest circle, smoothing the joint; when the newest is circle 1, circle 0 instead
	/// takes circle 1's angle.
	/// </summary>
	void CorrectLineVertices(Line line)
	{
		int currentIndex = line.currentCircleCount - 1;
		int preIndex = currentIndex - 1;
		int prePreIndex = preIndex - 1;
		
		if(currentIndex == 0) { return; }
		else if(preIndex == 0)
        {
            float angle = line.lineMeshData.circleAngles[1];
            line.lineMeshData.circleAngles[0] = angle;
            
            Vector2 _position = line.lineMeshData.circlePositions[preIndex]; 
            
            for(int i = 0; i < circleVerticeIntensity; i++)
            {
                float _p = i / (float)circleVerticeIntensity * Mathf.PI * 2f + Mathf.PI / 2f;
                Vector3 _vertex = new Vector3 (0, Mathf.Sin(_p), Mathf.Cos(_p)) *  lineThickness;
                
                Vector2 _rotatedvertex = RotatePoint(new Vector2(_vertex.x, _vertex.y), angle);
                
                _vertex = new Vector3(_position.x + _rotatedvertex.x, _position.y + _rotatedvertex.y, _vertex.z);
                
                line.lineMeshData.vertices[i] = _vertex;
            }
        }
		else
        {
            Vector2 prePrePosition = line.lineMeshData.circlePositions[prePreIndex];
            Vector2 prePosition = line.lineMeshData.circlePositions[preIndex];
            
            Vector2 currentPosition = line.lineMeshData.circlePositions[currentIndex];
            
            Vector2 diff = currentPosition - prePrePosition;
            float angle = Vector2AngleDifference(Vector2.right, diff.normalized);
            
            for(int i = 0; i < circleVerticeIntensity; i++)
            {
                float _p = i / (float)circleVerticeIntensity * Mathf.PI * 2f + Mathf.PI / 2f;
                Vector3 _vertex = new Vector3 (0, Mathf.Sin(_p), Mathf.Cos(_p)) *  lineThickness;
                
                Vector2 _rotatedvertex = RotatePoint(new Vector2(_vertex.x, _vertex.y), angle);
                
                _vertex = new Vector3(prePosition.x + _rotatedvertex.x, prePosition.y + _rotatedvertex.y, _vertex.z);
                
                line.lineMeshData.vertices[preIndex * circleVerticeIntensity + i] = _vertex;
            }
        }
	}

	/// <summary>
	/// Counts budget units, meaning circles times multiplier, not lines.
	/// </summary>
	public int GetUsedLineCount()
    {
        return drawnLineCircleCount;
    }

    public int GetLeftLineCount()
    {
        return lineDrawLimit - drawnLineCircleCount;
    }

    public void SetLineDrawLimit(int limit)
    {
        lineDrawLimit = limit;
    }

    public void DisableLineDrawing()
    {
        lineDrawingDisabled = true;
    }

    public void DisableErasing()
    {
        erasingDisabled = true;
    }

    /// <summary>
    /// Stops press and hold handling in the next Update run, which then clears the flag.
    /// </summary>
    public void InterceptDrawing()
    {
        interceptedDrawing = true;
    }
}
