/*
 * A message-driven neuron that, on its initialise message, registers itself as the
 * LevelSettingsFacade and builds LevelSetting objects from the enabled children of its
 * LevelSettings property. Level names are kept in a list sorted by unlock progress, which defines
 * the 1-based level numbers, while a dictionary keyed by name serves lookups; the remaining
 * methods delegate to the matching LevelSetting.
 */
using UnityEngine;
using System.Collections.Generic;
using DeepThought;

[ObjectFactory("LevelSettingsFacade")]
public class LevelSettingsFacade : Neuron {
	private const string LEVEL_SETTINGS_ROOT_NEURON_NAME = "LevelSettings";
	
	//levels
	private Neuron levelSettingsRootNeuron;
	private Dictionary<string, LevelSetting> levelSettings;
	private List<string> levelNames;
	private List<string> levelCategories;
	
	public LevelSettingsFacade( Neuron parent, CreationParameters parameters ) : base( parent, parameters ) {}
	/// <summary>
	/// The fields stay null until the initialise message arrives.
	/// </summary>
	public override void onMessage( Neuron messageItem, Neuron resultItem ) {
		base.onMessage( messageItem, resultItem );
		
		string msg = messageItem.getName();
		switch ( msg ) {
		case INITIALISE_STRING:
			intialise();
			break;
		}
	}
	 
	// Intialisation methods
	private void intialise() {
		Facades<LevelSettingsFacade>.Register( this );
		
		levelSettingsRootNeuron = this.VerifyProperty( LEVEL_SETTINGS_ROOT_NEURON_NAME, "" );
		
		levelSettings = new Dictionary<string, LevelSetting>();
		levelNames = new List<string>();
		levelCategories = new List<string>();
		
		foreach ( Neuron lvSetNeuron in levelSettingsRootNeuron ) {
			if ( lvSetNeuron.getBoolean( ENABLED_STRING ) ) {
				LevelSetting levelSetting = new LevelSetting( lvSetNeuron );
				// Dictionary.Add throws if two enabled settings share a level name.
				levelSettings.Add( levelSetting.levelName, levelSetting );
				levelNames.Add( levelSetting.levelName );
				// Each category is kept once, in the order first seen.
				if ( !levelCategories.Contains( levelSetting.levelCategory ) ) {
					levelCategories.Add( levelSetting.levelCategory );
				}
			}
		}
		
		string tmpName = "";
		bool hasFinished = true;
		// Bubble sort by unlockedAtProgress that repeats passes until one makes no swap; only
		// strictly greater values swap, so equal levels keep their file order. For example,
		// progress 3, 1, 2 becomes 1, 2, 3 in one pass, and a second pass with no swaps ends the
		// loop.
		do {
			hasFinished = true;
			for ( int i = 0; i < levelNames.Count - 1; i++ ) {
				LevelSetting firstLevel = levelSettings[levelNames[i]];
				LevelSetting secondLevel = levelSettings[levelNames[i+1]];
				if ( firstLevel.unlockedAtProgress > secondLevel.unlockedAtProgress ) {
					hasFinished = false;
					tmpName = levelNames[i];
					levelNames[i] = levelNames[i+1];
					levelNames[i+1] = tmpName;
				}
			}
		} while( !hasFinished );
		

	}
	
	
	// Properties
	
	//
	// Level Settings
	//
	public List<string> getLevelCategories() {
		// Returns copies so callers cannot reorder the stored lists.
		return new List<string>( levelCategories );
	}
	public List<string> getLevelNames() {
		return new List<string>( levelNames );
	}
	public LevelSetting getLevelSettings( int levelNumber ) {
		// Level numbers are 1-based: number 1 maps to the first name in sorted order.
		return getLevelSettings( levelNames[levelNumber-1] );
	}
	public LevelSetting getLevelSettings( string levelName ) {
		if ( null == levelSettings || !levelSettings.ContainsKey( levelName ) ) {
			Debug.LogWarning( "LevelSettingsFacade: Unable to find settings for level ["+levelName+"]");
			return null;
		}
		return levelSettings[levelName];
	}
	
	public int getLevelNumber( string levelName ) {
		for ( int i = 0; i < levelNames.Count; i++ ) {
			if ( levelName == levelNames[i] ) {
				// Returns the 1-based position, or 0 when the name is absent.
				return i+1;
			}
		}
		Debug.LogWarning( "LevelSettingsFacade: Level name not found ["+ levelName +"]" );
		return 0;
	}
	
	// Level Progression
	public float getTotalProgressRequiredForLevel( string levelName ) {
		if ( !levelSettings.ContainsKey( levelName ) ) {
			Debug.LogWarning( "LevelSettingsFacade: Unable to find settings for level ["+levelName+"]");
			return 0.0f;
		}
		return levelSettings[levelName].getTotalProgressRequired();
	}
	public float getWaveByProgress( string levelName, float progress ) {
		// Scans every value comparing names, so an unknown level gives 0 without a warning.
		foreach ( LevelSetting levelSetting in levelSettings.Values ) {
			if ( levelSetting.levelName == levelName ) {
				return levelSetting.getWaveByProgress( progress );
			}
		}
		return 0.0f;
	}
	public float getTotalProgressRequiredForGame() {
		float tmp = 0.0f;
		foreach ( LevelSetting levelSetting in levelSettings.Values ) {
			// Sums wave counts, not each level's total required progress.
			tmp += levelSetting.numberOfWaves ;
		}
		return tmp;
	}
	
	public bool getIsLevelLocked( string levelName, float gameProgress ) {
		if ( !levelSettings.ContainsKey( levelName ) ) {
			Debug.LogWarning( "LevelSettingsFacade: Unable to find settings for level ["+levelName+"]");
			return false;
		}
		// A level is locked while its unlock progress is strictly above the given progress, so an
		// equal value counts as unlocked.
		return levelSettings[levelName].unlockedAtProgress > gameProgress;
	}
	
	//
	// Wave Settings
	//
	public WaveSettings getWaveSettings( string levelName, int waveIndex ) {
		LevelSetting level = getLevelSettings( levelName );
		if ( null == level ) {
			Debug.LogWarning( "PlayerDataFacade: Could not find level ["+levelName+"] settings. Unable to get wave settings.");
			return null;
		}
		
		return level.getWaveSettings( waveIndex );
	}
	
}
