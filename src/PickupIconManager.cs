using UnityEngine;

/// <summary>
/// An edge-of-screen pickup icon that also shows which item the tracked pickup holds, using the
/// item icons ("pickup_health" and the rest) under the icon object.
/// </summary>
public class PickupIconManager : IconManager
{
	private ItemIcon itemIcon;

	public PickupIconManager(GUIEd_Object iconBase) : base(iconBase)
	{
		itemIcon = new ItemIcon(iconBase);
	}

	public override void startTracking(GameObject objectToTrack, Camera cameraToUseForTracking)
	{
		base.startTracking(objectToTrack, cameraToUseForTracking);

		// Item pickups carry the item's name, effect pickups the prefab's name. An effect pickup
		// takes its name in its Start, which a pickup placed this frame has not run yet.
		ItemPickup itemPickup = objectToTrack.GetComponent<ItemPickup>();
		SpecialEffectPickup effectPickup = objectToTrack.GetComponent<SpecialEffectPickup>();
		if(itemPickup != null)
		{
			itemIcon.setItemIcon(itemPickup.itemName);
		}
		else if(effectPickup != null)
		{
			itemIcon.setItemIcon(objectToTrack.name.Replace("(Clone)", string.Empty));
		}
	}

	public override bool isVisible
	{
		get
		{
			return iconVisibilityGroup.isVisible;
		}
		set
		{
			iconVisibilityGroup.isVisible = value;
			itemIcon.isVisible = value;
		}
	}
}
