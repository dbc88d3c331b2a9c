/*
 * A trigger pickup that stores its own prefab name as the carried item. When used later, it
 * applies a clone of its special effect to the user and, unless the effect is auto-targeting, to
 * every active ally.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SpecialEffectPickup : MonoBehaviour
{
	public SpecialEffect specialEffect;
	public string itemName = "";
	
	void Start()
	{
		// Instance names end in (Clone); stripping it, turning InvincibilityPickup(Clone) into
		// InvincibilityPickup, lets PickupManager match the stored name to the prefab.
		int end = name.IndexOf ( "(Clone)" );
		itemName = end >= 0 ? name.Remove(end) : name;
	}
	void OnTriggerEnter( Collider other ) {
		

		PickupManager.Instance.setItemStored( itemName );
		Facades<GameFacade>.Instance.pickupCollected();
		Facades<GameFacade>.Instance.displayItemNotification(itemName);
		Facades<PlayerDataFacade>.Instance.changeCurrency(5);
		PickupManager.Instance.placePickup();
		if ( null != GUISounds.Instance ) {
			GUISounds.Instance.PlaySound( "hud_pick_up" );
		}
		
		PrefabSpawner.Destroy( gameObject );
		
	}
	
	public void useItem( GameObject user ) {
		
		
		Actor actor = user.GetComponent<Actor>();
		if ( null == actor ) {
			return;
		}
		actor.gainSpecialEffect ( specialEffect.clone() );
		
		// Auto-targeting effects stop here, so they apply only to the user.
		if ( specialEffect.specialType == ESpecialType.AUTO_TARGETING ) {
			return;
		}
		
		// Make the effect auto targetable for all allies 
		List<AllyDefinition> allAllies = AllyManager.Instance.getAllAllies();
		foreach ( AllyDefinition ally in allAllies ) {
			GameObject go = ally.getCurrentInstance();
			if ( null != go && go.active ) {
				Actor hopefulyActor = go.GetComponent<Actor>();
				if ( null != hopefulyActor ) {
					hopefulyActor.gainSpecialEffect( specialEffect.clone() );
				}
			}
		}
		
		
	}
	
}
