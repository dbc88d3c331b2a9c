/*
 * Loops forever from Start: waits a random whole number of seconds from 1 to 4, then on about half
 * of the passes plays the sparks and the animation and lights the light for half a second before
 * stopping the sparks and the light.
 */
using UnityEngine;
using System.Collections;

public class pylonSparksRandomiser : MonoBehaviour {
	
	public ParticleSystem sparks;
	public GameObject animObject;
	 
	Light sparksLight;
	
	// Use this for initialization
	void Start () {
	sparksLight = transform.light;
	StartCoroutine(RandomFlickerCR());
	}
	
	IEnumerator RandomFlickerCR()
	{
		while(true)
		{
		yield return new WaitForSeconds(Random.Range(1, 5));
	if(Random.Range(0,1000)<500)
		{
		sparks.Play();
		animObject.animation.Play();
		
		if(sparksLight != null)
			sparksLight.enabled = true;
		
	yield return new WaitForSeconds(.5f);
	
	sparks.Stop();
	if(sparksLight != null)
			sparksLight.enabled = false;
		}
	}
}
	// Update is called once per frame
	void Update () {
		
	}
}
