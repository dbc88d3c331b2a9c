/*
 * Wraps one wave's neuron, resolving difficulty, summed enemy health, unlock progress and
 * completion value with defaults. It fills an EnemyWaveDefinition from these plus the optional
 * spawn duration, sub-wave and group counts. Its power estimates average the health and power of
 * the enemies EnemyManager returns for the wave's difficulty, then scale them by summed health and
 * spawn duration.
 */
using UnityEngine;
using DeepThought;
using System.Collections.Generic;

public class WaveSettings {
	private const string DIFFICULTY_NEURON_NAME 	= "difficulty";
	private const string SUM_HEALTH_NEURON_NAME 	= "enemySumHealth";
	private const string UNLOCKED_AT_NEURON_NAME	= "unlockedAtProgress";
	private const string COMPLETION_VALUE			= "completionValue";
	
	public 	Neuron 	waveSettingsNeuron;
	private	Neuron	difficultyNeuron;
	private	Neuron	sumHealthNeuron;
	private	Neuron	unlockedAtProgressNeuron;
	private	Neuron	completionValueNeuron;
	/// <summary>
	/// -1 marks the power level as not yet computed; any value at or below zero is recomputed on
	/// each read.
	/// </summary>
	private float   _powerLevel = -1.0f;
	private EnemyWaveDefinition waveDefinition;
	
	public WaveSettings( Neuron waveSettingsNeuron ) {
		this.waveSettingsNeuron = waveSettingsNeuron;
		difficultyNeuron = waveSettingsNeuron.VerifyProperty( DIFFICULTY_NEURON_NAME, "1" );
		sumHealthNeuron = waveSettingsNeuron.VerifyProperty( SUM_HEALTH_NEURON_NAME, "2000" );
		unlockedAtProgressNeuron = waveSettingsNeuron.VerifyProperty( UNLOCKED_AT_NEURON_NAME, "0.0" );
		completionValueNeuron = waveSettingsNeuron.VerifyProperty( COMPLETION_VALUE, "1" );
		
		// Implant with the definiton
		waveDefinition = new EnemyWaveDefinition();
		// The definition gets copies of difficulty and health taken now, so later setter calls on
		// this object do not update it.
		waveDefinition.waveDifficultyLevel = (int)difficultyNeuron.Number;
		waveDefinition.waveHealthValue = (int)sumHealthNeuron.Number;
		waveDefinition.waveSetting = this;
		Neuron waveSpawnDurationNeuron = waveSettingsNeuron.tryGetNeuron("waveSpawnDuration");
		// An absent optional neuron leaves the definition's own default in place.
		if(waveSpawnDurationNeuron != null)  {
			waveDefinition.waveSpawnDuration = waveSpawnDurationNeuron.Number;
		}
		Neuron subWaveNeuron = waveSettingsNeuron.tryGetNeuron("waveSubWaves");
		if(subWaveNeuron != null)  {
			waveDefinition.waveSubWaves = (int)subWaveNeuron.Number;
		}
		Neuron groupNeuron = waveSettingsNeuron.tryGetNeuron("waveGroups");
		if(groupNeuron != null)  {
			waveDefinition.waveSubGroups = (int)groupNeuron.Number;
		}
	}
	
	public EnemyWaveDefinition getWaveDefinition() {
		return waveDefinition;
	}
	
	public float powerLevel {
		get {
			
			if (_powerLevel > 0.0f) {
				return _powerLevel;
			}
			
			List<EnemyDefinition> enemyDefinitions = EnemyManager.Instance.getEnemiesRelativeToLevel(difficulty);
			float totalHealth = 0.0f;
			float powerLevel = 0.0f;
			
			foreach (EnemyDefinition def in enemyDefinitions) {
				totalHealth += def.health;
				powerLevel += def.powerLevel;
			}
			totalHealth /= enemyDefinitions.Count;
			powerLevel /= enemyDefinitions.Count;
			
			// Average power times the enemy count implied by summed health, then scaled by
			// duration over 60 and halved. For example, sumHealth 2000, average health 100 and
			// average power 2 give 40; a spawn duration of 120 gives 2, so the result is 40 times
			// 2 times 0.5, which is 40.
			float numberofEnemies = sumHealth / totalHealth * powerLevel;
			float waveDuration = waveDefinition.waveSpawnDuration / 60.0f;
			
			_powerLevel = numberofEnemies * waveDuration * 0.5f;
		
			return _powerLevel;
		}
		set {
			_powerLevel = value;
		}
	}
	
	/// <summary>
	/// Same estimate, but it uses each enemy's per-level power at index level-1, so level is
	/// 1-based, and it skips the halving; a cached powerLevel above zero is returned instead.
	/// </summary>
	public float getPowerLevelForLevel(int level) {
		
			if (_powerLevel > 0.0f) {
				return _powerLevel;
			}
			
			List<EnemyDefinition> enemyDefinitions = EnemyManager.Instance.getEnemiesRelativeToLevel(difficulty);
			float totalHealth = 0.0f;
			float powerLevel = 0.0f;
			
			foreach (EnemyDefinition def in enemyDefinitions) {
				totalHealth += def.health;
				powerLevel += def.powerLevels[level-1];
			}
			totalHealth /= enemyDefinitions.Count;
			powerLevel /= enemyDefinitions.Count;
			
			float numberofEnemies = sumHealth / totalHealth * powerLevel;
			float waveDuration = waveDefinition.waveSpawnDuration / 60.0f;
			
			return numberofEnemies * waveDuration;
		}
	
	public int difficulty {
		get { return (int)difficultyNeuron.Number; }
		set { difficultyNeuron.Number = value; }
	}
	public int sumHealth {
		get { return (int)sumHealthNeuron.Number; }
		set { sumHealthNeuron.Number = value;}
	}
	public float unlockedAtProgress {
		get { return unlockedAtProgressNeuron.Number; }
		set { unlockedAtProgressNeuron.Number = value; }
	}
	public float completionValue {
		get { return completionValueNeuron.Number; }
		set { completionValueNeuron.Number = value;}
	}
}
