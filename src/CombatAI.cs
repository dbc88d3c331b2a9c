/*
 * Runs an enemy actor's combat each frame. Update first handles a pending death or knock-back,
 * then refreshes movement, attack target, aiming and attacks in that order. Movement and target
 * choices are redone only on randomized timers. updateAttackTarget sets currentAimTarget, which
 * updateMoveTarget and updateAttack read. applyForce starts a ballistic knock-back held to the nav
 * mesh. Lethal damage leads through onDeath to an optional dying clip and then onFinalDeath, which
 * returns the object through PrefabSpawner.
 */
using UnityEngine;
using System.Collections.Generic;

public class CombatAI : Actor 
{
	private const float INITIAL_ANIM_DELAY = 2;
	public string[] movementTargetTags;
	public EAttackType attackType = EAttackType.DISTANCE_DETERMINES;
	public bool alwaysExplodeOnDeath;
	public string knockDownAnimName = string.Empty;
	public string dyingAnimName = string.Empty;
	public GameObject destroyedPrefab;
	public float movementTargetUpdateTime = 0.8f;
	public float firingTargetUpdateTime = 1.5f;
	public bool canRunAndShoot;
	protected bool hasIndirectAttack;
	/// <summary>
	/// Counts down from INITIAL_ANIM_DELAY seconds after init; updateAttackTarget picks no target
	/// until it reaches zero.
	/// </summary>
	protected float initialAnimationTimer = INITIAL_ANIM_DELAY;
	/// <summary>
	/// Seconds Update waits while the AI is dead but not dying before it calls dieQuietly.
	/// </summary>
	protected float deathConfirmation = 1;
	protected bool isFiringEnabled = true;
	protected bool isMeleeEnabled = true;
	protected bool isMovingEnabled = true;
	protected NavMeshAgent navMeshAgent;
	protected bool isBeingKnockedBack = false;
	protected bool isBeingKnockedDown = false;
	protected bool isDying = false;
	protected Vector3 knockBackVelocity = new Vector3();
	protected NavMeshHit knockBackNavMeshHit = new NavMeshHit();
	protected AnimationState knockDownAnim;
	protected AnimationState dyingAnim;
	protected float deathTimer;
	protected float maxWeaponRange;
	protected float maxMeleeRange;
	protected float currentMovementTargetUpdateTime;
	protected float currentFiringTargetUpdateTime;
	protected GameObject currentMovementTarget;
	protected bool hasKnockDownAnim;
	/// <summary>
	/// True while updateAttack has a live target, so losing that target ceases fire and forces a
	/// retarget once instead of every frame.
	/// </summary>
	protected bool hadAimTarget = false;
	protected AnimationControls animationControls;
	/// <summary>
	/// Scratch list shared by updateMoveTarget and updateAttackTarget; each one clears it before
	/// filling it.
	/// </summary>
	protected List<GameObject> targets = new List<GameObject>();

	/// <summary>
	/// Random interval between 0.66 and 1.34 times the setting. With 1.5 it falls between 0.99 and
	/// 2.01 seconds.
	/// </summary>
	protected float FiringTargetUpdateTime
	{
		get{return firingTargetUpdateTime *.66f + (firingTargetUpdateTime * (Random.value * .68f));}
	}

	protected float MovementTargetUpdateTime
	{
		get{return movementTargetUpdateTime *.66f + (movementTargetUpdateTime * (Random.value * .68f));}
	}

	/// <summary>
	/// Resets the instance for reuse by clearing death and knock-back flags, re-enabling components
	/// and the nav agent, and rolling new timers. It also derives attack ranges and animation
	/// states from the weapons and clip names.
	/// </summary>
	public override void init()
	{
		// I didn't anticipate CombatAI always having these custom transforms, so defing them here.
		if(aimTargetTransform == null)
		{
			aimTargetTransform = transform.Find("root/waist");
		}
		if(coreTransform == null)
		{
			coreTransform = transform.Find("root/waist");
		}
		base.init();

		initialAnimationTimer = INITIAL_ANIM_DELAY;
		isDying = false;
		isDead = false;
		isBeingKnockedBack = false;
		deathConfirmation = 1;
		
		isFiringEnabled = true;
		isMeleeEnabled = true;
		isMovingEnabled = true;

		BasicAnimationControls basicAnim = gameObject.GetComponent<BasicAnimationControls>();
		if(basicAnim != null)
		{
			basicAnim.enabled = true;
		}
		animationControls = gameObject.GetComponent<AnimationControls>();
		if(animationControls != null)
		{
			animationControls.enabled = true;
		}
		collider.enabled = true;
		
		navMeshAgent = gameObject.GetComponent<NavMeshAgent>();
		if(navMeshAgent != null)
		{
			navMeshAgent.enabled = true;
			navMeshAgent.speed = currentSpeed / 10.0f;
			navMeshAgent.acceleration = navMeshAgent.speed * .875f;
			navMeshAgent.destination = transform.position;
			navMeshAgent.angularSpeed = 240;
		}
		
		currentMovementTargetUpdateTime = MovementTargetUpdateTime;
		currentFiringTargetUpdateTime = FiringTargetUpdateTime;
		currentAimTarget = null;
		
		// Each range is the largest found across the auto-fire scripts. A single ARC attack sets
		// hasIndirectAttack, which skips line-of-sight checks when a target is picked.
		maxWeaponRange = 0;
		maxMeleeRange = 0;
		foreach(WeaponAutoFire w in weaponAutoFireScripts)
		{
			if(w.nextRangedAttack.locomotion == ERangedAttackLocomotion.ARC)
			{
				hasIndirectAttack = true;
			}
			maxWeaponRange = Mathf.Max(w.nextRangedAttack.range, maxWeaponRange);
			maxMeleeRange = Mathf.Max(w.nextMeleeAttack.primaryDamageRadius, maxMeleeRange);
		}
		
		if(animation != null)
		{
			// The death and knock-down clips go on layer 3 and are stopped here. Death uses
			// PingPong; knock-down uses ClampForever, so it holds its last frame until it is
			// stopped.
			if((dyingAnimName != null) && (dyingAnimName.Length > 0) && (animation[dyingAnimName] != null))
			{
				animation.Stop(dyingAnimName);
				dyingAnim = animation[dyingAnimName];
				dyingAnim.wrapMode = WrapMode.PingPong;
				dyingAnim.layer = 3;
			}
			hasKnockDownAnim = ((knockDownAnimName != null) && (knockDownAnimName.Length > 0) && (animation[knockDownAnimName] != null));
			if(hasKnockDownAnim)
			{
				animation.Stop(knockDownAnimName);
				knockDownAnim = animation[knockDownAnimName];
				knockDownAnim.wrapMode = WrapMode.ClampForever;
				knockDownAnim.layer = 3;
			}
		}
	}
	
	private void Update()
	{
		if(IsDead && !isDying)
		{
			// dieQuietly runs only once, because after the counter drops to zero or below the
			// guard no longer passes.
			if(deathConfirmation > 0)
			{
				deathConfirmation -= Time.deltaTime;
				if(deathConfirmation <= 0)
				{
					dieQuietly();
				}
			}
			return;
		}
		if(isBeingKnockedBack)
		{
			updateKnockBack();
		}
		if(isDying)
		{
			updateDeath();
		}
		else
		{
			updateSpecialConditions();
			if(navMeshAgent != null && navMeshAgent.enabled)
			{
				updateMoveTarget();
			}
			updateAttackTarget();
			updateAiming();
			updateAttack();
		}
	}

	private void updateKnockBack()
	{
		if(isBeingKnockedDown && hasKnockDownAnim)
		{
			animation.CrossFade(knockDownAnimName);
		}		
		// Velocity from applyForce is integrated with gravity. X and z snap to the nav mesh point
		// found within 10 units of the next position, while y follows the ballistic arc freely.
		knockBackVelocity += Physics.gravity * Time.deltaTime;
		Vector3 motion = knockBackVelocity * Time.deltaTime;
		Vector3 nextPosition = transform.position;

		NavMesh.SamplePosition(transform.position + motion, out knockBackNavMeshHit, 10, PrefabSpawner.navMeshAgentWalkableMask);
		bool underNavMesh = (knockBackNavMeshHit.hit && knockBackNavMeshHit.position != Vector3.zero);
		if(!underNavMesh)
		{
		 	Debug.Log("CombatAI [" + gameObject.name + "] is more than 10 units away from the nav mesh. (Oh dear god how did we got more than 10 units away from the nav mesh!?!)");
		}
		else
		{
			nextPosition.x = knockBackNavMeshHit.position.x;
			nextPosition.z = knockBackNavMeshHit.position.z;
		}

		nextPosition.y = transform.position.y + motion.y;

		transform.position = nextPosition;
		// The AI lands when it is falling and the nav mesh point is level with it or above. The
		// agent is then re-enabled unless the AI is dead, and a knock-down returns animation to
		// the controllers and restores firing and melee.
		if(knockBackVelocity.y <= 0 && underNavMesh)
		{
			if(knockBackNavMeshHit.position.y >= transform.position.y)
			{
				isBeingKnockedBack = false;
				
				if(navMeshAgent != null && !isDead)
				{
					navMeshAgent.enabled = true;
				}
				
				if(isBeingKnockedDown)
				{
					animation.Stop(knockDownAnimName);
					if(knockDownAnim != null)
					{
						BasicAnimationControls basicAnim = gameObject.GetComponent<BasicAnimationControls>();
						if(basicAnim != null)
						{
							basicAnim.enabled = true;
						}
						if(animationControls != null)
						{
							animationControls.enabled = true;
						}
					}
					isBeingKnockedDown = false;
					setCanFire(true);
					setCanMelee(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Runs every frame but chooses a new destination only when the random timer runs out; until
	/// then only the agent speed is refreshed.
	/// </summary>
	protected virtual void updateMoveTarget()
	{
		if(navMeshAgent == null || !navMeshAgent.enabled)
		{
			return;
		}
		if(!isMovingEnabled && navMeshAgent != null)
		{
			navMeshAgent.destination = transform.position;
			return;
		}
		
		navMeshAgent.speed = currentSpeed / 10.0f;
		
		if(currentMovementTargetUpdateTime > 0)
		{
			currentMovementTargetUpdateTime -= Time.deltaTime;
			return;
		}
		currentMovementTargetUpdateTime = MovementTargetUpdateTime;

		targets.Clear();
		PrefabSpawner.FindGameObjectsWithTags(movementTargetTags, ref targets);
		List<GameObjectAndDistance> sortedPlayers = SortList.SortListByDistance(targets, gameObject, true);

		if(sortedPlayers == null || sortedPlayers.Count == 0)
		{
			navMeshAgent.destination = transform.position;
			return;
		}
		
		// With an aim target, the AI either strafes (canRunAndShoot) or stands still, unless it is
		// MELEE_ONLY. Without an aim target it heads for the first sorted movement target.
		if(currentAimTarget != null && attackType != EAttackType.MELEE_ONLY)
		{
			if(canRunAndShoot)
			{
				// The gyro is placed here, turned to face the target horizontally, moved onto the
				// target, and swung 80 to 170 degrees left or right. The destination lies along
				// that heading, as far from the target as the first movement target is from this
				// AI. Example: a 90 degree swing with that target 6 units away gives a point 6
				// units to the target's side.
				aimingGyro.position = transform.position;
				Vector3 aimTarget = currentAimTarget.transform.position;
				aimTarget.y = aimingGyro.position.y;
				aimingGyro.LookAt(aimTarget);
				aimingGyro.position = currentAimTarget.transform.position;
				float randomRotation = (Random.value > .5f ? 1 : -1) * ((Random.value * 90) + 80);
				aimingGyro.eulerAngles += new Vector3(0, randomRotation, 0);
				Vector3 randomPosition = aimingGyro.position + aimingGyro.forward * Mathf.Sqrt(sortedPlayers[0].squareDistanceToObject);

				navMeshAgent.destination = randomPosition;
				currentMovementTargetUpdateTime *= 2.0f;
			}
			else
			{
				navMeshAgent.destination = transform.position;
			}
		}
		else
		{
			navMeshAgent.destination = sortedPlayers[0].objectInQuestion.transform.position;
		}
	}
	
	/// <summary>
	/// At each random interval, rescans firingTargetTags within melee range (MELEE_ONLY) or weapon
	/// range (otherwise). It takes the first candidate in the returned order that passes
	/// checkLineOfSight, or simply the first one when an indirect attack exists. Holding a target
	/// stops upper-body animation; having none resumes it.
	/// </summary>
	protected virtual void updateAttackTarget()
	{
		if(initialAnimationTimer > 0)
		{
			initialAnimationTimer -= Time.deltaTime;
			return;
		}
		// With no weapons, or with both firing and melee disabled, the target is dropped at once
		// without waiting for the timer.
		if(weaponScripts == null || weaponScripts.Length == 0 || (!isFiringEnabled && !isMeleeEnabled))
		{
			currentAimTarget = null;
			startAnimatingUpper();
			return;
		}
		
		if(currentFiringTargetUpdateTime > 0)
		{
			currentFiringTargetUpdateTime -= Time.deltaTime;
			return;
		}
		currentFiringTargetUpdateTime = FiringTargetUpdateTime;
	
		float targetRange = (attackType == EAttackType.MELEE_ONLY) ? maxMeleeRange : maxWeaponRange;
		float targetRangeSquared = targetRange * targetRange;
		
		targets.Clear();
		PrefabSpawner.FindGameObjectsWithTags(firingTargetTags, ref targets);
		List<GameObjectAndDistance> potentialsInRange = SortList.GetTargetsInRangeSorted(targets, gameObject, targetRangeSquared, true);

		if(potentialsInRange.Count >= 0)
		{
			for(int i = 0; i < potentialsInRange.Count; i++)
			{
				if(hasIndirectAttack || checkLineOfSight(potentialsInRange[i].objectInQuestion, targetRange))
				{
					if(currentAimTarget == null)
					{
						currentMovementTargetUpdateTime = 0; // this gets reset to a random value in updateMoveTarget
					}
					currentAimTarget = potentialsInRange[i].objectInQuestion;
					stopAnimatingUpper();
					return;
				}
			}
		}

		currentAimTarget = null;
		startAnimatingUpper();
	}	

	protected virtual void startAnimatingUpper()
	{
		if(!isAiming && animationControls != null && animationControls.enabled)
		{
			animationControls.startAnimatingUpper();
		}
	}

	protected virtual void stopAnimatingUpper()
	{
		if(animationControls != null && animationControls.enabled)
		{
			animationControls.stopAnimatingUpper();
		}
	
		// Every auto-fire script is also told to cease fire here, including each time
		// updateAttackTarget picks a target.
		foreach(WeaponAutoFire w in weaponAutoFireScripts)
		{
			w.ceaseFire();
		}
	}
	
	/// <summary>
	/// For each auto-fire script, melee wins when it is allowed and the target is inside
	/// maxMeleeRange; otherwise the script fires if ranged attacks are allowed and the target is
	/// inside maxWeaponRange. Example: with ranges 2 and 15, a target 1.5 away is hit in melee, one
	/// 10 away is fired on, and one 20 away gets neither.
	/// </summary>
	protected virtual void updateAttack()
	{
		if(currentAimTarget == null || !currentAimTarget.active)
		{
			// An inactive or missing target counts as lost. The first frame without a target
			// ceases fire and zeroes the firing timer so a new target is sought next frame. Melee
			// timers are reset on every frame without a target.
			if(hadAimTarget)
			{
				hadAimTarget = false;
				currentFiringTargetUpdateTime = 0.0f;
				foreach(WeaponAutoFire w in weaponAutoFireScripts)
				{
					w.ceaseFire();
				}
			}
			foreach(WeaponAutoFire w in weaponAutoFireScripts)
			{
				w.resetMeleeTime();
			}
			return;
		}
		
		hadAimTarget = true;
		float distanceToTarget = Vector3.Distance(transform.position, currentAimTarget.transform.position);
		foreach(WeaponAutoFire w in weaponAutoFireScripts)
		{
			if(isMeleeEnabled && attackType != EAttackType.DISTANCE_ONLY && distanceToTarget < maxMeleeRange)
			{
				w.updateMelee(currentAimTarget);
			}
			else if(isFiringEnabled && attackType != EAttackType.MELEE_ONLY && distanceToTarget < maxWeaponRange)
			{
				w.updateFiring(currentAimTarget);
			}
		}
		Actor targetActor = (currentAimTarget == null) ? null : currentAimTarget.GetComponent<Actor>();
		// A dead target zeroes the firing timer so the next frame picks another one.
		if(targetActor != null && targetActor.IsDead)
		{
			currentFiringTargetUpdateTime = 0.0f;
		}
	}
	
	/// <summary>
	/// Plays the dying clip until deathTimer passes the clip length, then freezes it and calls
	/// onFinalDeath, which clears isDying so this stops running.
	/// </summary>
	protected virtual void updateDeath()
	{
		animation.CrossFade(dyingAnimName);
		deathTimer += Time.deltaTime;
		if(dyingAnim.length < deathTimer)
		{
			dyingAnim.speed = 0;
			onFinalDeath();
		}
	}
	
	/// <summary>
	/// Ends special conditions from last to first so RemoveAt never shifts an item not yet visited.
	/// It then removes the rigidbody and floor probe and returns the object through
	/// PrefabSpawner.Destroy.
	/// </summary>
	public virtual void onFinalDeath()
	{
		isDying = false;
		if(rigidbody != null)
		{
			Destroy(rigidbody);
		}
		for(int i = specialConditions.Count-1; i >= 0; i--)
		{
			specialConditions[i].endEffect(gameObject);
			specialConditions.RemoveAt(i);
		}
		if(floorProbe != null)
		{
			Destroy(floorProbe.gameObject);
		}
		PrefabSpawner.Destroy(gameObject);
	}
	
	/// <summary>
	/// Shuts down movement, collision and firing, and fires any death attack whose damage is above
	/// zero. It then marks the AI dead and either starts the dying clip from its first frame or
	/// finishes at once. takeDamage calls explode first, which clears dyingAnim, so exploding AIs
	/// skip the clip.
	/// </summary>
	protected override void onDeath()
	{
		stopAnimatingUpper();
		if(navMeshAgent != null)
		{
			navMeshAgent.enabled = false;
		}
		collider.enabled = false;
		currentAimTarget = null;
		for(int i = specialConditions.Count-1; i >= 0; i--)
		{
			specialConditions[i].endEffect(gameObject);
			specialConditions.RemoveAt(i);
		}
		foreach(WeaponAutoFire w in weaponAutoFireScripts)
		{
			w.ceaseFire();
		}
		if(meleeDeathAttack.primaryDamage > 0)
		{
			MeleeAttack localMeleeAttack = applyMeleeAttackBoosts(meleeDeathAttack.GetClone());
			Weapon.FireMeleeAttack(coreTransform.gameObject, localMeleeAttack, firingTargetTags);
			if(localMeleeAttack.meleeSFXPrefab != null)
			{
				Instantiate(localMeleeAttack.meleeSFXPrefab, coreTransform.position, coreTransform.rotation);
			}
		}
		if(rangedDeathAttack.primaryDamage > 0)
		{
			RangedAttack rangedAttack = applyRangedAttackBoosts(rangedDeathAttack.GetClone());
			rangedAttack.targetTags = firingTargetTags;
			Weapon.FireRangedAttack(deathAttackSpawnPoint, rangedAttack, null, transform.position + transform.forward);
		}
		isDead = true;

		if(dyingAnim != null)
		{
			animation.Stop();
			isDying = true;
			dyingAnim.speed = 1;
			dyingAnim.time = 0;
			deathTimer = 0;
		}
		else
		{
			onFinalDeath();
		}
	}
	
	public override void setCanMove(bool canMove)
	{
		isMovingEnabled = canMove;
	}
	
	public override void setCanFire(bool canFire)
	{
		isFiringEnabled = canFire;
	}
	
	public override void setCanMelee(bool canMelee)
	{
		isMeleeEnabled = canMelee;
	}
	
	/// <summary>
	/// For any positive force the horizontal speed is 4 units per second. The upward part, minus
	/// half of gravity times the flight time, brings the arc back to its starting height. Example:
	/// force 8 gives t = 2 and, with gravity -9.81, an upward speed of 9.81.
	/// </summary>
	public override void applyForce(Vector3 direction, float force, bool doKnockDown)
	{
		if(isDead && !isDying)
		{
			return;
		}
		direction.y = 0;
		direction = direction.normalized;

		if(navMeshAgent != null && navMeshAgent.enabled)
		{
			navMeshAgent.enabled = false;
		}

		Vector3 nextPosition = transform.position + direction * force;
		// Flight time is distance over 4, so a force of 8 gives a 2-second flight; a zero force or
		// a straight up or down direction gives no flight, and no velocity.
		float timeToTarget = (Vector3.Distance(nextPosition, transform.position) / 4.0f);
		Vector3 forceVec = nextPosition - transform.position;
		if(timeToTarget > 0)
		{
			forceVec /= timeToTarget;
		}
		forceVec += (-0.5f * Physics.gravity * timeToTarget);
		knockBackVelocity = forceVec;
		
		// A dying AI still receives the new velocity, which only matters if a knock-back is
		// already under way, but no new knock-back or knock-down starts.
		if(isDead)
		{
			return;
		}

		isBeingKnockedBack = true;
		isBeingKnockedDown = doKnockDown;
		if(doKnockDown)
		{
			if(knockDownAnim != null)
			{
				stopAnimatingUpper();
			}
			setCanFire(false);
			setCanMelee(false);
		}
	}	

	/// <summary>
	/// Drops dead actors before sorting and keeps objects that have no Actor. The i-- after
	/// RemoveAt makes the loop re-check the item that slid into the removed slot.
	/// </summary>
	protected List<GameObjectAndDistance> getSortedListFromTags(string[] tags)
	{
		List<GameObject> potentials = new List<GameObject>();
		PrefabSpawner.FindGameObjectsWithTags(tags, ref potentials);
		for(int i = 0; i < potentials.Count; i++)
		{
			Actor act = potentials[i].GetComponent<Actor>();
			if(act != null && act.IsDead)
			{
				potentials.RemoveAt(i);
				i--;
			}
		}
		return SortList.SortListByDistance(potentials, gameObject, true);
	}

	public override void takeDamage(int damage)
	{
		if(isDead || isInvincible)
		{
			return;
		}

		currentHealth = Mathf.Clamp(currentHealth - damage, 0, startingHealth);
		if(currentHealth <= 0)
		{
			// Overkill explodes: with startingHealth 50, a killing hit of 120 is more than 100 and
			// explodes, while a hit of 60 only plays the death sounds.
			if(alwaysExplodeOnDeath || damage > startingHealth * 2)
			{
				explode(transform);
				Facades<AudioFacade>.Instance.playSFX(explodeSounds);
			}
			else
			{
				Facades<AudioFacade>.Instance.playSFX(deathSounds);
			}
			onDeath();
		}
	}

	/// <summary>
	/// Spawns either the generic explosion effect at the core or destroyedPrefab at this transform,
	/// playing its Explode clip from the start when it has one.
	/// </summary>
	protected virtual void explode(Transform transformToExplode)
	{
		if(destroyedPrefab == null)
		{
			PrefabSpawner.Spawn(ResourceLoader.Instance.explodeFxPrefab, coreTransform.position, transform.rotation);
		}
		else
		{
			GameObject destroyedBody = PrefabSpawner.Spawn(destroyedPrefab, transform.position, transform.rotation);
			if(destroyedBody.animation != null && destroyedBody.animation["Explode"] != null)
			{
				destroyedBody.animation.Stop();
				AnimationState explodeAnim = destroyedBody.animation["Explode"];
				explodeAnim.time = 0;
				destroyedBody.animation.clip = explodeAnim.clip;
				destroyedBody.animation.Play();
			}
		}
		dyingAnim = null;
	}
	
	/// <summary>
	/// Editor preview of attack reach. Outside play mode with no aim target, a temporary target 2
	/// units ahead and 1 unit up is used. Melee arcs are drawn when the target is in melee reach,
	/// otherwise a red line runs from each spawn point in ranged reach. The temporary objects are
	/// destroyed before returning.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		if(weaponScripts == null || weaponScripts.Length == 0)
		{
			weaponScripts = gameObject.GetComponentsInChildren<Weapon>();
		}
		GameObject attackTarget;
		bool isTemp = false;
		if(currentAimTarget == null && !Application.isPlaying)
		{
			attackTarget = new GameObject();
			attackTarget.transform.position = transform.position + transform.forward * 2.0f;
			attackTarget.transform.position = attackTarget.transform.position + new Vector3(0, 1, 0);
			attackTarget.gameObject.name = "tempAttackTargetForGizmos";
			isTemp = true;
		}
		else
		{
			attackTarget = currentAimTarget;
		}
		if(attackTarget == null)
		{
			return;
		}
		float distanceToTarget = Vector3.Distance(attackTarget.transform.position, transform.position);
		Transform gyro = new GameObject().transform;
		gyro.gameObject.name = "TempTargetingGyro";
		foreach(Weapon w in weaponScripts)
		{
			if(w == null)
			{
				continue;
			}
			Transform localTarget = attackTarget.transform;
			Actor act = attackTarget.GetComponent<Actor>();
			if(act != null)
			{
				localTarget = act.getAimTarget();
			}
			if(attackType != EAttackType.DISTANCE_ONLY && distanceToTarget < w.meleeAttack.primaryDamageRadius)
			{
				if(w.meleeAttackOrigin != null)
				{
					drawArc(gyro, localTarget, w.meleeAttack.primaryDamageRadius, w.meleeAttackOrigin.transform, w.meleeAttack.primaryDamageArc, 6, Color.red);
					if(w.meleeAttack.secondaryDamageArc > 0)
					{
						drawArc(gyro, localTarget, w.meleeAttack.secondaryDamageRadius, w.meleeAttackOrigin.transform, w.meleeAttack.secondaryDamageArc, 6, Color.yellow); 
					}
				}
			}
			else if(attackType != EAttackType.MELEE_ONLY && distanceToTarget < w.rangedAttack.range)
			{
				if(w.projectileSpawnpoint == null)
				{
					continue;
				}
				gyro.position = w.projectileSpawnpoint.position;
				gyro.parent = w.projectileSpawnpoint;
				gyro.LookAt(localTarget);
				Gizmos.color = Color.red;
				Gizmos.DrawLine(w.projectileSpawnpoint.position, localTarget.position);
			}
		}
		if(isTemp)
		{
			DestroyImmediate(attackTarget);
		}
		DestroyImmediate(gyro.gameObject);
	}
}
