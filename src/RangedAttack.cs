using UnityEngine;
using System;
using System.Collections;

[System.Serializable]
public class RangedAttack {

	[NonSerialized] public float aimingAccuracy = 0.8f; // Closer to 1, the better the aim
	public GameObject impactPrefab; // optional - what is spawned where the customeffect hits
	public GameObject projectilePrefab; // optional - what is spawned when the customeffect is fired
	public SpecialEffect[] specialEffects; // optional - any extra effects that result from the attacks
	public ERangedAttackLocomotion locomotion; // the movement style of the spawned projectiles
	public float primaryDamage; // the main damge that this customeffect does
	public float secondaryDamage; // the damage that falls off outside the primaryDamageRadius
	public float range; // the distance that the customeffect can travel before dying
	public float primaryDamageRadius; // the distance that the primary damage occurs - 0 for ignored sub-effects
	public float secondaryDamageRadius; // the maximum square distance that the customeffect hits
	public float projectileSpeed; // how quickly the customeffect travels in metres per second
	public float degreesOrDistanceVariation; // how much each subprojectile's degrees can differ from the parent's (Fan)/ Spiral - the distance between each spawn (Line) - ignored (Random)
	public float rateOfFire; // how long to wait between attacks (minimum 1 second) or 0 to use parent rate of fire on melee override
	public int numberOfSubProjectiles; // how many automonous customeffects that are spawned upon collision
	public ESubProjectileType subProjectileType;
	public ESubProjectileOrder subprojectileOrder; // the order in which the subprojectiles are spawned
	public RangedAttack[] subProjectiles; // the types of spawned, automonous subprojectiles
	[NonSerialized] public string[] targetTags;
	public bool copyFromParent; // does this projectile copy all attributes from its parent - used for spawning sub-projectiles

	public static KeyCode[] LAZER_KEYS = { KeyCode.Space, KeyCode.KeypadEnter };

	public RangedAttack GetClone() {
		return CopyValuesTo (new RangedAttack (), true);
	}

	/// <summary>
	/// Target tags are left as they are on the destination. Special effects are copied
	/// individually, and subprojectiles are cloned deeply when included.
	/// </summary>
	public RangedAttack CopyValuesTo(RangedAttack rangedAttack, bool doIncludeSubprojectiles = true) {
		//target tags can be different
		rangedAttack.projectilePrefab = projectilePrefab;
		rangedAttack.impactPrefab = impactPrefab;

		rangedAttack.specialEffects = new SpecialEffect[specialEffects.Length];
		for (int i = 0; i < specialEffects.Length; i++) {
			rangedAttack.specialEffects[i] = new SpecialEffect();
			rangedAttack.specialEffects[i].specialType = specialEffects[i].specialType;
			rangedAttack.specialEffects[i].decimalChance = specialEffects[i].decimalChance;
		}

		rangedAttack.locomotion = locomotion;
		rangedAttack.primaryDamage = primaryDamage;
		rangedAttack.secondaryDamage = secondaryDamage;
		rangedAttack.range = range;
		rangedAttack.primaryDamageRadius = primaryDamageRadius;
		rangedAttack.secondaryDamageRadius = secondaryDamageRadius;
		rangedAttack.projectileSpeed = projectileSpeed;
		rangedAttack.degreesOrDistanceVariation = degreesOrDistanceVariation;
		rangedAttack.rateOfFire = rateOfFire;

		if (doIncludeSubprojectiles) {
			rangedAttack.numberOfSubProjectiles = numberOfSubProjectiles;
			// Throws if subProjectiles is null.
			rangedAttack.subProjectiles = new RangedAttack[subProjectiles.Length]; // This means can't have a new array size each time
			for (int i = 0; i < subProjectiles.Length; i ++) {
				rangedAttack.subProjectiles[i] = subProjectiles[i].GetClone();
				// A zero variation falls back to the subprojectile's range.
				if (rangedAttack.subProjectiles[i].degreesOrDistanceVariation == 0) {
					rangedAttack.subProjectiles[i].degreesOrDistanceVariation = rangedAttack.subProjectiles[i].range;
				}
			} 
		}

		rangedAttack.subProjectileType = subProjectileType;
		rangedAttack.subprojectileOrder = subprojectileOrder;

		return rangedAttack;
	}

	/// <summary>
	/// Clears this attack's own copyFromParent flag. Each flagged child is overwritten with this
	/// attack's values, but not its subprojectiles, and then recurses into its own children.
	/// </summary>
	public void CopyValuesToSubprojectiles () {
		copyFromParent = false;
		foreach (RangedAttack currentSub in subProjectiles) {
			if (currentSub.copyFromParent) {
				CopyValuesTo(currentSub, false);
			}
			currentSub.CopyValuesToSubprojectiles();
		}
	}

	/// <summary>
	/// A rate of fire of zero inherits parentROF. Damage is scaled by radius, and secondary damage
	/// only by the ring width beyond the primary radius.
	/// </summary>
	public float getDPS(float parentROF = 1f, float fraction = 1f) {
		float rof = rateOfFire == 0 ? parentROF : rateOfFire;
		float value = 0;
		
		float primaryFraction = primaryDamage / rof;
		primaryFraction *= primaryDamageRadius > 0 ? primaryDamageRadius : 1f;
		value += primaryFraction;
		
		float secondaryFraction = secondaryDamage / rof;
		secondaryFraction *= secondaryDamageRadius > 0 ? secondaryDamageRadius - primaryDamageRadius : 1f;
		value += secondaryFraction;
		
		if (numberOfSubProjectiles > 0 && subProjectiles.Length > 0) {
			float sum = 0;
			foreach (RangedAttack currentSub in subProjectiles) {
				// Each level of subprojectiles is weighted by a third of its parent's fraction.
				// The average over sub types is multiplied by the number spawned.
				sum += currentSub.getDPS (rof, fraction / 3);
			}
			value += sum / subProjectiles.Length * numberOfSubProjectiles;
		}
		
		foreach(SpecialEffect specialEffect in specialEffects) {
			if (specialEffect.specialType == ESpecialType.KNOCK_BACK) { continue; }
			value += primaryDamage * 0.6f * specialEffect.decimalChance;
		}
		
		return value * fraction;
	}

	/// <summary>
	///  Quick way to prepopulate the caches for each customeffect in a type override towards the beginning of a level.
	///  This should be called to either isolate the actual prepopulation of resources into one frame, by being called by itself
	///  or it could be called at the same time as prepoulation of other resources - potentially causing frame drops.
	///  
	///  Also, since this iterates over all possible overrides, it will check for null and cease if there
	///  is no resource assigned.
	///
	/// </summary>
	/// <param name="rangedAttack">Ranged attack.</param>
	public static IEnumerator prepopulateProjectiles(MonoBehaviour coRoutineObject, RangedAttack rangedAttack, float multiplier = 1.0f, float parentROF = 1) {
		if (rangedAttack != null) {
			//Prepopulte this weapon with the number of resources necessary over the full range - should find a way to base this on cleanup timer as well.
			yield return new WaitForEndOfFrame();

			// Cache size covers one projectile's flight time, range divided by speed, at the given
			// fire rate. For example, range 20 at speed 10 with rate 1 needs 2.
			int numberInCache = Mathf.CeilToInt ((1 / parentROF) * (rangedAttack.range / rangedAttack.projectileSpeed) * multiplier);
			int cacheLimit = Application.targetFrameRate > 0 ? Application.targetFrameRate : numberInCache;
			if (rangedAttack.projectilePrefab != null) {
				Debug.Log ("IEnumerator: Prepopulated [" + numberInCache + "] projectiles of type [" + rangedAttack.projectilePrefab.name + "]");
				// Capped at the target frame rate when one is set (it is -1 by default).
				yield return coRoutineObject.StartCoroutine(PrefabSpawner.PrePopulateCache (coRoutineObject, 
				                                                                     rangedAttack.projectilePrefab, 
				                                                                     Mathf.Min (numberInCache, cacheLimit)));
			}

			yield return new WaitForEndOfFrame();

			if (rangedAttack.impactPrefab != null) {
				yield return coRoutineObject.StartCoroutine(PrefabSpawner.PrePopulateCache (coRoutineObject, 
				                                                                     rangedAttack.impactPrefab, 
				                                                                     Mathf.Min (numberInCache, cacheLimit)));
			}

			// What about sub-projectiles? Only spawned upon impact so will have relevant numberInCache

			if (rangedAttack.numberOfSubProjectiles != 0 && rangedAttack.subProjectiles.Length != 0) {
				// The number of subprojectiles is spread evenly across sub types as the multiplier
				// for the next level.
				float nextMultiplier = (float)rangedAttack.numberOfSubProjectiles / rangedAttack.subProjectiles.Length;
				foreach (RangedAttack subProjectile in rangedAttack.subProjectiles) {
					yield return new WaitForEndOfFrame();
					// Yielding the nested enumerator relies on Unity running it as a nested
					// coroutine.
					yield return prepopulateProjectiles(coRoutineObject, subProjectile, nextMultiplier, parentROF);
				}
			}
		}
	}
}
