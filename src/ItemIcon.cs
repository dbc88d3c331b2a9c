/*
 * Shows one of a fixed set of pickup icons by hiding all the others. Static tables map item names
 * to positions in iconPaths, and the constructor looks up the child objects in that same order, so
 * a dictionary value is also a list index.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemIcon
{
    public ItemIcon(GUIEd_Object itemIconObj)
    {
        itemIconVisibilityObjs = new List<GUIEd_Object>();

        foreach(string iconPath in iconPaths)
        {
            itemIconVisibilityObjs.Add(itemIconObj.GetGUIObject(iconPath));
        }
    }

    public void setItemIcon(string itemName)
    {
        // An unknown name makes the Dictionary indexer throw before displayItemIndex changes.
        displayItemIndex    =   bounusKeyToIconIdx[itemName];
        
        isVisible = true;
    }

    public bool isVisible
    {
        set
        {
            for(int i = 0; i < itemIconVisibilityObjs.Count; ++i)
            {
                // Only the selected child can be visible. For example, index 4 ("Grenade") shows
                // only pickup_grenade, and setting false hides every child.
                itemIconVisibilityObjs[i].isVisible = (value == true && displayItemIndex == i);
            }
        }
    }

    /// <summary>
    /// Defaults to 0, so setting isVisible to true before any setItemIcon shows the health icon.
    /// </summary>
    private int displayItemIndex;
    
    private List<GUIEd_Object> itemIconVisibilityObjs;
    
    private static string[] iconPaths;
    private static Dictionary<string, int> bounusKeyToIconIdx;
    
    private const string ICON_PREFIX = "pickup_";
    
    static ItemIcon()
    {
        iconPaths   =   new string[] 
        { 
            ICON_PREFIX + "health",
            ICON_PREFIX + "speed",
            ICON_PREFIX + "power",
            ICON_PREFIX + "autofire",
            ICON_PREFIX + "grenade",
            ICON_PREFIX + "turretGun",
            ICON_PREFIX + "turretFire",
            ICON_PREFIX + "turretMissile",
            ICON_PREFIX + "strike",
            ICON_PREFIX + "teamAssemble",
            ICON_PREFIX + "turretBomb",
            ICON_PREFIX + "invincibility",
        };
        
        // Keys need not match path names: "TurretBase" maps to index 10, the pickup_turretBomb
        // entry.
        bounusKeyToIconIdx  =   new Dictionary<string, int>
        {
            {"HealthPickup", 0},
            {"SpeedPickup", 1},
            {"PowerPickup", 2},
            {"AutoFirePickup", 3},
            {"Grenade", 4},
            {"TurretGun", 5},
            {"TurretFire", 6},
            {"TurretMissile", 7},
            {"Strike", 8},
            {"TeamAssemble", 9},
            {"TurretBase", 10},
            {"InvincibilityPickup", 11},
            };
            
    }
}
