using UnityEngine;
using System.Collections.Generic;
using DeepThought;

/// <summary>
/// Holds the armour definitions read from the armour data, and which of them the player owns.
/// </summary>
[ObjectFactory("ArmourFacade")]
public class ArmourFacade : Neuron
{
	/// <summary>
	/// Currency bands, as for weapons: below 80 counts as low, above 190 as high.
	/// </summary>
	public const int MEDIUM_ARMOUR_MIN_VALUE = 80;
	public const int HIGH_ARMOUR_MIN_VALUE = 190;

	private const string ARMOUR_DATA_LOCATION = "Armours";

	List<ArmourDefinition> armourDefs;
	CategoryHandler armoursOwned;

	public ArmourFacade( Neuron parent, CreationParameters parameters) : base( parent, parameters)
	{
		Facades<ArmourFacade>.Register(this);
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

	void intialise()
	{
		armourDefs = new List<ArmourDefinition>();

		// One child per armour, in the order the hero screens list them.
		TextAsset armourData = Resources.Load(ARMOUR_DATA_LOCATION) as TextAsset;
		foreach(Neuron armourNeuron in Neuron.generate(armourData.text))
		{
			armourDefs.Add(new ArmourDefinition(armourNeuron));
		}

		// Owned flags are kept in persistent player data, one entry per armour name.
		armoursOwned = new CategoryHandler( Facades<PlayerDataFacade>.Instance.getNeuron("persistantData/purchases/armourOwned") as StatNeuron, getArmourNames(false));
	}

	public ArmourDefinition GetArmour(string name)
	{
		if(armourDefs == null) return null;

		foreach(ArmourDefinition armourDefinition in armourDefs)
		{
			if(armourDefinition.armourName == name)
			{
				return armourDefinition;
			}
		}

		if(Debug.isDebugBuild)
		{
			Debug.LogWarning("Tried to access nonexistent armour \"" + name + "\"");
		}
		return null;
	}

	public int NumArmours
	{
		get
		{
			if(armourDefs == null) return 0;

			return armourDefs.Count;
		}
	}

	public string[] getArmourNames(bool doLimitByAvalibleCategories)
	{
		List<string> stringList = new List<string>();

		List<string> avalibleCategoriesList = null;

		if(doLimitByAvalibleCategories)
		{
			avalibleCategoriesList = new List<string>(Facades<PlayerDataFacade>.Instance.getArmourCategories(true) );
		}

		if(armourDefs == null) return stringList.ToArray();

		foreach(ArmourDefinition armourDefinition in armourDefs)
		{
			if(!doLimitByAvalibleCategories || avalibleCategoriesList.Contains(armourDefinition.armourCategory))
			{
				stringList.Add(armourDefinition.armourName);
			}
		}
		return stringList.ToArray();
	}

	/// <summary>
	/// Picks a random unowned armour in the high band (at least 190) or the medium band (80 to
	/// 190); an empty string means none fit.
	/// </summary>
	public string getNameOfArmourNotOwned(bool doGetHighPoweredArmour)
	{
		List<ArmourDefinition> armourDefinitions = new List<ArmourDefinition>();

		foreach(ArmourDefinition armourDefinition in armourDefs)
		{
			if(!armourDefinition.IsOwned &&
				armourDefinition.CurrencyValue >= MEDIUM_ARMOUR_MIN_VALUE &&
				(!doGetHighPoweredArmour || armourDefinition.CurrencyValue >= HIGH_ARMOUR_MIN_VALUE) &&
				(doGetHighPoweredArmour || armourDefinition.CurrencyValue <= HIGH_ARMOUR_MIN_VALUE) )
			{
				armourDefinitions.Add(armourDefinition);
			}
		}

		if(armourDefinitions.Count == 0)
		{
			return "";
		}
		return armourDefinitions[Random.Range(0, armourDefinitions.Count)].armourName;
	}

	public int getNumArmoursInCategory(string category)
	{
		int count = 0;
		if(armourDefs == null) return count;

		foreach(ArmourDefinition armourDefinition in armourDefs)
		{
			if(armourDefinition.armourCategory == category)
			{
				count++;
			}
		}

		return count;
	}

	public bool checkOwnershipFor(string armourName)
	{
		return armoursOwned.getBoolForCategory(armourName);
	}

	public void setOwnershipFor(string armourName, bool isOwned)
	{
		armoursOwned.setBoolForCategory(armourName, isOwned);
	}

	public void clearPrefabs()
	{
		foreach(ArmourDefinition armourDefinition in armourDefs)
		{
			armourDefinition.clearPrefabs();
		}
	}
}
