using UnityEngine;

public class CrossJointObstacleScript : LevelObject {
	
	// Use this for initialization
	override public void Start () {
		base.Start();
	}
}
