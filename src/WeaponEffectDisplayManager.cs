/*
 * Shows one shield icon for a ranged attack's special effects. It gathers the effects from the
 * attack and, recursively, from its sub-projectiles, then displays only the first one found; when
 * there are none, the icon is hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponEffectDisplayManager
{
	private const float ICON_GAP = 0;
	
	private WeaponEffectShieldIcon effectIcon;
	
	private GUIObject iconGUIObject;
	
	private GUIObject weaponEffectDisplayBackgroundGUIObject;
	
	private bool isVisible;
	
	public WeaponEffectDisplayManager( GUIEd_Object weaponEffectDisplayBackgroundObj)
	{
		weaponEffectDisplayBackgroundGUIObject = weaponEffectDisplayBackgroundObj._object;	
		effectIcon = new WeaponEffectShieldIcon( weaponEffectDisplayBackgroundObj.GetGUIObject("EffectIcon01"));
		
	}
	
	public void displayWeaponEffects(RangedAttack rangedAttackToDisplay)
	{
		List<SpecialEffect> specials = new List<SpecialEffect>();
		// Effects are collected depth first, with the attack's own effects ahead of its
		// sub-projectiles' effects, so the attack's first effect wins whenever it has one.
		getAllSpecialEffects(ref specials, rangedAttackToDisplay);
		
		if (specials.Count > 0)
		{
			effectIcon.setSpecialType(specials[0].specialType);
			effectIcon.isVisible = true;
		}
		else
		{
			effectIcon.isVisible = false;
		}
	}
	
	private void getAllSpecialEffects(ref List<SpecialEffect> specials, RangedAttack rangedAttack)
	{
		if (rangedAttack.specialEffects != null)
		{
			if (rangedAttack.specialEffects.Length > 0)
			{
				specials.AddRange( rangedAttack.specialEffects);
			}
		}
		
		// Sub-projectiles are visited only when numberOfSubProjectiles is positive; each one is a
		// RangedAttack and is walked the same way.
		if (rangedAttack.numberOfSubProjectiles > 0 && rangedAttack.subProjectiles != null)
		{
			if (rangedAttack.subProjectiles.Length > 0)
			{
				for (int i=0; i<rangedAttack.subProjectiles.Length; i++)
				{
					getAllSpecialEffects( ref specials, rangedAttack.subProjectiles[i]);
				}
			}
		}
	}
	
	public void hide()
	{
		effectIcon.isVisible = false;
	}
}
