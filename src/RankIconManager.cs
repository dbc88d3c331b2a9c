/*
 * Shows one rank badge inside a shield object: the constructor maps each rank key to an icon index
 * and fetches the fourteen icon children by name. Later calls make visible only the icon whose
 * index matches the rank of a given level.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankIconManager 
{
	private static string[] ICON_NAMES = {"rank_01", "rank_02", "rank_03", "rank_04", "rank_05", "rank_06", "rank_07",
			"rank_08", "rank_09", "rank_10", "rank_11", "rank_12", "rank_13", "rank_14"};

	/// <summary>
	/// Two keys share index 13, so those two ranks show the same icon, rank_14.
	/// </summary>
	private Dictionary<string,int> rankKeyToIconIdx;

	private GUIEd_Object[] iconVisibilityObjs;
	private GUIEd_Object shieldVisibilityObj;

	private int displayLevel;
	
	public RankIconManager(GUIEd_Object shieldObj)
	{
		rankKeyToIconIdx = new Dictionary<string,int>();
		rankKeyToIconIdx.Add("AluminumRookie", 0);
		rankKeyToIconIdx.Add("SiliconRookie", 1);
		rankKeyToIconIdx.Add("ZirconiumRookie", 2);
		rankKeyToIconIdx.Add("ChromiumHero", 3);
		rankKeyToIconIdx.Add("ZincHero", 4);
		rankKeyToIconIdx.Add("MercuryHero", 5);
		rankKeyToIconIdx.Add("CopperValiantHero", 6);
		rankKeyToIconIdx.Add("SilverValiantHero", 7);
		rankKeyToIconIdx.Add("GoldValiantHero", 8);
		rankKeyToIconIdx.Add("TitaniumLegendaryHero", 9);
		rankKeyToIconIdx.Add("PlatinumLegendaryHero", 10);
		rankKeyToIconIdx.Add("IridiumLegendaryHero", 11);
		rankKeyToIconIdx.Add("MolybdenumEpicHero", 12);
		rankKeyToIconIdx.Add("VanadiumEpicHero", 13);
		rankKeyToIconIdx.Add("YttriumEpicHero", 13);
		
		shieldVisibilityObj = shieldObj;
		iconVisibilityObjs = new GUIEd_Object[ICON_NAMES.Length];
		
		for(int i=0; i < ICON_NAMES.Length; i++)
		{
			iconVisibilityObjs[i] = shieldObj.GetGUIObject(ICON_NAMES[i]);
		}
	}

	public void displayRankIconForLevel(int levelToDisplay)
	{
		// A rank key missing from the map makes the dictionary indexer throw. Example: a level
		// whose rank key is ZincHero gives index 4, so only rank_05 is made visible.
		displayLevel = rankKeyToIconIdx[Facades<PlayerDataFacade>.Instance.getRankKeyForLevel(levelToDisplay)];

		shieldVisibilityObj.isVisible = true;
		for(int i=0; i < ICON_NAMES.Length; i++)
		{
			iconVisibilityObjs[i].isVisible = (displayLevel == i);
		}		
	}

	public bool isVisible
	{
		// Hiding turns off the shield and every icon. Showing again restores only the icon stored
		// by the last display call, or the first icon if no display call was made yet.
		set
		{
			shieldVisibilityObj.isVisible = value;
			for(int i=0; i < ICON_NAMES.Length; i++)
			{
				iconVisibilityObjs[i].isVisible = (value && displayLevel == i);
			}
		}
		get
		{
			return shieldVisibilityObj.isVisible;
		}
	}
}
