/*
 * Serializable description of a weapon that loads its standard and HD prefabs from Resources on
 * first use and caches them for spawning. Ownership is not stored here but read and written
 * through the registered WeaponFacade by weaponName.
 */
using UnityEngine;

[System.Serializable]
public class WeaponDefinition
{
	//general properties
	public string weaponName;
	public string prefabLocation;
	public string hdPrefabLocation;
	public string weaponCategoryName;
	public float powerLevel;
	public float rateOfFire;
	public float primaryDamage;
	public StartingAvalibilty startingAvalibility = StartingAvalibilty.NOT_OWNED_BY_DEFAULT;
	
	public bool IsAvailible
	{
		get
		{
			// Needs the WeaponFacade to have handled its initialise message first, since ownership
			// is tracked there.
			return Facades<WeaponFacade>.Instance.checkAvalibilityFor( weaponName );
		}
		set
		{
			Facades<WeaponFacade>.Instance.setAvalibilityFor(weaponName, value);
		}
	}
	
	/// <summary>
	/// With the default of -1, a weapon falls below the medium threshold and is never offered by
	/// getNameOfWeaponNotOwned.
	/// </summary>
	public int currencyValue = -1; 	
	
	//attack properties
	public RangedAttack rangedAttack;	
	GameObject _prefab;
	GameObject _hdPrefab;
	
	public bool getPrefab()
	{
		if ( _prefab != null )
		{
			return true;
		}
		
		// A failed load leaves _prefab null, so the next call tries again.
		_prefab = Resources.Load( prefabLocation ) as GameObject;
		
		// Unity's object-to-bool conversion makes this true only when the load produced an object.
		return _prefab;		
	}
	
	bool getHDPrefab()
	{
		if ( _hdPrefab != null )
		{
			return true;
		}
		
		_hdPrefab = Resources.Load( hdPrefabLocation ) as GameObject;
		
		return _hdPrefab;	
	}
	
	public GameObject getInstance()
	{
		getPrefab();
		return PrefabSpawner.Spawn(_prefab, new Vector3(), Quaternion.identity );
	}
	
	public GameObject getHDInstance()
	{
		return getHDInstance(Vector3.zero, Quaternion.identity);
	}
	
	/// <summary>
	/// Uses the standard prefab when no HD prefab loads; either spawns at the requested pose.
	/// </summary>
	public GameObject getHDInstance(Vector3 position, Quaternion rotation)
	{
		// When the HD prefab does not load but the standard one does, the standard prefab is
		// spawned at the requested pose.
		if(getHDPrefab() == false && getPrefab())
		{
			return PrefabSpawner.Spawn(_prefab, position, rotation);
		}
		return PrefabSpawner.Spawn(_hdPrefab, position, rotation);
	}
	
	public void clearPrefabs()
	{
		// Dropping the references makes the next spawn load from Resources again.
		_prefab = null;
		_hdPrefab = null;
	}
}
