/*
 * Wraps one level's configuration node and adds any missing property with a default through
 * VerifyProperty. It builds one WaveSettings per child of the "waves" node. It also converts
 * between a total of completion values and a fractional position measured in waves.
 */
using UnityEngine;
using DeepThought;
using System.Collections.Generic;

public class LevelSetting  {
	//keys
	private const string LEVEL_NAME_NEURON_NAME	= "LevelName";
	private const string SCENE_ID_NEURON_NAME = "SceneId";
	private const string UNLOCKED_AT_PROGRESS_NEURON_NAME = "UnlockedAtProgress";
	private const string WAVE_SETTINGS_NEURON_NAME = "waves";
	private const string CATEGORY_NEURON_NAME = "LevelCategory";
	
	// constant categories
	public const string PACK_ONE_NAME = "levelPackOne";
	
	public const string DEFAULT_CATEGORY_NAME = "default";
	
	//neuron nodes
	private Neuron nameNeuron;
	private Neuron sceneIdNeuron;
	private Neuron unlockedAtProgressNeuron;
	private Neuron categoryNeuron;
	private List<WaveSettings> waveSettings;
	
	public LevelSetting (Neuron levelSettingsNeuron) {
		//init
		nameNeuron 					= levelSettingsNeuron.VerifyProperty(LEVEL_NAME_NEURON_NAME, levelSettingsNeuron.getName());
		sceneIdNeuron 				= levelSettingsNeuron.VerifyProperty(SCENE_ID_NEURON_NAME, string.Empty);
		unlockedAtProgressNeuron 	= levelSettingsNeuron.VerifyProperty(UNLOCKED_AT_PROGRESS_NEURON_NAME, "0");
		categoryNeuron				= levelSettingsNeuron.VerifyProperty(CATEGORY_NEURON_NAME, DEFAULT_CATEGORY_NAME);
		Neuron waveSettingsNeuon 	= levelSettingsNeuron.VerifyProperty(WAVE_SETTINGS_NEURON_NAME, string.Empty);
		waveSettings 				= new List<WaveSettings>();
		
		List<Neuron> waveSettingsList = new List<Neuron>();
		waveSettingsNeuon.getChildren(waveSettingsList);
		for (int i=0; i<waveSettingsList.Count; i++){
			waveSettings.Add(new WaveSettings(waveSettingsList[i]));
		}
		
		// The last wave's power level is forced to a very large value, and this line needs the
		// level to have at least one wave child.
		waveSettings[waveSettings.Count-1].powerLevel = 100000000.0f;
	}
	   
	//Get the WaveSettings of the level at the specified index
	public WaveSettings getWaveSettings(int waveIndex) {
		// Out-of-range indices log a warning and return null instead of throwing, so callers must
		// check the result.
		if (waveIndex < 0 || waveIndex > waveSettings.Count-1){
			Debug.LogWarning("LevelSettings: Wave index specified [" + waveIndex + "] is out of range [0-" + (waveSettings.Count - 1) + "]");
			return null;
		}
		return waveSettings[waveIndex];
	}
	
	// Gets the total progress required to complete this level.
	public float getTotalProgressRequired()
	{
		float toReturn = 0;
		
		foreach (WaveSettings setting in waveSettings)
		{
			toReturn += setting.completionValue;
		}
		
		return toReturn;
	}
	
	/// <summary>
	/// Walks the waves while adding up completion values. With values 10 and 20, progress 15 misses
	/// the first wave and lands in the second, giving 1 + (15 - 10) / 20 = 1.25. Progress at or
	/// beyond the total, such as 30, returns the wave count, here 2.
	/// </summary>
	public float getWaveByProgress( float progress )
	{
		float toReturn = 0;
		float progressRequired = 0;
		
		foreach (WaveSettings setting in waveSettings)
		{
			float nextProgress = setting.completionValue;
			
			if (progressRequired <= progress && progressRequired + nextProgress > progress)
			{
				// We have hit the correct value...
				float remProgress = (progress - progressRequired) / nextProgress;
				return toReturn + remProgress;
			}
			
			progressRequired += nextProgress;
			toReturn++;
		}
		
		return toReturn;
	}


	public float unlockedAtProgress{
		get{return unlockedAtProgressNeuron.Number;}
		set{unlockedAtProgressNeuron.Number = value;}
	}
	
	//number of waves for this level
	public int numberOfWaves{
		get{return waveSettings.Count;}
	}
	
	//name for this level
	public string levelName{
		get{return nameNeuron.Text;}
		set{nameNeuron.Text = value;}
	}
	
	public string levelCategory {
		get { return categoryNeuron.Text; }
		set { categoryNeuron.Text = value; }
	}
	
	public string sceneId{
		get{return sceneIdNeuron.Text;}
		set{sceneIdNeuron.Text = value;}
	}
	
	public void debugWavePowerLevels()
	{
		Debug.Log( "Player power level [" + Facades<PlayerDataFacade>.Instance.powerLevel + "]" );
		for (int i = 0; i < waveSettings.Count; ++i)
		{
			WaveSettings wave = waveSettings[i];
			float powerLevel = wave.powerLevel;
			Debug.Log( "Level [" + levelName + "] wave [" + (i + 1) + "] power level [" + powerLevel + "] difficulty [" + Facades<PlayerDataFacade>.Instance.difficultyLevelKey(powerLevel) + "]" );
		}
	}
}
