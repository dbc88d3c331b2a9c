/*
 * Component holding a data string, mesh and animation import options.
 */
using UnityEngine;

public class PrefabLabData : MonoBehaviour {
	
	public string Data;
	public bool SkinnedMeshes;
	public PrefabLabObjectType Type = PrefabLabObjectType.Old;
	public bool ImportAnimationsAutomatically = true;
}
