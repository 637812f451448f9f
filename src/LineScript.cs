/*
 * Applies line-type physics to bodies touching this line. A booster pushes the touching rigidbody
 * along its own direction of travel for as long as contact lasts, and a bouncer gives a single
 * impulse when contact begins. Both callbacks read only the first contact point.
 */
using UnityEngine;

[System.Serializable]
public class LineType {
	public LineTypeName typeName;
	public Material visualMaterial;
	public PhysicMaterial physicMaterial;
	public int multiplier;
	public UILabel multiplierLabel;
}

public class LineScript : MonoBehaviour {
	
	public LineType lineType;
	
	void Start () {
		
	}
	
	void Update () {
		
	}
	
	void OnCollisionStay(Collision collisionInfo) {
		Rigidbody otherRigidbody = collisionInfo.contacts[0].otherCollider.rigidbody;
        
        if (lineType.typeName == LineTypeName.Booster) {
            otherRigidbody.AddForce(otherRigidbody.velocity.normalized * 70f - collisionInfo.contacts[0].normal * 20f);
        }
	}
    void OnCollisionEnter(Collision collisionInfo) {
        if (lineType.typeName == LineTypeName.Bouncer) {
            // Reverses the body's velocity, normalises it, reflects it about the contact normal
            // and applies the result as an impulse of strength 10.
            collisionInfo.contacts[0].otherCollider.rigidbody.AddForce(
                Vector3.Reflect(Vector3.Normalize(-collisionInfo.contacts[0].otherCollider.rigidbody.velocity),
            collisionInfo.contacts[0].normal
			)*10, ForceMode.Impulse);
	    }
    }
}
