using UnityEngine;
using System.Collections.Generic;
using DeepThought;

/// <summary>
/// One armour read from the armour data; missing fields are created with default values.
/// </summary>
public class ArmourDefinition
{
	private const string HERO_INDICATOR_NAME = "HeroIndicator";

	//general properties
	public string armourName;
	public string hdArmourName;
	public string armourCategory;
	public string prefabLocation;
	public string hdPrefabLocation;

	//shop and stat screen values
	public int CurrencyValue;
	public int ExperienceValue;
	public int armourValue;
	public int powerValue;
	public int speedValue;
	public float armourPowerLevel;

	//what the armour does for its wearer
	public AttackAlteration attackAlterations;
	public DefenseProperties defenseProperties;

	GameObject _prefab;
	GameObject _hdPrefab;
	GameObject _plainPrefab;

	public ArmourDefinition( Neuron armourNeuron )
	{
		armourName			= armourNeuron.getName();
		hdArmourName		= armourNeuron.VerifyProperty( "hdArmourName", armourName + "_HD" ).Text;
		armourCategory		= armourNeuron.VerifyProperty( "armourCategory", Armour.ARMOUR_CATEGORY_STRINGS[0] ).Text;
		prefabLocation		= armourNeuron.VerifyProperty( "prefabLocation", "Armours/" + armourName ).Text;
		hdPrefabLocation	= armourNeuron.VerifyProperty( "hdPrefabLocation", "Armours/" + hdArmourName ).Text;

		CurrencyValue		= (int)armourNeuron.VerifyProperty( "currencyValue", "0" ).Number;
		ExperienceValue		= (int)armourNeuron.VerifyProperty( "experienceValue", "0" ).Number;
		armourValue			= (int)armourNeuron.VerifyProperty( "armourValue", "0" ).Number;
		powerValue			= (int)armourNeuron.VerifyProperty( "powerValue", "0" ).Number;
		speedValue			= (int)armourNeuron.VerifyProperty( "speedValue", "0" ).Number;
		armourPowerLevel	= armourNeuron.VerifyProperty( "armourPowerLevel", "0" ).Number;

		defenseProperties = new DefenseProperties();
		defenseProperties.health			= (int)armourNeuron.VerifyProperty( "health", "0" ).Number;
		defenseProperties.speed				= armourNeuron.VerifyProperty( "speed", "0" ).Number;
		defenseProperties.speedDecimal		= armourNeuron.VerifyProperty( "speedDecimal", "0" ).Number;
		defenseProperties.specialResistances = readSpecialEffects( armourNeuron.VerifyProperty( "specialResistances", string.Empty ) );

		attackAlterations = new AttackAlteration();
		attackAlterations.rangedAttackDamage			= armourNeuron.VerifyProperty( "rangedAttackDamage", "0" ).Number;
		attackAlterations.rangedAttackRateOfFire		= armourNeuron.VerifyProperty( "rangedAttackRateOfFire", "0" ).Number;
		attackAlterations.rangedAttackRadius			= armourNeuron.VerifyProperty( "rangedAttackRadius", "0" ).Number;
		attackAlterations.rangedAttackRange				= armourNeuron.VerifyProperty( "rangedAttackRange", "0" ).Number;
		attackAlterations.rangedAttackProjectileSpeed	= armourNeuron.VerifyProperty( "rangedAttackProjectileSpeed", "0" ).Number;
		attackAlterations.rangedSubProjectiles			= (int)armourNeuron.VerifyProperty( "rangedSubProjectiles", "0" ).Number;
		attackAlterations.meleeAttackDamage				= armourNeuron.VerifyProperty( "meleeAttackDamage", "0" ).Number;
		attackAlterations.meleeAttackRateOfFire			= armourNeuron.VerifyProperty( "meleeAttackRateOfFire", "0" ).Number;
		attackAlterations.meleeAttackRadius				= armourNeuron.VerifyProperty( "meleeAttackRadius", "0" ).Number;
		attackAlterations.meleeAttackArc				= armourNeuron.VerifyProperty( "meleeAttackArc", "0" ).Number;
		attackAlterations.specialEffects = readSpecialEffects( armourNeuron.VerifyProperty( "specialEffects", string.Empty ) );
	}

	/// <summary>
	/// Each child names an ESpecialType and holds its chance, e.g. &lt;FIRE value="0.5"/&gt;.
	/// </summary>
	private static SpecialEffect[] readSpecialEffects( Neuron effectsNeuron )
	{
		List<SpecialEffect> effects = new List<SpecialEffect>();
		foreach ( Neuron effectNeuron in effectsNeuron )
		{
			SpecialEffect effect = new SpecialEffect();
			effect.specialType = (ESpecialType)System.Enum.Parse( typeof(ESpecialType), effectNeuron.getName() );
			effect.decimalChance = effectNeuron.Number;
			effects.Add( effect );
		}
		return effects.ToArray();
	}

	public bool IsOwned
	{
		get
		{
			return Facades<ArmourFacade>.Instance.checkOwnershipFor( armourName );
		}
		set
		{
			Facades<ArmourFacade>.Instance.setOwnershipFor( armourName, value );
		}
	}

	/// <summary>
	/// Loads the prefab from Resources once and caches it, putting this armour on its Armour. With
	/// no prefab at prefabLocation a plain body carrying this armour stands in, so the armour can
	/// still be shown and worn.
	/// </summary>
	public GameObject getPrefab()
	{
		if ( _prefab == null )
		{
			_prefab = Resources.Load( prefabLocation ) as GameObject;
			if ( _prefab != null && _prefab.GetComponent<Armour>() != null )
			{
				putOn( _prefab.GetComponent<Armour>() );
			}
		}
		if ( _prefab == null )
		{
			if ( _plainPrefab == null )
			{
				_plainPrefab = createPlainPrefab();
			}
			return _plainPrefab;
		}
		return _prefab;
	}

	GameObject getHDPrefab()
	{
		if ( _hdPrefab == null )
		{
			_hdPrefab = Resources.Load( hdPrefabLocation ) as GameObject;
		}
		return _hdPrefab;
	}

	/// <summary>
	/// Kept across level loads, as a prefab is. It is left active so its spawned copies are too;
	/// it holds nothing that acts.
	/// </summary>
	GameObject createPlainPrefab()
	{
		GameObject plainPrefab = new GameObject( armourName );
		putOn( plainPrefab.AddComponent<Armour>() );
		Object.DontDestroyOnLoad( plainPrefab );
		return plainPrefab;
	}

	void putOn( Armour armour )
	{
		armour.attackAlterations = attackAlterations;
		armour.defenseProperties = defenseProperties;
	}

	public GameObject getInstance( Vector3 position, Quaternion rotation )
	{
		return PrefabSpawner.Spawn( getPrefab(), position, rotation );
	}

	/// <summary>
	/// Uses the standard prefab when no HD prefab loads.
	/// </summary>
	public GameObject getHDInstance( Vector3 position, Quaternion rotation )
	{
		if ( getHDPrefab() == null )
		{
			return getInstance( position, rotation );
		}
		return PrefabSpawner.Spawn( _hdPrefab, position, rotation );
	}

	/// <summary>
	/// Drops cached prefabs so they load again on next use.
	/// </summary>
	public void clearPrefabs()
	{
		_prefab = null;
		_hdPrefab = null;
	}

	/// <summary>
	/// Marks the hero with the indicator prefab. Each wave start calls this, so a hero that
	/// already carries one is left as it is.
	/// </summary>
	public static void addHeroIndicator( GameObject hero )
	{
		if ( hero.transform.Find( HERO_INDICATOR_NAME ) != null )
		{
			return;
		}

		GameObject indicator = PrefabSpawner.Spawn( ResourceLoader.Instance.heroIndicator, hero.transform.position, hero.transform.rotation );
		indicator.name = HERO_INDICATOR_NAME;
		indicator.transform.parent = hero.transform;
	}
}
