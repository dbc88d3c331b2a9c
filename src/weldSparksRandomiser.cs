using UnityEngine;

public class weldSparksRandomiser : MonoBehaviour {
	ParticleSystem sparks;
	Light sparksLight;
	// Use this for initialization
	void Start () {
		sparks = transform.particleSystem;
		sparksLight = transform.light;
		
	sparksLight.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
		// Each frame has a 10% chance to play, otherwise the sparks stop. How often they burst
		// therefore depends on frame rate.
		if(Random.Range(0,100)<10)
		sparks.Play();
		else
		sparks.Stop();
	}
}
