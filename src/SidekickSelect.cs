/*
 * Provides a singleton that is found lazily by search, and switches off the lights under this
 * object when it starts.
 */
using UnityEngine;

public class SidekickSelect : MonoBehaviour {
	
	private static SidekickSelect _instance;
    // Entry point
    public static SidekickSelect Instance
	{
	  get
	  {
	    if(_instance == null)
	      _instance = FindObjectOfType(typeof(SidekickSelect)) as SidekickSelect;
	    return _instance;
	  }
	}
	
	void Start () {
		// Start overwrites any instance that the getter found earlier by search.
		_instance = this;
		// Only Lights that are active on this object or its children are returned and disabled.
		Light[] lights = gameObject.GetComponentsInChildren<Light>();
		foreach(Light light in lights)
		{
			light.enabled = false;
		}
	}
}
