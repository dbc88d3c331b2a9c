using UnityEngine;

/// <summary>
/// One prefab to put in the spawner's cache before a wave, and how many of it.
/// </summary>
public class PrepopulateCache {
	public GameObject objectToPrepopulate;
	public int numToPrepopulate;
	public EnemyDefinition enemyDefinition;
}
