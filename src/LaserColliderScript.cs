/*
 * Kills water particles that touch the laser. A trigger contact kills them outright, while the
 * sensor callback kills them only while isActive is set. The sensor path also plays a sound and
 * emits a particle effect at the drop's position.
 */
using UnityEngine;

public class LaserColliderScript : MonoBehaviour
{
    private GameManagerScript gameManager;

    public Transform waterLaseredParticle;

    public bool isActive = true;


    void Awake()
    {
        // Needs an object tagged GameManager in the scene, or GetComponent is called on null.
        gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManagerScript>();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// This trigger path ignores isActive and plays no effect.
    /// </summary>
    private void OnTriggerEnter(Collider otherCollider)
    {
        if (otherCollider.tag == "WaterParticle")
        {
            //** KILL THE DROP **//
            otherCollider.GetComponent<WaterParticleScript>().Kill();
        }
    }

    private void OnSensor(GameObject otherObject)
    {
        if (otherObject.tag == "WaterParticle" && isActive)
        {
            // The sound is skipped when no SoundManager exists, but LaserParticleManager.instance
            // is used without such a check.
            if (SoundManager.instance != null)
            {
                SoundManager.instance.PlayLaseredWater();
            }

           
            LaserParticleManager.instance.EmitParticle(otherObject.transform.position);

            otherObject.GetComponent<WaterParticleScript>().Kill();
        }
    }

    private void OnSensorEnd(GameObject otherObject)
    {

    }

}
