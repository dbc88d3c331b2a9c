/*
 * Keeps the regular and novelty weapon definitions copied from ResourceLoader, and tracks
 * ownership per weapon name through a CategoryHandler over the player's persisted purchases
 * neuron. All of this is set up only when the initialise message arrives. Before that, name and
 * count queries return empty results and GetWeapon returns null, while ownership, novelty and
 * prefab calls need it first. The other methods filter the definitions by name, category,
 * ownership and currency value.
 */
using UnityEngine;
using System.Collections.Generic;
using DeepThought;

[ObjectFactory("WeaponFacade")]
public class WeaponFacade : Neuron
{
	public const int MEDIUM_WEAPON_MIN_VALUE = 80; //if value < MEDIUM weapon is low powered
	public const int HIGH_WEAPON_MIN_VALUE = 190; //if value > HIGH weapon is high powered, else medium powered
	
	public const string WEAPON_NAME = "Weapon_{0}";
	
	List<WeaponDefinition> wepDefs;
	List<WeaponDefinition> noveltyWepDefs;
	
	public WeaponFacade( Neuron parent, CreationParameters parameters) : base( parent, parameters)
	{
		Facades<WeaponFacade>.Register(this);
	}
	
	public override void onMessage(Neuron messageItem, Neuron resultItem)
	{
		base.onMessage(messageItem, resultItem); 
		
		switch(messageItem.getName()) 
		{ 
		case INITIALISE_STRING:
			intialise();
			break;
		default:
			break;
		}
	}
	
	CategoryHandler weaponsOwned;
	
	void intialise()
	{	
		wepDefs= new List<WeaponDefinition>(ResourceLoader.Instance.weaponDefinitions );
		
		noveltyWepDefs= new List<WeaponDefinition>(ResourceLoader.Instance.noveltyWeaponDefinitions );
		
		// The handler gets every regular weapon name, with no category filter; novelty weapons
		// have no ownership entries.
		weaponsOwned = new CategoryHandler( Facades<PlayerDataFacade>.Instance.getNeuron("persistantData/purchases/weaponsOwned") as StatNeuron, getWeaponNames(false));
	}
	
	public WeaponDefinition GetWeapon(int id)
	{
		// D2 pads the id to two digits, so 7 becomes "Weapon_07" and 12 becomes "Weapon_12".
		return GetWeapon( string.Format(WEAPON_NAME, id.ToString("D2") ));
	}
	
	public WeaponDefinition GetWeapon(string  name)
	{
		if(wepDefs == null) return null;
		
		foreach(WeaponDefinition weaponDefinition in wepDefs)
		{
			if(weaponDefinition.weaponName == name)
			{
				return weaponDefinition;
			}
		}
		// Regular definitions are searched first, so on a name clash the regular one wins.
		foreach(WeaponDefinition weaponDefinition in noveltyWepDefs)
		{
			if(weaponDefinition.weaponName == name)
			{
				return weaponDefinition;
			}
		}
		
		if(Debug.isDebugBuild)
		{
			Debug.LogError("Tried to access nonexistent weapon \"" + name + "\"");
		}
		return null; 
	}

	public WeaponDefinition[] GetList(string[] weaponNames)
	{
		// Unknown names leave null entries at their positions.
		WeaponDefinition[] weaponDefinitions = new WeaponDefinition[weaponNames.Length];
		for(int i=0;i<weaponNames.Length;i++)
		{
			weaponDefinitions[i] = GetWeapon(weaponNames[i]);
		}
		
		return weaponDefinitions;
	}
	
	public string[] getWeaponNames(bool doLimitByAvalibleCategories)
	{
		List<string> stringList = new List<string>();
		
		List<string> avalibleCategoriesList = null;
		
		if(doLimitByAvalibleCategories)
		{
			avalibleCategoriesList = new List<string>(Facades<PlayerDataFacade>.Instance.getWeaponCategories(true) );
		}		

		if(wepDefs == null) return stringList.ToArray();
		
		foreach(WeaponDefinition weaponDefinition in wepDefs)
		{
			string weaponCategory = weaponDefinition.weaponCategoryName;
			// When limiting, only weapons whose category is one of the player's available
			// categories are returned.
			if(!doLimitByAvalibleCategories || avalibleCategoriesList.Contains(weaponCategory))
			{
				stringList.Add(weaponDefinition.weaponName);
			}
		}
		return stringList.ToArray();
	}
	
	public string getNameOfWeaponNotOwned(bool doGetHighPoweredWeapon)
	{
		List<WeaponDefinition> weaponDefinitions = new List<WeaponDefinition>(GetList(getWeaponNames(false)));
		
		//go through weaponDefinitions, remove owned items
		//go through weaponDefinitions, remove those that do not match our desired min max range
		for(int i = weaponDefinitions.Count - 1; i >= 0; i--)
		{
			// Only unowned weapons worth at least 80 are kept. A high-powered request needs at
			// least 190, and any other request needs at most 190, so 150 is medium only, 190
			// qualifies for both, and 60 or -1 never does.
			if(weaponDefinitions[i].IsAvailible || 
				weaponDefinitions[i].currencyValue < MEDIUM_WEAPON_MIN_VALUE ||
				(doGetHighPoweredWeapon && weaponDefinitions[i].currencyValue < HIGH_WEAPON_MIN_VALUE) ||
				(!doGetHighPoweredWeapon && weaponDefinitions[i].currencyValue > HIGH_WEAPON_MIN_VALUE) )
			{
				weaponDefinitions.RemoveAt(i);
			}
		}
		
		
		if ( weaponDefinitions.Count == 0)
		{
			// An empty string means no weapon matched.
			return "";
		}
		int index = Random.Range(0, weaponDefinitions.Count);
		return weaponDefinitions[index].weaponName;
	}
	
	public string getNameOfRandomNoveltyWeapon()
	{
		// Requires at least one novelty definition, since the integer range excludes its maximum.
		int index = Random.Range(0, noveltyWepDefs.Count);
		return noveltyWepDefs[index].weaponName;
	}
	
	public bool checkAvalibilityFor(string weaponName)
	{
		return weaponsOwned.getBoolForCategory( weaponName );
	}
	
	public void setAvalibilityFor(string weaponName, bool isAvalible)
	{
		weaponsOwned.setBoolForCategory( weaponName, isAvalible );
	}
	
	public int numWeapons
	{
		get
		{
			if(wepDefs == null) return 0;
			
			return wepDefs.Count;
		}
	}
	
	public int getNumWeaponsInCategory(string category)
	{
		int count = 0;
		if(wepDefs == null) return count;
		
		foreach(WeaponDefinition weaponDefinition in wepDefs)
		{
			if(weaponDefinition.weaponCategoryName == category)
			{
				count++;
			}
		}
		
		return count;
	}
	
	public void clearPrefabs()
	{
		//run through wep defs
		foreach(WeaponDefinition weaponDefinition in wepDefs)
		{
			weaponDefinition.clearPrefabs();
		}
	}
}
