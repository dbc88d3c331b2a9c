using UnityEngine;

/// <summary>
/// Fires one weapon of an actor on its own timers. The owner calls updateFiring or updateMelee
/// every frame with its target; the weapon attacks whenever its timer has run down and canFire is
/// set. The next attack is taken from the weapon with the owner's boosts each time, so boosts
/// gained or lost between shots count.
/// </summary>
public class WeaponAutoFire {
	public Weapon weaponScript;
	public bool canFire = true;
	public RangedAttack nextRangedAttack;
	public MeleeAttack nextMeleeAttack;

	private Actor owner;
	private float firingTime;
	private float meleeTime;
	private bool isLoopPlaying;

	/// <summary>
	/// Without doSetFiringTimeToZero the first shot waits a full rate of fire, as after a weapon
	/// swap.
	/// </summary>
	public WeaponAutoFire(Weapon weaponScript, Actor owner, bool doSetFiringTimeToZero) {
		this.weaponScript = weaponScript;
		this.owner = owner;
		generateNextRangedAttack();
		generateNextMeleeAttack();
		firingTime = doSetFiringTimeToZero ? 0f : nextRangedAttack.rateOfFire;
		resetMeleeTime();
	}

	/// <summary>
	/// Counts down and fires at the target when ready. CombatAI picks melee or ranged itself; the
	/// hero's controller only calls this, so for the hero an actor within melee reach is struck
	/// instead, when the weapon has a melee attack.
	/// </summary>
	public void updateFiring(GameObject target) {
		firingTime -= Time.deltaTime;
		if(!canFire || target == null) {
			ceaseFire();
			return;
		}

		if(owner as PlayerController != null && isInMeleeReach(target)) {
			updateMelee(target);
			return;
		}

		if(firingTime > 0 || nextRangedAttack.projectilePrefab == null || weaponScript.projectileSpawnpoint == null) {
			return;
		}

		Weapon.FireRangedAttack(weaponScript, nextRangedAttack, target.transform, target.transform.position);
		if(weaponScript.muzzleFlashPrefab != null) {
			Transform muzzle = weaponScript.muzzleFlashPosition != null ? weaponScript.muzzleFlashPosition : weaponScript.projectileSpawnpoint;
			GameObject flash = PrefabSpawner.Spawn(weaponScript.muzzleFlashPrefab, muzzle.position, muzzle.rotation);
			flash.transform.parent = muzzle;
		}
		playFiringSound();

		// A rate of fire of zero fires every frame.
		firingTime = nextRangedAttack.rateOfFire;
		generateNextRangedAttack();
	}

	/// <summary>
	/// Counts down and strikes the target when ready. The strike lands where the melee origin
	/// faces; the owner's aiming parts turn it to the target.
	/// </summary>
	public void updateMelee(GameObject target) {
		meleeTime -= Time.deltaTime;
		if(!canFire || target == null || meleeTime > 0) {
			return;
		}

		GameObject origin = meleeOrigin;
		Weapon.FireMeleeAttack(origin, nextMeleeAttack, owner.firingTargetTags);

		if(owner.animation != null && !string.IsNullOrEmpty(nextMeleeAttack.animationName) && owner.animation[nextMeleeAttack.animationName] != null) {
			owner.animation[nextMeleeAttack.animationName].wrapMode = nextMeleeAttack.doPingPongAnim ? WrapMode.PingPong : WrapMode.Once;
			owner.animation.CrossFade(nextMeleeAttack.animationName);
		}
		if(nextMeleeAttack.meleeSFXPrefab != null) {
			Transform effectPoint = nextMeleeAttack.meleeSFXSpawnPoint != null ? nextMeleeAttack.meleeSFXSpawnPoint : origin.transform;
			PrefabSpawner.Spawn(nextMeleeAttack.meleeSFXPrefab, effectPoint.position, effectPoint.rotation);
		}
		if(Facades<AudioFacade>.Instance != null) {
			Facades<AudioFacade>.Instance.playSFX(nextMeleeAttack.soundEffects, weaponScript.audio);
		}
		if(nextMeleeAttack.selfHarmDamage > 0) {
			owner.takeDamage((int)nextMeleeAttack.selfHarmDamage);
		}

		resetMeleeTime();
		generateNextMeleeAttack();
	}

	/// <summary>
	/// Stops a looping firing sound. The timers are kept, so stopping and starting again cannot
	/// fire faster than the rate of fire.
	/// </summary>
	public void ceaseFire() {
		if(isLoopPlaying) {
			isLoopPlaying = false;
			if(weaponScript != null && weaponScript.audio != null) {
				weaponScript.audio.Stop();
			}
		}
	}

	/// <summary>
	/// The next strike waits a full melee rate (one second when none is set).
	/// </summary>
	public void resetMeleeTime() {
		meleeTime = nextMeleeAttack.rateOfFire > 0 ? nextMeleeAttack.rateOfFire : 1f;
	}

	/// <summary>
	/// Measured as Weapon.FireMeleeAttack measures its hits: squared distance from the melee
	/// origin against the primary radius squared.
	/// </summary>
	private bool isInMeleeReach(GameObject target) {
		if(nextMeleeAttack.primaryDamage <= 0 || target.GetComponent<Actor>() == null) {
			return false;
		}
		return new GameObjectAndDistance(target, meleeOrigin).squareDistanceToObject < nextMeleeAttack.primaryDamageRadius * nextMeleeAttack.primaryDamageRadius;
	}

	private GameObject meleeOrigin {
		get { return weaponScript.meleeAttackOrigin != null ? weaponScript.meleeAttackOrigin : owner.coreTransform.gameObject; }
	}

	private void playFiringSound() {
		if(Facades<AudioFacade>.Instance == null) {
			return;
		}
		// Weapons with a firing loop start it once and keep it going until ceaseFire.
		if(weaponScript.loopSoundEffectLoop != null && weaponScript.loopSoundEffectLoop.Length > 0 && weaponScript.audio != null) {
			if(!isLoopPlaying) {
				isLoopPlaying = true;
				if(weaponScript.loopSoundEffectStart != null) {
					Facades<AudioFacade>.Instance.playSFX(weaponScript.loopSoundEffectStart, weaponScript.audio);
				}
				weaponScript.audio.clip = weaponScript.loopSoundEffectLoop[Random.Range(0, weaponScript.loopSoundEffectLoop.Length)].soundEffect;
				weaponScript.audio.loop = true;
				weaponScript.audio.Play();
			}
			return;
		}
		Facades<AudioFacade>.Instance.playSFX(weaponScript.rangedAttackSoundEffects, weaponScript.audio);
	}

	private void generateNextRangedAttack() {
		nextRangedAttack = owner.applyRangedAttackBoosts(weaponScript.generateBaseRangedAttack());
		nextRangedAttack.targetTags = owner.firingTargetTags;
	}

	private void generateNextMeleeAttack() {
		nextMeleeAttack = owner.applyMeleeAttackBoosts(weaponScript.generateBaseMeleeAttack());
	}
}
