/*
 * Settings for one wave group; WaveManager spawns it once wave time exceeds waveStartDelay plus
 * spawnTimeIndex.
 */
using UnityEngine;

[System.Serializable]
public class WaveGroup
{
	public float spawnTimeIndex = 0.0f;
	public bool doWaitTillPreviousGroupFinished = false;
	public GameObject spawnPrefab;
	public EnemyDefinition spawnDefinition;
	public int numToSpawn;
	public EEntryType waveEntry = EEntryType.ALL_IN_ONE_RANDOM;
	public WaveEntryPoint[] potentialEntryPoints;
}
