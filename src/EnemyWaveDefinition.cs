using UnityEngine;

/// <summary>
/// What one wave holds: its enemies' difficulty, their summed health, and how that health is
/// split into sub waves and groups over the spawn duration. WaveSettings fills it from the level
/// data; fields the data leaves out keep these defaults.
/// </summary>
[System.Serializable]
public class EnemyWaveDefinition {
	public int waveDifficultyLevel = 1;
	public int waveHealthValue = 2000;
	public int waveSubWaves = 3;
	public int waveSubGroups = 2;
	public float waveSpawnDuration = 30.0f;
	[System.NonSerialized]
	public WaveSettings waveSetting;
}
