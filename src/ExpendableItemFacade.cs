/*
 * Holds the expendable items in a dictionary keyed by item name and registers itself for lookup
 * through Facades. Each item's count is bound to a property neuron of this facade, fetched by the
 * item's name. Use and gain requests look items up by name and log a warning in debug builds for
 * unknown keys. Gains are capped at MAX_QUANTITY per item.
 */
using UnityEngine;
using System.Collections.Generic;
using DeepThought;

[ObjectFactory("ExpendableItemFacade")]
public class ExpendableItemFacade : Neuron
{
	Dictionary<string, ExpenadableItem> items;
	
	public const int MAX_QUANTITY = 1;
	
	public ExpendableItemFacade( Neuron parent, CreationParameters parameters) : base( parent, parameters)
	{
		AddItem(new ExpendableItem_Grenade());
		AddItem(new ExpendableItem_Turret());
		AddItem(new ExpendableItem_FireTurret());
		AddItem(new ExpendableItem_MissileTurret());
		AddItem(new ExpendableItem_TeamAssemble());
		
		Facades<ExpendableItemFacade>.Register(this);
	}
	
	public void addBounusExpendableItems()
	{
		// Strike is registered only after this has run once, so repeated calls do not add the same
		// items twice; a saved Strike count alone does not count.
		if(items.ContainsKey("Strike")) return;
		
		AddItem(new ExpendableItem_Strike());
		AddItem(new ExpendableItem_RandomTurret());
	}
	
	void AddItem( ExpenadableItem item )
	{
		// The count neuron is requested under the item's own name with "0" as its default, and
		// Init binds it, so numberOwned works only after this.
		Neuron n = this.VerifyProperty(item.GetName(), "0");
		item.Init(n);
		
		if ( items == null )
		{
			items = new Dictionary<string, ExpenadableItem>();	
		}
		
		// Dictionary.Add throws on a duplicate name, so every item name must be unique and no item
		// may be added twice.
		items.Add(item.GetName(), item);		
	}
	
	public void ClearAllItems() 
	{
		// items is filled in the constructor, so it is never null here; only the counts are reset,
		// and the items stay registered.
		foreach ( ExpenadableItem item in items.Values)
		{
			item.numberOwned = 0;
		}
	}
	
	public void UseItem( string itemKey, Actor playerActor, Transform aimTarget )
	{
		if ( !items.ContainsKey(itemKey) )
		{
			if ( Debug.isDebugBuild )
			{
				Debug.LogWarning("ExpendableItemFacade: Unable to find item ["+ itemKey +"]");
			}
			return;
		}
		
		items[itemKey].UseItem(playerActor, aimTarget);
	}
	
	public void gainItem(string itemKey)
	{
		if ( !items.ContainsKey(itemKey) )
		{
			if ( Debug.isDebugBuild )
			{
				Debug.LogWarning("ExpendableItemFacade: Unable to find item ["+ itemKey +"]");
			}
			return;
		}
		
		// With MAX_QUANTITY at 1, a second gain while one is already owned leaves the count at 1.
		if(items[itemKey].numberOwned<MAX_QUANTITY)
		{
			items[itemKey].numberOwned++;
		}
	}
	
	public List<ExpenadableItem> getItems()
	{
		// Callers get a new list, so adding or removing entries in it leaves the dictionary
		// unchanged.
		return new List<ExpenadableItem>(items.Values);
	}
}
