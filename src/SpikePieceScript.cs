using UnityEngine;

public class SpikePieceScript : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnTriggerEnter(Collider otherCollider) {
		
		if (otherCollider.tag == "WaterParticle")
			otherCollider.GetComponent<WaterParticleScript>().Kill();
	}
}
