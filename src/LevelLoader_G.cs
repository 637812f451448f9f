/*
 * Builds a level in the running scene from a binary level asset. LoadLevel reads a two-byte
 * version number and passes the same BinaryReader to the matching loader. That loader reads, in a
 * fixed order, camera depth, line-drawing limits, star thresholds, a background name (version 102
 * only), custom meshes, and then a count-prefixed list of level objects. Each object record holds
 * an Int32 type code, a transform and fields for that type, and is spawned from the matching
 * prefab field. The stream carries no record lengths, so every read must match the writer's layout
 * exactly or all later reads shift.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public partial class LevelLoader_G : MonoBehaviour
{
	/// <summary>
	/// Type codes are stored as Int32 and cast straight back, so each member's value is its
	/// position in this list: MainBall is 0, JointObstacle is 5 and Water is 22. Inserting or
	/// reordering members would change how every existing level file decodes, so new types belong
	/// at the end.
	/// </summary>
	private enum ObjectTypes
	{
		MainBall,
		Star,
		Coin,
		Finish,
		StaticObstacle,
		JointObstacle,
		CrossJointObstacle,
		BouncerObstacle,
		Booster,
		Baloon,
		Laser, // Added in 101
		Portal, // Added in 101
		SquareFreeFall,
		SphereFreeFall,
		RectangleFreeFall,
		Spike, // Added in 101
		LiquidSpawner, // Added in 101
		ExplodingObject, // Added in 101
		MotoredJointObstacle, // Added in 101
		MotoredCrossJointObstacle, // Added in 101
		PreDrawnLine, // Added in 101
		BadBoy, // Added in 101
		Water // Added in 102
	}
	
	// Prefabs used while loading level
	public GameObject jointObstaclePrefab;
	public GameObject crossJointObstaclePrefab;
	public GameObject boosterPrefab;
	/// <summary>
	/// The laser prefab needs Laser_G_Script on its root and children named Point1 and Point2,
	/// because the laser branches look them up by name and write into them.
	/// </summary>
	public GameObject laserPrefab;
	/// <summary>
	/// The portal prefab needs Portal_G_Script on its root and children Point1 and Point2. For
	/// version 102 files, each of those children also needs a PortalPointScript and a LoopPath in
	/// its hierarchy.
	/// </summary>
	public GameObject portalPrefab;
	public GameObject spikePrefab;
	/// <summary>
	/// The liquid spawner prefab needs a LiquidSpawnerScript whose turnablePivot is assigned,
	/// because the loader writes that pivot's rotation.
	/// </summary>
	public GameObject liquidSpawnerPrefab;
	/// <summary>
	/// For version 102 files, the exploding object and bad boy prefabs each need a LoopPath
	/// somewhere in their hierarchy to receive the movement path nodes.
	/// </summary>
	public GameObject explodingObjectPrefab;
	public GameObject motoredJointObstaclePrefab;
	public GameObject motoredCrossJointObstaclePrefab;
	public GameObject preDrawnLinePrefab;
	public GameObject badBoyPrefab;
	public GameObject waterPrefab;

	/// <summary>
	/// Reads an Int16 version from the first two bytes and dispatches on it. A version other than
	/// 101 or 102 reads nothing further and leaves the scene unchanged. The string returned is
	/// empty on every path.
	/// </summary>
	public string LoadLevel(TextAsset levelInfo)
	{
		// BinaryReader reads numbers little-endian and strings as length-prefixed UTF-8, so the
		// writer must use the same conventions.
		BinaryReader binaryReader = new BinaryReader(new MemoryStream(levelInfo.bytes));
		short packageVersion = binaryReader.ReadInt16();
		
		// Both loaders share this reader, so its position after the version header is where each
		// loader starts.
		if (packageVersion == 101) 
		{
			LoadFile_v101(binaryReader);	
		}
		else if (packageVersion == 102)
		{
			LoadFile_v102(binaryReader);	
		}

		// Closing the reader also closes the MemoryStream under it, which is why neither loader
		// closes anything itself.
		binaryReader.Close();
		
		return string.Empty;
	}

	/// <summary>
	/// Version 102 layout. It differs from 101 in three places: a background name after the star
	/// limits, path and movement data on portals, exploding objects and bad boys, and a Water
	/// object type. All other records are read exactly as in LoadFile_v101, so a layout change to a
	/// shared type must be made in both methods.
	/// </summary>
	private void LoadFile_v102(BinaryReader binaryReader)
	{
		// Camera
		Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, binaryReader.ReadSingle());

		// The LineDrawer is taken from the game manager singleton's object, so
		// GameManagerScript.instance must already be set when loading runs.
		LineDrawer lineDrawer = GameManagerScript.instance.GetComponent<LineDrawer>();

		// Line
		lineDrawer.lineDrawLimit = binaryReader.ReadInt32();
		// Clearing first makes the file's list replace any earlier entries instead of adding to
		// them.
		lineDrawer.allowedLineTypeIndexes.Clear();
		// The list is stored as a count followed by that many Int32 indexes; for example, a count
		// of 2 followed by 0 and 3 yields the list [0, 3].
		int allowedLineTypeCount = binaryReader.ReadInt32();
		for (int i = 0; i < allowedLineTypeCount; i++)
		{
			lineDrawer.allowedLineTypeIndexes.Add(binaryReader.ReadInt32());
		}
		
		// Star
		GameManagerScript gms = FindObjectOfType(typeof(GameManagerScript)) as GameManagerScript;
		// The two-star limit is read before the three-star limit, matching the writer's order.
		gms.twoStarLimit = binaryReader.ReadInt32();
		gms.threeStarLimit = binaryReader.ReadInt32();

		// Background
		GameBackgroundScript gbs = FindObjectOfType(typeof(GameBackgroundScript)) as GameBackgroundScript;
		// This string exists only in version 102; it sits between the star limits and the mesh
		// count, so LoadFile_v101 must not read it.
		gbs.ChangeBackground(binaryReader.ReadString());

		// Meshes
		MeshCreator mc = FindObjectOfType(typeof(MeshCreator)) as MeshCreator;
		// Each mesh record is a name string, a point count and then that many x, y, z floats. For
		// example, a count of 3 takes 36 bytes of coordinates.
		int meshCreationCount = binaryReader.ReadInt32();
		for (int i = 0; i < meshCreationCount; i++)
		{
			string name = binaryReader.ReadString();
			List<Vector3> positions = new List<Vector3>();
			int positionCount = binaryReader.ReadInt32();
			for (int j = 0; j < positionCount; j++)
			{
				float x = binaryReader.ReadSingle();
				float y = binaryReader.ReadSingle();
				float z = binaryReader.ReadSingle();
				positions.Add(new Vector3(x,y,z));
			}
			// Points are gathered into a new list per mesh before the call, so each mesh gets only
			// its own points.
			mc.CreateMesh(name, positions);
		}
		
		// GameObject.Find returns null when no object has this name, and reading transform from
		// null throws, so GAME_PANEL must exist in the scene before loading.
		Transform gamePanelTransform = GameObject.Find("GAME_PANEL").transform;
	
		// Level Objects
		int levelObjectCount = binaryReader.ReadInt32();
		// These three values are shared by every object in the loop. They are passed by ref to
		// BinaryReadAndReturnTransform, and whatever that call leaves in them is what the prefab
		// is instantiated with.
		Vector3 position = Vector3.zero;
		Quaternion rotation = Quaternion.identity;
		Vector3 scale = Vector3.one;
		for (int i = 0; i < levelObjectCount; i++)
		{
			// The cast has no range check. For example, a stored 5 becomes JointObstacle. A type
			// with no branch below, such as Star or Coin, reads nothing more, so the next Int32 is
			// taken as the following record's type code.
			ObjectTypes objectType = (ObjectTypes)binaryReader.ReadInt32();

			if (objectType == ObjectTypes.JointObstacle)
			{
				BinaryReadAndReturnTransform(binaryReader, ref position, ref rotation, ref scale);
				GameObject jointObstacle = Object.Instantiate(jointObstaclePrefab, position, rotation) as GameObject;
				jointObstacle.transform.localScale = scale;
				// Assigning transform.parent keeps the world position, rotation and scale just
				// set, so the object stays where the file placed it inside GAME_PANEL.
				jointObstacle.transform.parent = gamePanelTransform;
			}
			else if (objectType == ObjectTypes.CrossJointObstacle)
			{
				BinaryReadAndReturnTransform(binaryReader, ref position, ref rotation, ref scale);
				GameObject crossJointObstacle = Object.Instantiate(crossJointObstaclePrefab, position, rotation) as GameObject;
				crossJointObstacle.transform.localScale = scale;
				crossJointObstacle.transform.parent = gamePanelTransform;
			}
			else if (objectType == ObjectTypes.Booster)
			{
				BinaryReadAndReturnTransform(binaryReader, ref position, ref rotation, ref scale);
				GameObject booster = Object.Instantiate(boosterPrefab, position, rotation) as GameObject;
				booster.transform.localScale = scale;
				booster.transform.parent = gamePanelTransform;
				BoosterScript boosterScript = booster.GetComponent<BoosterScript>();
				// A booster record adds one float after its transform.
				boosterScript.maxForce = binaryReader.ReadSingle();
			}
			else if (objectType == ObjectTypes.Laser)
			{
				BinaryReadAndReturnTransform(binaryReader, ref position, ref rotation, ref scale);
				GameObject laser = GameObject.Instantiate(laserPrefab, position, rotation) as GameObject;
				laser.transform.localScale = scale;
				laser.transform.parent = gamePanelTransform;
				// The children are found by name on the fresh instance, so each laser gets its own
				// endpoints.
				Transform point1 = laser.transform.FindChild("Point1");
				Transform point2 = laser.transform.FindChild("Point2");
				// Each endpoint takes nine floats for local position, Euler rotation and scale,
				// read relative to the laser. Point1 comes before Point2.
				BinaryReadTransform(binaryReader, point1);
				BinaryReadTransform(binaryReader, point2);
				Laser_G_Script laserScript = laser.GetComponent<Laser_G_Script>();
				// Next come three timing floats, two distance pairs and two speeds, nine floats in
				// all. With the two endpoint transforms, a laser adds 108 bytes after its own
				// transform.
				laserScript.delayTime = binaryReader.ReadSingle();
				laserScript.onTime = binaryReader.ReadSingle();
				laserScript.offTime = binaryReader.ReadSingle();
				float point1DistX = binaryReader.ReadSingle();
				float point1DistY =  binaryReader.ReadSingle();
				laserScript.point1Dist = new Vector2(point1DistX, point1DistY);
				float point2DistX = binaryReader.ReadSingle();
				float point2DistY = binaryReader.ReadSingle();
				laserScript.point2Dist = new Vector2(point2DistX, point2DistY);
				laserScript.point1Speed = binaryReader.ReadSingle();
				laserScript.point2Speed = binaryReader.ReadSingle();
			}
			else if (objectType == ObjectTypes.Portal)
			{
				BinaryReadAndReturnTransform(binaryReader, ref position, ref rotation, ref scale);
				GameObject portal = GameObject.Instantiate(portalPrefab, position, rotation) as GameObject;
				portal.transform.localScale = scale;
				portal.transform.parent = gamePanelTransform;
				Transform point1Transform = portal.transform.FindChild("Point1");
				Transform point2Transform = portal.transform.FindChild("Point2");
				// Components are fetched before the endpoint transforms are read, which is
				// harmless because BinaryReadTransform writes only local position, rotation and
				// scale.
				PortalPointScript point1PathScript = point1Transform.GetComponent<PortalPointScript>();
				PortalPointScript point2PathScript = point2Transform.GetComponent<PortalPointScript>();
				LoopPath point1PathLine = point1Transform.GetComponentInChildren<LoopPath>();
				LoopPath point2PathLine = point2Transform.GetComponentInChildren<LoopPath>();
				BinaryReadTransform(binaryReader, point1Transform);
				BinaryReadTransform(binaryReader, point2Transform);
				// Version 101 portal records end after this visual style. The two point blocks
				// that follow exist only in version 102.
				portal.GetComponent<Portal_G_Script>().visualStyle = (Portal_G_Script.VisualStyle)binaryReader.ReadInt32();
				// Each point block holds three Int32 enum values, four floats for timing and
				// circle shape, a line style, a node count and then that many x, y, z nodes.
				// Point1's block is read completely before Point2's.
				point1PathScript.moveMode = (PortalPointScript.MoveMode)binaryReader.ReadInt32();
				point1PathScript.moveDirection = (PortalPointScript.MoveDirection)binaryReader.ReadInt32();
				point1PathScript.moveAnimMode = (PortalPointScript.MoveAnimMode)binaryReader.ReadInt32();
				point1PathScript.moveCompleteTime = binaryReader.ReadSingle();
				point1PathScript.circleMoveWidth = binaryReader.ReadSingle();
				point1PathScript.circleMoveHeight = binaryReader.ReadSingle();
				point1PathScript.circleStartAngle = binaryReader.ReadSingle();
				point1PathLine.lineStyle = (LoopPath.LineStyle)binaryReader.ReadInt32();
				int point1NodeCount = binaryReader.ReadInt32();
				// Clearing first drops any nodes authored on the prefab, so the path contains only
				// the file's nodes.
				point1PathLine.nodes.Clear();
				for (int j = 0; j < point1NodeCount; j++)
				{
					float x = binaryReader.ReadSingle();
					float y = binaryReader.ReadSingle();
					float z = binaryReader.ReadSingle();	
					point1PathLine.nodes.Add(new Vector3(x,y,z));
				}
				point2PathScript.moveMode = (PortalPointScript.MoveMode)binaryReader.ReadInt32();
				point2PathScript.moveDirection = (PortalPointScript.MoveDirection)binaryReader.ReadInt32();
				point2PathScript.moveAnimMode = (PortalPointScript.MoveAnimMode)binaryReader.ReadInt32();
				point2PathScript.moveCompleteTime = binaryReader.ReadSingle();
				point2PathScript.circleMoveWidth = binaryReader.ReadSingle();
				point2PathScript.circleMoveHeight = binaryReader.ReadSingle();
				point2PathScript.circleStartAngle = binaryReader.ReadSingle();
				point2PathLine.lineStyle = (LoopPath.LineStyle)binaryReader.ReadInt32();
				int point2NodeCount = binaryReader.ReadInt32();
				point2PathLine.nodes.Clear();
				for (int j = 0; j < point2NodeCount; j++)
				{
					float x = binaryReader.ReadSingle();
					float y = binaryReader.ReadSingle();
					float z = binaryReader.ReadSingle();	
					point2PathLine.nodes.Add(new Vector3(x,y,z));
				}
			}
			else if (objectType == ObjectTypes.Spike)
			{
				BinaryReadAndReturnTransform(binaryReader, ref position, ref rotation, ref scale);
				GameObject spike = Object.Instantiate(spikePrefab, position, rotation) as GameObject;
				spike.transform.localScale = scale;
				spike.transform.parent = gamePanelTransform;
				SpikeScript_G spikeScript = spike.GetComponent<SpikeScript_G>();
				// A spike record holds an Int32 piece count, a two-float move distance, a move
				// speed, an Int32 turn direction and a turn speed, in that order.
				spikeScript.spikePieceCount = binaryReader.ReadInt32();
				float moveDistX = binaryReader.ReadSingle();
				float moveDistY = binaryReader.ReadSingle();
				spikeScript.moveDist = new Vector2(moveDistX, moveDistY);
				spikeScript.moveSpeed = binaryReader.ReadSingle();
				spikeScript.turnDirection = (SpikeScript_G.TurnDirection)binaryReader.ReadInt32();
				spikeScript.turnSpeed = binaryReader.ReadSingle();
			}
			else if (objectType == ObjectTypes.LiquidSpawner)
			{
				BinaryReadAndReturnTransform(binaryReader, ref position, ref rotation, ref scale);
				// This branch does not reparent the spawner under GAME_PANEL, so it stays where
				// Instantiate puts it.
				GameObject liquidSpawner = GameObject.Instantiate(liquidSpawnerPrefab, position, rotation) as GameObject;
				liquidSpawner.transform.localScale = scale;
				LiquidSpawnerScript liquidSpawnerScript = liquidSpawner.GetComponent<LiquidSpawnerScript>();
				// The capacity is an Int32, unlike the float fields of most other types.
				liquidSpawnerScript.startingWaterCapacity = binaryReader.ReadInt32();
				// The single float becomes the pivot's z angle in degrees, in world space; x and y
				// are set to zero.
				liquidSpawnerScript.turnablePivot.eulerAngles = new Vector3(0, 0, binaryReader.ReadSingle());
			}
			else if (objectType == ObjectTypes.ExplodingObject)
			{
				BinaryReadAndReturnTransform(binaryReader, ref position, ref rotation, ref scale);
				GameObject explodingObject = GameObject.Instantiate(explodingObjectPrefab, position, rotation) as GameObject;
				explodingObject.transform.localScale = scale;
				explodingObject.transform.parent = gamePanelTransform;
				ExplodingObjectScript_G explodingObjectScript = explodingObject.GetComponent<ExplodingObjectScript_G>();
				// The two Int32 counts come first. In version 102 they are followed by the same
				// movement and path block layout used for each portal point.
				explodingObjectScript.totalParticleToSuck = binaryReader.ReadInt32();
				explodingObjectScript.startingWater = binaryReader.ReadInt32();
				// GetComponentInChildren also checks the object itself and returns the first
				// LoopPath found, so the prefab should hold only one.
				LoopPath line = explodingObject.transform.GetComponentInChildren<LoopPath>();
				explodingObjectScript.moveMode = (ExplodingObjectScript_G.MoveMode)binaryReader.ReadInt32();
				explodingObjectScript.moveDirection = (ExplodingObjectScript_G.MoveDirection)binaryReader.ReadInt32();
				explodingObjectScript.moveAnimMode = (ExplodingObjectScript_G.MoveAnimMode)binaryReader.ReadInt32();
				explodingObjectScript.moveCompleteTime = binaryReader.ReadSingle();
				explodingObjectScript.circleMoveWidth = binaryReader.ReadSingle();
				explodingObjectScript.circleMoveHeight = binaryReader.ReadSingle();
				explodingObjectScript.circleStartAngle = binaryReader.ReadSingle();
				line.lineStyle = (LoopPath.LineStyle)binaryReader.ReadInt32();
				int nodeCount = binaryReader.ReadInt32();
				line.nodes.Clear();
				for (int j = 0; j < nodeCount; j++)
				{
					float x = binaryReader.ReadSingle();
					float y = binaryReader.ReadSingle();
					float z = binaryReader.ReadSingle();
					line.nodes.Add(new Vector3(x,y,z));
				}
			}
			else if (objectType == ObjectTypes.MotoredJointObstacle)
			{
				BinaryReadAndReturnTransform(binaryReader, ref position, ref rotation, ref scale);
				GameObject joint = Object.Instantiate(motoredJointObstaclePrefab, position, rotation) as GameObject;
				joint.transform.localScale = scale;
				joint.transform.parent = gamePanelTransform;
				MotoredJointObstacleScript jointScript = joint.GetComponent<MotoredJointObstacleScript>();
				// A motored joint record adds a single speed float, and the cross variant reads
				// the same layout.
				jointScript.speed = binaryReader.ReadSingle();
			}
			else if (objectType == ObjectTypes.MotoredCrossJointObstacle)
			{
				BinaryReadAndReturnTransform(binaryReader, ref position, ref rotation, ref scale);
				GameObject joint = Object.Instantiate(motoredCrossJointObstaclePrefab, position, rotation) as GameObject;
				joint.transform.localScale = scale;
				joint.transform.parent = gamePanelTransform;
				MotoredCrossJointObstacleScript jointScript = joint.GetComponent<MotoredCrossJointObstacleScript>();
				jointScript.speed = binaryReader.ReadSingle();
			}
			else if (objectType == ObjectTypes.PreDrawnLine)
			{
				BinaryReadAndReturnTransform(binaryReader, ref position, ref rotation, ref scale);
				GameObject preDrawnLine = GameObject.Instantiate(preDrawnLinePrefab, position, rotation) as GameObject;
				preDrawnLine.transform.localScale = scale;
				preDrawnLine.transform.parent = gamePanelTransform;
				PreDrawnLineScript preDrawnLineScript = preDrawnLine.GetComponent<PreDrawnLineScript>();
				// The prefab's own nodes are cleared before reading, so the drawn line follows the
				// file's points only.
				preDrawnLineScript.nodes.Clear();
				// A node count of 0 leaves the line with no points and reads no further bytes for
				// this record.
				int nodeCount = binaryReader.ReadInt32();
				for (int j = 0; j < nodeCount; j++)
				{
					float x = binaryReader.ReadSingle();
					float y = binaryReader.ReadSingle();
					float z = binaryReader.ReadSingle();
					preDrawnLineScript.nodes.Add(new Vector3(x,y,z));
				}
			}
			else if (objectType == ObjectTypes.BadBoy)
			{
				BinaryReadAndReturnTransform(binaryReader, ref position, ref rotation, ref scale);
				GameObject badBoy = GameObject.Instantiate(badBoyPrefab, position, rotation) as GameObject;
				badBoy.transform.localScale = scale;
				badBoy.transform.parent = gamePanelTransform;
				BadBoyScript_G badBoyScript = badBoy.GetComponent<BadBoyScript_G>();
				// Bad boy records match exploding object records field for field, down to the path
				// block.
				badBoyScript.totalParticleToSuck = binaryReader.ReadInt32();
				badBoyScript.startingWater = binaryReader.ReadInt32();
				LoopPath line = badBoy.transform.GetComponentInChildren<LoopPath>();
				badBoyScript.moveMode = (BadBoyScript_G.MoveMode)binaryReader.ReadInt32();
				badBoyScript.moveDirection = (BadBoyScript_G.MoveDirection)binaryReader.ReadInt32();
				badBoyScript.moveAnimMode = (BadBoyScript_G.MoveAnimMode)binaryReader.ReadInt32();
				badBoyScript.moveCompleteTime = binaryReader.ReadSingle();
				badBoyScript.circleMoveWidth = binaryReader.ReadSingle();
				badBoyScript.circleMoveHeight = binaryReader.ReadSingle();
				badBoyScript.circleStartAngle = binaryReader.ReadSingle();
				line.lineStyle = (LoopPath.LineStyle)binaryReader.ReadInt32();
				int nodeCount = binaryReader.ReadInt32();
				line.nodes.Clear();
				for (int j = 0; j < nodeCount; j++)
				{
					float x = binaryReader.ReadSingle();
					float y = binaryReader.ReadSingle();
					float z = binaryReader.ReadSingle();
					line.nodes.Add(new Vector3(x,y,z));
				}
			}
			else if (objectType == ObjectTypes.Water)
			{
				// Water records hold only a transform. This branch does not reparent under
				// GAME_PANEL, and version 101 has no Water branch at all.
				BinaryReadAndReturnTransform(binaryReader, ref position, ref rotation, ref scale);
				GameObject water = GameObject.Instantiate(waterPrefab, position, rotation) as GameObject;
				water.transform.localScale = scale;
			}
		}
	}

	/// <summary>
	/// Version 101 layout. It has no background string, and its portal, exploding object and bad
	/// boy records stop before any movement or path data. A version 101 file therefore keeps
	/// whatever movement settings and path nodes the prefabs carry.
	/// </summary>
	private void LoadFile_v101(BinaryReader binaryReader)
	{
		// Camera
		Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, binaryReader.ReadSingle());
		
		LineDrawer lineDrawer = GameManagerScript.instance.GetComponent<LineDrawer>();

		// Line
		lineDrawer.lineDrawLimit = binaryReader.ReadInt32();
		lineDrawer.allowedLineTypeIndexes.Clear();
		int allowedLineTypeCount = binaryReader.ReadInt32();
		for (int i = 0; i < allowedLineTypeCount; i++)
		{
			lineDrawer.allowedLineTypeIndexes.Add(binaryReader.ReadInt32());
		}
	
		// Star
		GameManagerScript gms = FindObjectOfType(typeof(GameManagerScript)) as GameManagerScript;
		gms.twoStarLimit = binaryReader.ReadInt32();
		gms.threeStarLimit = binaryReader.ReadInt32();

		// Meshes
		MeshCreator mc = FindObjectOfType(typeof(MeshCreator)) as MeshCreator;
		// Without the background string, the mesh count follows the three-star limit directly.
		int meshCreationCount = binaryReader.ReadInt32();
		for (int i = 0; i < meshCreationCount; i++)
		{
			string name = binaryReader.ReadString();
			List<Vector3> positions = new List<Vector3>();
			int positionCount = binaryReader.ReadInt32();
			for (int j = 0; j < positionCount; j++)
			{
				float x = binaryReader.ReadSingle();
				float y = binaryReader.ReadSingle();
				float z = binaryReader.ReadSingle();
				positions.Add(new Vector3(x,y,z));
			}
			mc.CreateMesh(name, positions);
		}
		
		// GAME_PANEL must exist here too, or reading transform throws before any level object is
		// read.
		Transform gamePanelTransform = GameObject.Find("GAME_PANEL").transform;
	
		// Level Objects
		int levelObjectCount = binaryReader.ReadInt32();
		Vector3 position = Vector3.zero;
		Quaternion rotation = Quaternion.identity;
		Vector3 scale = Vector3.one;
		for (int i = 0; i < levelObjectCount; i++)
		{
			// A type code without a branch here, including Water, reads no further bytes.
			ObjectTypes objectType = (ObjectTypes)binaryReader.ReadInt32();
		
			if (objectType == ObjectTypes.JointObstacle)
			{
				BinaryReadAndReturnTransform(binaryReader, ref position, ref rotation, ref scale);
				GameObject jointObstacle = Object.Instantiate(jointObstaclePrefab, position, rotation) as GameObject;
				jointObstacle.transform.localScale = scale;
				jointObstacle.transform.parent = gamePanelTransform;
			}
			else if (objectType == ObjectTypes.CrossJointObstacle)
			{
				BinaryReadAndReturnTransform(binaryReader, ref position, ref rotation, ref scale);
				GameObject crossJointObstacle = Object.Instantiate(crossJointObstaclePrefab, position, rotation) as GameObject;
				crossJointObstacle.transform.localScale = scale;
				crossJointObstacle.transform.parent = gamePanelTransform;
			}
			else if (objectType == ObjectTypes.Booster)
			{
				BinaryReadAndReturnTransform(binaryReader, ref position, ref rotation, ref scale);
				GameObject booster = Object.Instantiate(boosterPrefab, position, rotation) as GameObject;
				booster.transform.localScale = scale;
				booster.transform.parent = gamePanelTransform;
				BoosterScript boosterScript = booster.GetComponent<BoosterScript>();
				boosterScript.maxForce = binaryReader.ReadSingle();
			}
			else if (objectType == ObjectTypes.Laser)
			{
				BinaryReadAndReturnTransform(binaryReader, ref position, ref rotation, ref scale);
				GameObject laser = GameObject.Instantiate(laserPrefab, position, rotation) as GameObject;
				laser.transform.localScale = scale;
				laser.transform.parent = gamePanelTransform;
				Transform point1 = laser.transform.FindChild("Point1");
				Transform point2 = laser.transform.FindChild("Point2");
				BinaryReadTransform(binaryReader, point1);
				BinaryReadTransform(binaryReader, point2);
				Laser_G_Script laserScript = laser.GetComponent<Laser_G_Script>();
				laserScript.delayTime = binaryReader.ReadSingle();
				laserScript.onTime = binaryReader.ReadSingle();
				laserScript.offTime = binaryReader.ReadSingle();
				float point1DistX = binaryReader.ReadSingle();
				float point1DistY =  binaryReader.ReadSingle();
				laserScript.point1Dist = new Vector2(point1DistX, point1DistY);
				float point2DistX = binaryReader.ReadSingle();
				float point2DistY = binaryReader.ReadSingle();
				laserScript.point2Dist = new Vector2(point2DistX, point2DistY);
				laserScript.point1Speed = binaryReader.ReadSingle();
				laserScript.point2Speed = binaryReader.ReadSingle();
			}
			else if (objectType == ObjectTypes.Portal)
			{
				BinaryReadAndReturnTransform(binaryReader, ref position, ref rotation, ref scale);
				GameObject portal = GameObject.Instantiate(portalPrefab, position, rotation) as GameObject;
				portal.transform.localScale = scale;
				portal.transform.parent = gamePanelTransform;
				Transform point1 = portal.transform.FindChild("Point1");
				Transform point2 = portal.transform.FindChild("Point2");
				BinaryReadTransform(binaryReader, point1);
				BinaryReadTransform(binaryReader, point2);
				// In version 101 a portal record ends after this value, and the next Int32 is the
				// following object's type code.
				portal.GetComponent<Portal_G_Script>().visualStyle = (Portal_G_Script.VisualStyle)binaryReader.ReadInt32();
			}
			else if (objectType == ObjectTypes.Spike)
			{
				BinaryReadAndReturnTransform(binaryReader, ref position, ref rotation, ref scale);
				GameObject spike = Object.Instantiate(spikePrefab, position, rotation) as GameObject;
				spike.transform.localScale = scale;
				spike.transform.parent = gamePanelTransform;
				SpikeScript_G spikeScript = spike.GetComponent<SpikeScript_G>();
				spikeScript.spikePieceCount = binaryReader.ReadInt32();
				float moveDistX = binaryReader.ReadSingle();
				float moveDistY = binaryReader.ReadSingle();
				spikeScript.moveDist = new Vector2(moveDistX, moveDistY);
				spikeScript.moveSpeed = binaryReader.ReadSingle();
				spikeScript.turnDirection = (SpikeScript_G.TurnDirection)binaryReader.ReadInt32();
				spikeScript.turnSpeed = binaryReader.ReadSingle();
			}
			else if (objectType == ObjectTypes.LiquidSpawner)
			{
				BinaryReadAndReturnTransform(binaryReader, ref position, ref rotation, ref scale);
				GameObject liquidSpawner = GameObject.Instantiate(liquidSpawnerPrefab, position, rotation) as GameObject;
				liquidSpawner.transform.localScale = scale;
				LiquidSpawnerScript liquidSpawnerScript = liquidSpawner.GetComponent<LiquidSpawnerScript>();
				liquidSpawnerScript.startingWaterCapacity = binaryReader.ReadInt32();
				liquidSpawnerScript.turnablePivot.eulerAngles = new Vector3(0, 0, binaryReader.ReadSingle());
			}
			else if (objectType == ObjectTypes.ExplodingObject)
			{
				BinaryReadAndReturnTransform(binaryReader, ref position, ref rotation, ref scale);
				GameObject explodingObject = GameObject.Instantiate(explodingObjectPrefab, position, rotation) as GameObject;
				explodingObject.transform.localScale = scale;
				explodingObject.transform.parent = gamePanelTransform;
				ExplodingObjectScript_G explodingObjectScript = explodingObject.GetComponent<ExplodingObjectScript_G>();
				explodingObjectScript.totalParticleToSuck = binaryReader.ReadInt32();
				// Exploding object records end after these two Int32 values in this version.
				explodingObjectScript.startingWater = binaryReader.ReadInt32();
			}
			else if (objectType == ObjectTypes.MotoredJointObstacle)
			{
				BinaryReadAndReturnTransform(binaryReader, ref position, ref rotation, ref scale);
				GameObject joint = Object.Instantiate(motoredJointObstaclePrefab, position, rotation) as GameObject;
				joint.transform.localScale = scale;
				joint.transform.parent = gamePanelTransform;
				MotoredJointObstacleScript jointScript = joint.GetComponent<MotoredJointObstacleScript>();
				jointScript.speed = binaryReader.ReadSingle();
			}
			else if (objectType == ObjectTypes.MotoredCrossJointObstacle)
			{
				BinaryReadAndReturnTransform(binaryReader, ref position, ref rotation, ref scale);
				GameObject joint = Object.Instantiate(motoredCrossJointObstaclePrefab, position, rotation) as GameObject;
				joint.transform.localScale = scale;
				joint.transform.parent = gamePanelTransform;
				MotoredCrossJointObstacleScript jointScript = joint.GetComponent<MotoredCrossJointObstacleScript>();
				jointScript.speed = binaryReader.ReadSingle();
			}
			else if (objectType == ObjectTypes.PreDrawnLine)
			{
				BinaryReadAndReturnTransform(binaryReader, ref position, ref rotation, ref scale);
				GameObject preDrawnLine = GameObject.Instantiate(preDrawnLinePrefab, position, rotation) as GameObject;
				preDrawnLine.transform.localScale = scale;
				preDrawnLine.transform.parent = gamePanelTransform;
				PreDrawnLineScript preDrawnLineScript = preDrawnLine.GetComponent<PreDrawnLineScript>();
				preDrawnLineScript.nodes.Clear();
				int nodeCount = binaryReader.ReadInt32();
				for (int j = 0; j < nodeCount; j++)
				{
					float x = binaryReader.ReadSingle();
					float y = binaryReader.ReadSingle();
					float z = binaryReader.ReadSingle();
					preDrawnLineScript.nodes.Add(new Vector3(x,y,z));
				}
			}
			else if (objectType == ObjectTypes.BadBoy)
			{
				BinaryReadAndReturnTransform(binaryReader, ref position, ref rotation, ref scale);
				GameObject badBoy = GameObject.Instantiate(badBoyPrefab, position, rotation) as GameObject;
				badBoy.transform.localScale = scale;
				badBoy.transform.parent = gamePanelTransform;
				BadBoyScript_G badBoyScript = badBoy.GetComponent<BadBoyScript_G>();
				badBoyScript.totalParticleToSuck = binaryReader.ReadInt32();
				// Bad boy records likewise end after their two Int32 counts.
				badBoyScript.startingWater = binaryReader.ReadInt32();
			}
		}
	}

	/// <summary>
	/// Reads nine floats into the given transform's local position, rotation and scale, in that
	/// order, for 36 bytes in all. Because the values are local, they are relative to the parent
	/// the caller has already placed.
	/// </summary>
	private void BinaryReadTransform(BinaryReader binaryReader, Transform transform)
	{
		float px = binaryReader.ReadSingle();
		float py = binaryReader.ReadSingle();
		float pz = binaryReader.ReadSingle();
		transform.localPosition = new Vector3(px, py, pz);
		float rx = binaryReader.ReadSingle();
		float ry = binaryReader.ReadSingle();
		float rz = binaryReader.ReadSingle();
		// The three floats are Euler angles in degrees. Unity applies them as z, then x, then y,
		// so (0, 0, 90) is a quarter turn about z.
		transform.localRotation = Quaternion.Euler(rx, ry, rz);
		float sx = binaryReader.ReadSingle();
		float sy = binaryReader.ReadSingle();
		float sz = binaryReader.ReadSingle();
		// Scale is written last and replaces the prefab child's scale completely, including any
		// scale of 0.
		transform.localScale = new Vector3(sx, sy, sz);
	}
}
