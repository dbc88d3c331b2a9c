/*
 * A trigger pickup that picks a random expendable item name when enabled. When an Actor touches
 * it, it stores that item, rewards the player, places the next pickup and removes itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemPickup : MonoBehaviour
{
	public string itemName = "";
	// Use this for initialization
	void OnEnable ()
	{
		List<ExpenadableItem> allItems = Facades<ExpendableItemFacade>.Instance.getItems();
		if (allItems.Count > 0)
		{
			ExpenadableItem itemDef = allItems[Random.Range(0,allItems.Count)];
			itemName = itemDef.GetName();
		}
	}
	void OnTriggerEnter( Collider other ) {
		
		Actor tmpActor = other.gameObject.GetComponent<Actor>();
		if(tmpActor == null)
			return;
		
		// An empty name, left when the facade had no items, skips storing and notifying but still
		// pays currency and places a new pickup.
		if(itemName.Length > 0)
		{	
			PickupManager.Instance.setItemStored(itemName);
			Facades<GameFacade>.Instance.displayItemNotification(itemName);
			Facades<TrackingFacade>.Instance.LogCustomMetric(itemName);
		}
		
		
		Facades<GameFacade>.Instance.pickupCollected();
		Facades<PlayerDataFacade>.Instance.changeCurrency(5);
		if ( null != GUISounds.Instance ) {
			GUISounds.Instance.PlaySound( "hud_pick_up" );
		}
		
		// placePickup runs while this object is still active, so its position still blocks nearby
		// spawn points and the next pickup appears elsewhere.
		PickupManager.Instance.placePickup();
		PrefabSpawner.Destroy( gameObject );
		
	}
}
