/*
 * Weapon component holding a ranged and a melee attack configuration, plus static helpers that
 * resolve attacks. Melee attacks hit at once by scanning tagged live actors in order of distance
 * and testing radius and arc. Ranged attacks spawn a projectile whose layer is derived from the
 * owner's layer, then may spawn sub-projectiles through FireRangedAttackSubProjectiles, which
 * calls FireRangedAttack again for each one. Both hit handlers apply integer damage, then turn
 * knock-back effects into force and pass other effects on per target.
 */
using UnityEngine;
using System.Collections.Generic;

public class Weapon : ProjectileSpawner
{
	/// <summary>
	/// Fixed layer indices compared against gameObject.layer in the switch helpers; the raycast
	/// masks look layers up by name instead, so both must agree with the project's layer settings.
	/// </summary>
	public const int SCENERY_LAYER = 18;
	public const int PLAYER_LAYER = 8;
	public const int PLAYER_PROJECTILE_LAYER = 9;
	public const int SQUADMATE_LAYER = 10;
	public const int ENEMY_LAYER = 11;
	public const int ENEMY_PROJECTILE_LAYER = 12;
	public const int ENVIROMENT_PROJECTILE_LAYER = 24;
	
	public WeaponCategory weaponCategory;
	
	//weapon assets
	public Transform muzzleFlashPosition;
	public GameObject muzzleFlashPrefab;
	public AudioAndVolume[] rangedAttackSoundEffects;
	public AudioAndVolume[] loopSoundEffectLoop;
	public AudioAndVolume loopSoundEffectStart;
	
	//attack properties
	public RangedAttack rangedAttack;
	public GameObject meleeAttackOrigin;
	public MeleeAttack meleeAttack;
	public StartingAvalibilty startingAvalibility = StartingAvalibilty.NOT_OWNED_BY_DEFAULT;
	public int currencyValue = 100;
	
	
	/// <summary>
	/// Indexed by the integer value of weaponCategory in weaponCategoryName, so the order must
	/// match the WeaponCategory enum.
	/// </summary>
	public static string[] WEAPON_CATEGORY_STRINGS = new string[] {
		"default",
		"seasonTwoWeapon",
		"weaponPackOne",
		"weaponPackTwo",
		"weaponPackThree",
		"weaponPackFour",
		"weaponPackFive",
		"weaponPackSix",
		"weaponPackSeven",
		"weaponPackEight",
		"weaponPackNine",
		"weaponPackTen",
		"breakoutVillainWeapons",
	};
	
	public RangedAttack generateBaseRangedAttack()
	{
		return rangedAttack.GetClone();	
	}
	
	public MeleeAttack generateBaseMeleeAttack()
	{
		return meleeAttack.GetClone();	
	}
	
	public float powerLevel
	{
		get
		{
			// With no ranged attack the power is a flat 1; otherwise meleeAttack must also be set.
			if (rangedAttack == null)
			{
				return 1;
			}
			
			float range = rangedAttack.range / 10.0f;
			// Each DPS is weighted by reach divided by 10: ranged range 20 with DPS 15 gives 30,
			// melee radius 5 with DPS 10 adds 5, for 35 in total.
			float totalPower = rangedAttack.getDPS(1f, 1f) * range;
			
			range = meleeAttack.primaryDamageRadius / 10.0f;
			totalPower += meleeAttack.getDPS() * range;				
			
			return totalPower;
		}
	}
		
	public static void FireMeleeAttack( GameObject origin, MeleeAttack meleeAttack, string[] targetTags)
	{
		// Candidates are every object carrying one of the target tags, narrowed to live actors
		// below.
		List<GameObject> sourceTargets = new List<GameObject>();
		sourceTargets.AddRange(PrefabSpawner.FindGameObjectsWithTag(targetTags));
		
		for ( int i = 0; i < sourceTargets.Count; i++ )
		{
			//get rid of null/destroyed objects or dead actors
			if ( sourceTargets[i] == null )
			{
				sourceTargets.RemoveAt(i);
				// Stepping back after RemoveAt makes the element that shifted into slot i get
				// checked too.
				i--;
			}
			else
			{
				Actor targetActor = sourceTargets[i].GetComponent<Actor>();
				if ( targetActor == null || targetActor.IsDead )
				{
					sourceTargets.RemoveAt(i);
					i--;
				}
			}
		}
		
		// The break further down relies on this list running nearest first.
		List<GameObjectAndDistance> targetList = SortList.SortListByDistance(sourceTargets, origin, true);
		
		// The radii are distances, squared here to compare with squareDistanceToObject (a radius
		// of 3 reaches 3 units).
		float maxRange = Mathf.Max(meleeAttack.primaryDamageRadius, meleeAttack.secondaryDamageRadius);
		
		for ( int i = 0; i < targetList.Count; i++ )
		{
			if (targetList[i].squareDistanceToObject < maxRange * maxRange )
			{
				Actor target = targetList[i].objectInQuestion.GetComponent<Actor>();
				if (target != null)
				{
					// Vector3.Angle measures from the origin's forward to the target's core, so
					// each arc is a half-angle: an arc of 45 hits anything within 45 degrees
					// either side.
					float impactAngle = Mathf.Abs(Vector3.Angle(target.coreTransform.position - origin.transform.position, origin.transform.forward));					
					// Primary is tested first, so a target inside both zones takes only primary
					// damage. With a primary radius of 2 and arc of 30, and a secondary radius of
					// 4 and arc of 90, a target 3 away at 20 degrees takes secondary damage.
					if ( targetList[i].squareDistanceToObject < meleeAttack.primaryDamageRadius * meleeAttack.primaryDamageRadius && impactAngle < meleeAttack.primaryDamageArc )
					{
						meleeAttackHit(true, targetList[i].objectInQuestion, meleeAttack, target.coreTransform.position - origin.transform.position);
					}
					else if ( targetList[i].squareDistanceToObject < meleeAttack.secondaryDamageRadius * meleeAttack.secondaryDamageRadius && impactAngle < meleeAttack.secondaryDamageArc)
					{
						meleeAttackHit(false, targetList[i].objectInQuestion, meleeAttack, target.coreTransform.position - origin.transform.position);
					}
				}
				
			}
			else
			{
				// Once one target lies past the larger radius, every later one does too, because
				// the list is sorted by distance.
				break;	
			}
		}
	}
	
	public static void rangedAttackHit(bool isPrimaryDamage, GameObject objectHit, RangedAttack attack, Vector3 impactDirection )
	{
		Actor target = objectHit.GetComponent<Actor>();
		if ( target == null )
		{
			return;	
		}
		
		// The float damage is truncated, so 12.9 deals 12.
		int damageDone = isPrimaryDamage ? (int)attack.primaryDamage : (int)attack.secondaryDamage;
		
		target.takeDamage( damageDone );
		
		//take care of special effects
		foreach ( SpecialEffect effect in attack.specialEffects)
		{
			if ( effect.doesEffect() && !target.doesResist(effect.specialType) )
			{
				
				if ( effect.specialType == ESpecialType.KNOCK_BACK || effect.specialType == ESpecialType.KNOCK_DOWN)
				{
					
					// Knock back pushes with force 2 and knock down with force 4, and only knock
					// down sets the final flag.
					target.applyForce( impactDirection, effect.specialType == ESpecialType.KNOCK_BACK ? 2f : 4f, effect.specialType == ESpecialType.KNOCK_DOWN );
				}
				else
				{
					// Other effects are passed to the target through clone() with weaponDamage set
					// to the damage just dealt.
					SpecialEffect effectClone = effect.clone();
					effectClone.weaponDamage = damageDone;
					target.gainSpecialEffect( effectClone );
				}                       
			}
		}   
	}
	
	public static void meleeAttackHit(bool isPrimaryDamage, GameObject objectHit, MeleeAttack attack, Vector3 impactDirection)
	{
		// Same damage and effect handling as rangedAttackHit, fed from a MeleeAttack.
		Actor target = objectHit.GetComponent<Actor>();
		if ( target == null )
		{
			return;	
		}
		
		int damageDone = isPrimaryDamage ? (int)attack.primaryDamage : (int)attack.secondaryDamage;
		
		target.takeDamage( damageDone );
		
		//take care of special effects
		foreach ( SpecialEffect effect in attack.specialEffects)
		{
			if ( effect.doesEffect() && !target.doesResist(effect.specialType) )
			{
				if ( effect.specialType == ESpecialType.KNOCK_BACK || effect.specialType == ESpecialType.KNOCK_DOWN)
				{
					target.applyForce( impactDirection, effect.specialType == ESpecialType.KNOCK_BACK ? 2f : 4f, effect.specialType == ESpecialType.KNOCK_DOWN );
				}
				else
				{
					SpecialEffect effectClone = effect.clone();
					effectClone.weaponDamage = damageDone;
					target.gainSpecialEffect( effectClone );
				}
			}
		}   	
	}
	
	public static void FireRangedAttack( ProjectileSpawner weaponScript, RangedAttack rangedAttack, Transform target, Vector3 targetLocation)
	{
		// No rotation change, no offset and no chain history, so this starts a fresh chain.
		FireRangedAttack(weaponScript, rangedAttack, target, targetLocation, Vector3.zero, Vector3.zero );
	}
	
	/// <summary>
	/// Spawns one projectile on a layer chosen from the owner's layer, aims it, then fires SPREAD
	/// sub-projectiles straight away (the projectile fires the rest where it hits).
	/// previousChainTargets is passed on so chains do not revisit targets.
	/// </summary>
	static void FireRangedAttack( ProjectileSpawner weaponScript, RangedAttack rangedAttack, Transform target, Vector3 targetLocation, Vector3 rotationEulerModifier, Vector3 spawnPointOffset, List<GameObject> previousChainTargets = null )
	{
		//setup projectile
		GameObject projectile = PrefabSpawner.Spawn(rangedAttack.projectilePrefab, weaponScript.projectileSpawnpoint.position + spawnPointOffset, weaponScript.projectileSpawnpoint.rotation );
		// The modifier is added to the spawn point's rotation for targets that are not aimed at
		// directly.
		if ( rotationEulerModifier != Vector3.zero )
		{
			projectile.transform.eulerAngles = projectile.transform.eulerAngles + rotationEulerModifier;
		}
		
		// Player, squadmate and their projectiles give the player projectile layer, enemies give
		// the enemy one, and anything else gives the environment projectile layer.
		projectile.layer = GetLayerFromOwnerLayerForProjectile(weaponScript.gameObject.layer);
			
		Projectile p = projectile.GetComponent<Projectile>();
		
		//if target is defined and rangedAttack.locomotion != ERangedAttackLocomotion.ARC,
		//we can give projectile an aimTarget which it can then use to adjust vertical position	
		Vector3 initialRot = Vector3.zero;
		// ARC projectiles and shots without a target fly to the fixed targetLocation instead.
		if ( target != null && rangedAttack.locomotion != ERangedAttackLocomotion.ARC )
		{			
			Actor actor = target.GetComponent<Actor>();			
			Transform aimTarget = null;
			// Bolts and targets with no Actor home on the transform itself, while actors supply an
			// aim point based on accuracy and projectile speed.
			if ( actor == null || p as Bolt != null )
			{
				aimTarget = target;
			}
			else
			{
				//init aiming
				aimTarget = actor.getAimTarget(weaponScript.projectileSpawnpoint, rangedAttack.aimingAccuracy, rangedAttack.projectileSpeed);				
				initialRot = projectile.transform.eulerAngles;
				// LookAt discards the modifier applied above, so it is added again afterwards.
				projectile.transform.LookAt( aimTarget.position ); //aim projectile at location
				
				if ( rotationEulerModifier != Vector3.zero )
				{
					projectile.transform.eulerAngles = projectile.transform.eulerAngles + rotationEulerModifier;
				}
				
				// initialRot holds how far aiming turned the projectile, for example 15 on y when
				// spawned at yaw 0 and aimed at yaw 15, and spread sub-projectiles inherit it as
				// their rotational modifier.
				initialRot = projectile.transform.eulerAngles - initialRot;
			}			
			
			p.init(weaponScript.projectileSpawnpoint, aimTarget, rangedAttack, previousChainTargets, rangedAttack.targetTags); //init projectile with location and specific target 
		}
		else
		{
			p.init(weaponScript.projectileSpawnpoint, targetLocation, rangedAttack, previousChainTargets, rangedAttack.targetTags); //init projectile with location and specific target 
		}

		//do we have subprojectiles?
		if ( rangedAttack.numberOfSubProjectiles > 0 && rangedAttack.subProjectiles != null && rangedAttack.subProjectiles.Length > 0 )
		{			
			switch(rangedAttack.subProjectileType)
			{
			case ESubProjectileType.SPREAD:
				FireRangedAttackSubProjectiles(weaponScript, rangedAttack, target, target == null ? targetLocation :target.position, projectile, previousChainTargets, Vector3.zero, initialRot);					
				break;
			}			
		}   
	}
	
	public static void FireRangedAttackSubProjectiles(ProjectileSpawner weaponScript, RangedAttack rangedAttack, Transform target, Vector3 targetLocation, GameObject projectile, List<GameObject> previousChainTargets, Vector3 rotationalMod)
	{
		// Overload with no collision normal, so sub-projectiles spawn with no offset unless their
		// type sets one.
		FireRangedAttackSubProjectiles(weaponScript, rangedAttack, target, targetLocation, projectile, previousChainTargets, Vector3.zero, rotationalMod);
	}
	
	public static void FireRangedAttackSubProjectiles(ProjectileSpawner weaponScript, RangedAttack rangedAttack, Transform target, Vector3 targetLocation, GameObject projectile, List<GameObject> previousChainTargets, Vector3 collisionNormal, Vector3 rotationalMod)
	{
		// A temporary gyro transform is only used to turn angles into directions. It is created
		// when any sub-attack is not homing, except for SPLIT_ON_COLLISION, which matches every
		// branch below that reads it.
		Transform targetingGyro = null;
		bool destroyTargetingGyro = false;
		if ( rangedAttack.subProjectileType != ESubProjectileType.SPLIT_ON_COLLISION )
		{
			for ( int i = 0; i < rangedAttack.subProjectiles.Length; i++ )
			{
				if ( rangedAttack.subProjectiles[i].locomotion != ERangedAttackLocomotion.HOMING )
				{
					targetingGyro = new GameObject().transform;				
					targetingGyro.name = "tempSubProjectileTargetingGyro";
					targetingGyro.position = weaponScript.projectileSpawnpoint.position;
					destroyTargetingGyro = true;
					break;	
				}	
			}
		}	
		
		List<GameObject> chainTargetList = null;	
		List<GameObject> allTargetsList = null;
		// Chains exclude every earlier chain target plus the current one, and choose from all
		// objects with the target tags.
		if ( rangedAttack.subProjectileType == ESubProjectileType.CHAIN )
		{
			chainTargetList = new List<GameObject>();
			if ( previousChainTargets != null )
			{
				chainTargetList.AddRange(previousChainTargets);
			}
			
			if ( target != null )
			{
				chainTargetList.Add(target.gameObject);
			}
			
			allTargetsList = new List<GameObject>();
			allTargetsList.AddRange(PrefabSpawner.FindGameObjectsWithTag(rangedAttack.targetTags));
		}		
		
		for ( int i = 0; i < rangedAttack.numberOfSubProjectiles; i++ )
		{
			Vector3 localRotationalMod = Vector3.zero;	
			Vector3 spawnOffset = collisionNormal;
			// Sub-projectiles split into a negative and a positive half. With four of them, i from
			// 0 to 3 gives multipliers -1, -2, +1, +2. With three, the half size is 1, so every
			// multiplier is 1 and the signs are -, +, +. A count of 1 is handled separately
			// because the half size of 0 would make the modulo divide by zero.
			bool isUpperHalf = i >= rangedAttack.numberOfSubProjectiles / 2;
			float variationMult = rangedAttack.numberOfSubProjectiles == 1 ? 1 : i % (rangedAttack.numberOfSubProjectiles / 2) + 1.0f;
			
			RangedAttack spawnAttack = null;
			switch(rangedAttack.subprojectileOrder)
			{
			case ESubProjectileOrder.CYCLE:
				// The index wraps around, so with two entries, five sub-projectiles use 0, 1, 0,
				// 1, 0.
				spawnAttack = rangedAttack.subProjectiles[i % rangedAttack.subProjectiles.Length];
				break;
			case ESubProjectileOrder.RANDOM:
				spawnAttack = rangedAttack.subProjectiles[Mathf.FloorToInt(Random.Range(0f,rangedAttack.subProjectiles.Length))];
				break;
			case ESubProjectileOrder.PING_PONG:
				// Even passes run the indices forward, odd passes backwards.
				bool directionFlag = Mathf.Floor((float)i / rangedAttack.subProjectiles.Length) % 2 == 0;
				// With three entries, i from 0 to 5 picks 0, 1, 2, 2, 1, 0.
				int index = i % rangedAttack.subProjectiles.Length;
				spawnAttack = rangedAttack.subProjectiles[directionFlag ? index : rangedAttack.subProjectiles.Length - 1 - index];
				break;
			}
			
			switch(rangedAttack.subProjectileType)
			{
			case ESubProjectileType.SPREAD:				
				// This is a yaw offset from the parent's variation: with a variation of 10 and
				// four sub-projectiles it gives -10, -20, +10 and +20 degrees.
				localRotationalMod.y = variationMult * rangedAttack.degreesOrDistanceVariation * (isUpperHalf ? 1 : -1);			
				
				if ( spawnAttack.locomotion != ERangedAttackLocomotion.HOMING )
				{					
					targetingGyro.eulerAngles = weaponScript.projectileSpawnpoint.eulerAngles + localRotationalMod;
					// A non-homing sub-projectile drops its target and flies to a point 3 times
					// its own variation ahead along the turned direction, so a variation of 5
					// gives 15 units.
					targetLocation = weaponScript.projectileSpawnpoint.position + targetingGyro.forward * 3.0f * spawnAttack.degreesOrDistanceVariation;				
					target = null;
				}
				break;	
				
			case ESubProjectileType.PARALLEL:				
				// Sub-projectiles are shifted sideways along the spawn point's right axis and keep
				// their rotation, for example 2 units left and right when the variation is 2.
				spawnOffset = weaponScript.projectileSpawnpoint.transform.right * variationMult * rangedAttack.degreesOrDistanceVariation * (isUpperHalf ? 1 : -1);				
				break;	
				
			case ESubProjectileType.CLUSTER:				
				// Yaws are spaced evenly around a full circle, so four sub-projectiles use 0, 90,
				// 180 and 270. The gyro then takes these as world angles, not angles relative to
				// the spawn point.
				localRotationalMod.y = i * (360.0f / rangedAttack.numberOfSubProjectiles);
				
				if ( spawnAttack.locomotion != ERangedAttackLocomotion.HOMING )
				{					
					targetingGyro.eulerAngles = localRotationalMod;
					targetLocation = weaponScript.projectileSpawnpoint.position + targetingGyro.forward * 3.0f * spawnAttack.degreesOrDistanceVariation;
					target = null;				
				}
				break;	
					
			case ESubProjectileType.CHAIN:
				// Picks a random live candidate not already chained, within the sub-attack's range
				// and cone.
				Transform chainTarget = SelectTarget(allTargetsList.ToArray(), chainTargetList, spawnAttack.range, weaponScript.projectileSpawnpoint, spawnAttack.degreesOrDistanceVariation);	
				if ( chainTarget != null )
				{
					// Recording the target here keeps later iterations, and the chain passed on to
					// the spawned projectile, from choosing it again.
					chainTargetList.Add(chainTarget.gameObject);
					target = chainTarget;
					
					if ( spawnAttack.locomotion != ERangedAttackLocomotion.HOMING )
					{					
						Actor chainActor = chainTarget.gameObject.GetComponent<Actor>();
						targetingGyro.LookAt(chainActor == null ? target : chainActor.getAimTarget(null, 1, 5));		
						// The projectile spawns one unit toward the target, kept level when the
						// target has no Actor.
						spawnOffset = targetingGyro.forward;
						
						if ( chainActor == null )
						{
							spawnOffset.y = 0;
						}				
						// Only the yaw difference from the spawn point is used to turn the
						// projectile toward the target.
						localRotationalMod.y = (targetingGyro.eulerAngles - weaponScript.projectileSpawnpoint.eulerAngles).y;
					}
				}
				else
				{
					// When no target is left, the remaining sub-projectiles are skipped. The gyro
					// is destroyed here because the return bypasses the cleanup at the end.
					if ( destroyTargetingGyro )
					{
						Destroy(targetingGyro.gameObject);
					}
					return;	
				}
			
				break;
			}
			
			// The parent's tags are written onto the sub-attack entry itself, so they stay there
			// for later shots.
			spawnAttack.targetTags = rangedAttack.targetTags;
			
			// The local turn adds to the inherited rotation, and the updated chain list is passed
			// on.
			FireRangedAttack( weaponScript, spawnAttack, target,targetLocation, localRotationalMod + rotationalMod, spawnOffset, chainTargetList );
		}		
		
		if ( destroyTargetingGyro )
		{
			Destroy(targetingGyro.gameObject);
		}
	}
	
	public static Transform SelectTarget( GameObject[] targets, float range, Transform firingPosition, float maxDegreesVariance, GameObject existingTarget = null )
	{
		// Overload with no exclusions.
		return SelectTarget(targets, null, range, firingPosition, maxDegreesVariance, existingTarget);
	}
	
	public static Transform SelectTarget( GameObject[] targets, List<GameObject> excludeList, float range, Transform firingPosition, float maxDegreesVariance, GameObject existingTarget = null )
	{
		//get local list
		List<GameObject> localTargets = new List<GameObject>(targets);
		
		if ( excludeList != null )
		{
			foreach ( GameObject g in excludeList )
			{
				if ( localTargets.Contains(g) )
					localTargets.Remove(g);
			}	
		}
		
		//remove dead, destroyed, hidden targets
		for ( int i = 0; i < localTargets.Count; i++ )
		{
			if ( localTargets[i] == null || localTargets[i].activeInHierarchy == false )
			{
				localTargets.RemoveAt(i);
				i--;
			}
			else
			{
				Actor a = localTargets[i].GetComponent<Actor>();	
				if ( a != null && a.IsDead )
				{
					localTargets.RemoveAt(i);
					i--;
				}
			}
		}
		
		//take care of range, cache square range to avoid sqrt calcs
		float maxSquareRange = Mathf.Pow(range,2);
		GameObjectAndDistance targetDistance = null;
		for ( int i = 0; i < localTargets.Count; i++ )
		{
			targetDistance = new GameObjectAndDistance(localTargets[i], firingPosition.gameObject);
			if ( targetDistance.squareDistanceToObject > maxSquareRange )
			{
				localTargets.RemoveAt(i);
				i--;	
			}
		}
		
		//take care of cone of fire
		if ( maxDegreesVariance < 180 && maxDegreesVariance > 0 )
		{
			Vector2 variance2DSource = new Vector2(firingPosition.position.x, firingPosition.position.z);
			Vector2 forward2D = new Vector2(firingPosition.forward.x, firingPosition.forward.z);
			
			for ( int i = 0; i < localTargets.Count; i++ )
			{
				Vector2 variance2DCompare = new Vector2(localTargets[i].transform.position.x, localTargets[i].transform.position.z);
				float angle = Mathf.Abs(Vector2.Angle(variance2DCompare - variance2DSource, forward2D));
				
				if ( angle > maxDegreesVariance )
				{
					localTargets.RemoveAt(i);
					i--;
				}
			}
		}
		
		// An existingTarget that passed every filter is returned instead of a random pick.
		if ( existingTarget != null && localTargets.Count != 0)
		{
			foreach ( GameObject target in localTargets )
			{
				if ( target == existingTarget )
				{
					return target.transform;	
				}
			}
		}
		
		// The integer Random.Range excludes its maximum, so any surviving candidate may be chosen.
		return localTargets.Count == 0 ? null : localTargets[Random.Range(0, localTargets.Count)].transform;
	}
	
	public static int GetLayerMaskFromLayerForTargetingRaycast( int layer )
	{
		// Player-side layers hit enemies, default, scenery and destructable items, while
		// enemy-side layers hit the player, allies, default and scenery. Any other layer gets mask
		// 0, which no raycast hits.
		switch(layer)
		{
		case PLAYER_LAYER:
		case PLAYER_PROJECTILE_LAYER:
		case SQUADMATE_LAYER:
			return 1 << LayerMask.NameToLayer("Enemy") | 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("Scenery") | 1 << LayerMask.NameToLayer("DestructableItem");
		
		case ENEMY_LAYER:
		case ENEMY_PROJECTILE_LAYER:
			return 1 << LayerMask.NameToLayer("Player") | 1 << LayerMask.NameToLayer("PlayerAlly") | 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("Scenery");
		default:
			return 0;
		}
	}
	
	public static int GetLayerFromOwnerLayerForProjectile( int ownerLayer )
	{
		switch(ownerLayer)
		{
		case PLAYER_LAYER:
		case PLAYER_PROJECTILE_LAYER:
		case SQUADMATE_LAYER:
			return PLAYER_PROJECTILE_LAYER;
		case ENEMY_LAYER:
		case ENEMY_PROJECTILE_LAYER:
			return ENEMY_PROJECTILE_LAYER;
		default:
			return ENVIROMENT_PROJECTILE_LAYER;
		}		
	}
	
	public static int GetLayerMaskForDefaultOnly()
	{
		// Mask for default and scenery geometry only.
		return 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("Scenery");
	}
	
	void OnDrawGizmosSelected()
	{
		// Unity calls this only while the object is selected in the editor, so sub-projectile
		// values are copied only then.
		rangedAttack.CopyValuesToSubprojectiles();
	}

	public string weaponCategoryName
	{
		get
		{
			// A category value past the end of WEAPON_CATEGORY_STRINGS throws.
			return WEAPON_CATEGORY_STRINGS[(int)weaponCategory];
		}
	}
}
