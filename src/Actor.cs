/*
 * Runs a combat character in a Unity scene: health and speed built from base values plus armour
 * found in children, timed special effects, bones turned toward a target, line-of-sight raycasts,
 * carrying the body along with moving floors, and death with optional death attacks. init runs on
 * enable and again from Start, and rebuilds armour, effects, health, speed and weapon auto-fire
 * from the current hierarchy, so it must run before those values are read. Each frame
 * updateSpecialConditions runs from Update and updateAiming from LateUpdate, and currentAimTarget
 * decides whether parts aim or return to rest. Destroyed_Bob builds a debris copy whose body parts
 * get rigidbodies and timed destruction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Actor : MonoBehaviour {
    public Transform coreTransform;
    public Transform aimTargetTransform;
    /// <summary>
    /// Shared transform moved by getAimTarget; every caller gets this same object back, so its
    /// position reflects only the latest call.
    /// </summary>
    private Transform specialAimTarget;
    /// <summary>
    /// Health before armour; resetHealth adds the armour bonuses to it.
    /// </summary>
    public int baseHealth = 100;
    /// <summary>
    /// Upper bound for currentHealth, recomputed by resetHealth; takeDamage clamps to it, so
    /// negative damage heals only up to this value.
    /// </summary>
    public int startingHealth = 100;
    public int currentHealth = 100;
    public float baseSpeed = 40.0f;

    protected float currentSpeed;

    // aiming
    public bool isBigBoy;
    /// <summary>
    /// True if the previous updateAiming pass had a target; used to catch the first frame of a new
    /// target.
    /// </summary>
    protected bool hadTarget = false;
    /// <summary>
    /// True while parts are turned toward a target or still easing back to their rest rotations.
    /// </summary>
    protected bool isAiming = false;
    protected bool isDead = false;
    public float aimingAccuracy = 0.8f;
    public Armour[] armourScripts;
    public Weapon[] weaponScripts;
    public AimingPart[] aimingParts;
    /// <summary>
    /// Read by updateAiming; null makes the aiming parts return to rest.
    /// </summary>
    protected GameObject currentAimTarget;
    /// <summary>
    /// Scratch transform reused and reparented by both updateAiming and checkLineOfSight, so its
    /// parent and pose mean something only within one call.
    /// </summary>
    protected Transform aimingGyro;
    public string[] firingTargetTags;
    /// <summary>
    /// Index-aligned with weaponScripts; rebuilt by RefreshWeaponScripts.
    /// </summary>
    protected WeaponAutoFire[] weaponAutoFireScripts;
    private GameObject currWeapon;

    // other
    private float raycastTimer;
    public bool isGrounded = false;
    /// <summary>
    /// Helper with no parent of its own until UpdateFloorProbe attaches it to the floor collider
    /// under the actor; its frame-to-frame movement is the floor's movement.
    /// </summary>
    protected Transform floorProbe;
    public bool isInvincible = false;
    [NonSerialized]
    public DefenseProperties armourEffects;
    [NonSerialized]
    public AttackAlteration attackEffects;
    protected List<SpecialEffect> specialConditions = new List<SpecialEffect>();
    public MeleeAttack meleeDeathAttack = new MeleeAttack();
    public RangedAttack rangedDeathAttack = new RangedAttack();
    protected ProjectileSpawner deathAttackSpawnPoint;
    public ShadowFollow followerShadow;
    public AudioAndVolume[] deathSounds;
    public AudioAndVolume[] explodeSounds;

    #region extra animation options
    /// <summary>
    /// Probe position from the previous frame, for measuring floor movement.
    /// </summary>
    private Vector3 prevFloorProbePos = Vector3.zero;
    #endregion

    public bool IsDead {
		get { return isDead; }
	}

	/// <summary>
	/// Bone paths, relative to the character root, that Destroyed_Bob turns into separate physics
	/// pieces; paths missing on a model are logged and skipped.
	/// </summary>
	private static string[] PART_LOCATIONS = new string[]{ "root/waist","root/waist/middleSpine/head", "root/waist/middleSpine/rightArm", "root/waist/middleSpine/rightArm/rightElbow", "root/waist/middleSpine/leftArm", "root/waist/middleSpine/leftArm/leftElbow", "root/leftHip", "root/leftHip/leftKnee", "root/leftHip/leftKnee/leftFoot", "root/rightHip", "root/rightHip/rightKnee", "root/rightHip/rightKnee/rightFoot" };
		
		// Use this for initialization
    void Start() {
        // Unity calls OnEnable before Start, so init has already run once here; its null checks
        // stop the helper objects from being created twice, but health, effects and weapon
        // auto-fire are reset again.
        init();
        
        // The death spawn point exists only when the ranged death attack deals damage, the same
        // condition onDeath checks before firing from it.
        if(rangedDeathAttack != null && rangedDeathAttack.primaryDamage > 0) {
            deathAttackSpawnPoint = gameObject.AddComponent<ProjectileSpawner>();

            GameObject newSpawnPointGO = new GameObject();
            deathAttackSpawnPoint.projectileSpawnpoint = newSpawnPointGO.transform;
            newSpawnPointGO.transform.parent = transform;
            newSpawnPointGO.transform.localRotation = Quaternion.identity;
            // Spawn from the aim target if there is one, otherwise one unit along the actor's up
            // axis from its pivot.
            if( aimTargetTransform != null ) {
                newSpawnPointGO.transform.position = aimTargetTransform.transform.position;
            } else {
                newSpawnPointGO.transform.position = transform.position + transform.up;
            }
        }
    }

    void OnEnable() {
        init();
    }

    /// <summary>
    /// Resets the actor to a fresh state: ends all effects, recomputes health and speed from the
    /// current armour, clears death and invincibility, and rebuilds weapon auto-fire.
    /// </summary>
    public virtual void init() {
        // Starts at the world origin; UpdateFloorProbe later parents it to whatever floor is
        // found.
        if( floorProbe == null ) {
            floorProbe = new GameObject().transform;
            floorProbe.name = "Floor Probe";
        }    
        if( specialAimTarget == null ) {
            specialAimTarget = new GameObject().transform;
            specialAimTarget.gameObject.name = "SpecialAimTarget";
            specialAimTarget.position = transform.position;
            specialAimTarget.parent = transform;
        }
        // Re-read on every init so armour added or removed while disabled is counted by
        // resetHealth and resetSpeed below.
        armourScripts = gameObject.GetComponentsInChildren<Armour>();

        // Walks backwards so RemoveAt does not shift entries not yet visited; each effect gets
        // endEffect before it is dropped.
        for(int i = specialConditions.Count-1; i >= 0; i--) {
            specialConditions[i].endEffect( gameObject );
            specialConditions.RemoveAt( i );
        }

        // Must be replaced before resetHealth and resetSpeed, which add armourEffects values into
        // the totals.
        armourEffects = new DefenseProperties();
        attackEffects = new AttackAlteration();

        resetHealth();
        resetSpeed();
			
			isDead = false;
			
			isInvincible = false;

        // aiming
        if( aimingGyro == null ) {
            aimingGyro = new GameObject().transform;
            aimingGyro.gameObject.name = "TargetingGyro";
            // Requires coreTransform to be assigned; the gyro sits at the core, under the core's
            // parent.
            aimingGyro.position = coreTransform.position;
            aimingGyro.parent = coreTransform.parent;
        }

        RefreshWeaponScripts();
        setDeathSounds();
    }
    protected virtual void setDeathSounds() {
        if(deathSounds == null) {
            deathSounds = new AudioAndVolume[0];
        }
        if(explodeSounds == null) {
            explodeSounds = new AudioAndVolume[0];
        }
    }
    /// <summary>
    /// Builds clips only when the object has no Animation component; if one already exists nothing
    /// is added and both ref names are left as passed in. Big characters use a fixed death clip,
    /// others pick one of three with roughly equal odds; isHero chooses run or walk clips for big
    /// characters.
    /// </summary>
    protected void setUpDefaultAnims(bool isBigBoy, ref string dyingAnimName, ref string knockDownAnimName, bool isHero = true) {
        Animation animPlayer = this.gameObject.GetComponent<Animation>();

        if(animPlayer == null) {
            animPlayer = this.gameObject.AddComponent<Animation>();

            animPlayer.playAutomatically = true;
            animPlayer.animatePhysics = false; // prevents animations from being processed in FixedUpdate.  Animations now occur in the LateUpdate
            animPlayer.cullingType = AnimationCullingType.BasedOnRenderers; // prevents animations from playing if not visible without updating the skeleton
            if(isBigBoy == false) {
                this.AddAnim("run_lower");
                this.AddAnim("run_upper");
                this.AddAnim("idle_lower");
                this.AddAnim("idle_upper");
                this.AddAnim("gangnam");
                // The dance clip sits on layer 3 and holds its last frame once it ends.
                AnimationState gangnamState = animPlayer["gangnam"];
                gangnamState.wrapMode = WrapMode.ClampForever;
                gangnamState.layer = 3;
                knockDownAnimName = "fall_over";
                this.AddAnim(knockDownAnimName);
                float randVal = UnityEngine.Random.value;
                if(randVal < 0.333) {
                    dyingAnimName = "death_01";
                } else if(randVal < 0.666) {
                    dyingAnimName = "death_02";
                } else {
                    dyingAnimName = "death_03";
                }
                this.AddAnim(dyingAnimName);
            } else {
                if(isHero) {
                    this.AddAnim("run_lower_big");
                    this.AddAnim("run_upper_big");
                } else {
                    this.AddAnim("big_boy_walk_lower");
                    this.AddAnim("big_boy_walk_upper");
                }
                this.AddAnim("idle_lower_big");
                this.AddAnim("idle_upper_big");
                this.AddAnim("gangnam_big");
                AnimationState gangnamState_Big = animPlayer["gangnam_big"];
                gangnamState_Big.wrapMode = WrapMode.ClampForever;
                gangnamState_Big.layer = 3;
                knockDownAnimName = "fall_over_big";
                this.AddAnim(knockDownAnimName);
                dyingAnimName = "death_01_big";
                this.AddAnim(dyingAnimName);
            }
        }
        animPlayer.enabled = true;
    }

    /// <summary>
    /// Picks a random point on the horizontal plane around aimTargetTransform, spread wider for
    /// distant aimers and low accuracy. Example: an aimer 20 units away with accuracy 0.8 gives
    /// distance 2 and variability 2.5, so x and z each shift by 0.00001 to 2.5 in a random
    /// direction. With no aimer the base spread is 0.5; accuracy is floored at 0.001 so the
    /// division never uses zero.
    /// </summary>
    public virtual Transform getAimTarget(Transform aimerTransform = null, float accuracyRating = 1.0f, float projectileSpeed = 5) {
        float distance = (aimerTransform == null) ? 0.5f : Vector3.Distance(aimerTransform.position, aimTargetTransform.position)/10f;
        float distVariability = distance/Mathf.Max(accuracyRating, 0.001f);

        // randomize the target location on the horizontal plane around the aim target
        Vector3 randPos = new Vector3(UnityEngine.Random.Range(0.00001f, distVariability) * (UnityEngine.Random.value > 0.5f? 1: -1), 0, UnityEngine.Random.Range(0.00001f, distVariability) * (UnityEngine.Random.value > 0.5f? 1: -1));
        specialAimTarget.position = aimTargetTransform.position + randPos;
        return specialAimTarget;
    }

    /// <summary>
    /// Total is base plus every armour's health bonus plus armourEffects.health, and it also
    /// becomes the new cap. Example: base 100 with armour giving 20 and 10 yields 130 for both
    /// current and starting health.
    /// </summary>
    public void resetHealth() {
        currentHealth = baseHealth;

        foreach(Armour armourScript in armourScripts) {
            currentHealth += armourScript.defenseProperties.health;
        }
        currentHealth += armourEffects.health;
        startingHealth = currentHealth;
    }

    /// <summary>
    /// Flat bonuses are added first, then each armour's fraction multiplies the running total in
    /// turn, so fractions compound. Example: base 40 plus a flat 10 gives 50; an armour fraction of
    /// 0.2 gives 60; an effects fraction of 0.1 gives 66, and a NavMeshAgent then gets speed and
    /// acceleration 6.6.
    /// </summary>
    public void resetSpeed() {
        currentSpeed = baseSpeed;

        foreach(Armour armourScript in armourScripts) {
            currentSpeed += armourScript.defenseProperties.speed;
        }
        currentSpeed += armourEffects.speed;

        foreach(Armour armourScript in armourScripts) {
            currentSpeed += armourScript.defenseProperties.speedDecimal * currentSpeed;
        }
        currentSpeed += armourEffects.speedDecimal * currentSpeed;

        NavMeshAgent agent = gameObject.GetComponent<NavMeshAgent>();
        if(agent != null) {
            agent.speed = currentSpeed / 10f;
            agent.acceleration = agent.speed;
        }
    }

    #region based on attack effects
    /// <summary>
    /// Both boost methods change the passed attack in place and return it; onDeath passes clones so
    /// the configured death attacks stay unchanged.
    /// </summary>
    public RangedAttack applyRangedAttackBoosts(RangedAttack newAttack) {
        foreach(Armour armourScript in armourScripts) {
            armourScript.attackAlterations.applyRangedBoosts(newAttack);
        }
        attackEffects.applyRangedBoosts(newAttack);
        return newAttack;
    }
    public MeleeAttack applyMeleeAttackBoosts(MeleeAttack newAttack) {
        foreach(Armour armourScript in armourScripts) {
            armourScript.attackAlterations.applyMeleeBoosts(newAttack);
        }
        attackEffects.applyMeleeBoosts(newAttack);
        return newAttack;
    }
    #endregion

    /// <summary>
    /// Dead or invincible actors ignore damage. Health stays between 0 and startingHealth, so
    /// negative damage heals but never past the cap; reaching 0 calls onDeath, and the base onDeath
    /// sets isDead so later hits return early.
    /// </summary>
    public virtual void takeDamage(int damage) {
        if( isDead || isInvincible ) {
            return;
        }

        currentHealth = Mathf.Clamp(currentHealth - damage, 0, startingHealth);
        if(currentHealth <= 0) {
            onDeath();
        }
    }

    // Update is called once per frame
    void Update() {
        updateSpecialConditions();
    }

    /// <summary>
    /// Falling below the wave manager's kill height deals int.MaxValue damage, which the clamp in
    /// takeDamage turns into 0 health.
    /// </summary>
    void LateUpdate() {
        updateAiming();
        if (!isDead && EnemyWaveManager.Instance != null)
        {
            if (transform.position.y < EnemyWaveManager.Instance.killHeight)
            {
                takeDamage(int.MaxValue);
            }
        }
    }

    /// <summary>
    /// With no target, eases each part back toward the rotation stored when aiming began and keeps
    /// isAiming true until every part is within 5 degrees of it. With a target, stores rest
    /// rotations on the first targeted frame and then eases each part toward the target.
    /// </summary>
    protected virtual void updateAiming() {
        if(currentAimTarget == null) {
            if(isAiming) {
                isAiming = false;
                foreach(AimingPart aimingPart in aimingParts) {
                    Quaternion newRotation = Quaternion.Slerp(aimingPart.aimingPart.transform.localRotation, aimingPart.lastRotation, Time.deltaTime / aimingPart.aimingSpeed);
                    // A rotation with any NaN component is discarded and the current one kept.
                    bool isValidRotation = !Single.IsNaN(newRotation.x) && !Single.IsNaN(newRotation.y) && !Single.IsNaN(newRotation.z) && !Single.IsNaN(newRotation.w);
                    aimingPart.aimingPart.transform.localRotation = isValidRotation ? newRotation : aimingPart.aimingPart.transform.localRotation;
                    if(Mathf.Abs(Quaternion.Angle(aimingPart.aimingPart.transform.localRotation, aimingPart.lastRotation)) > 5.0f) {
                        isAiming = true;
                    }
                }
            }
            hadTarget = false;
            return;
        } else {
            if(!hadTarget) { // this is the first Update( after we've started aiming, so store what we should be pointed to when we stop aiming
                // Skipped while still easing back from an earlier target, so the stored rest pose
                // is not replaced by a half-returned one.
                if(!isAiming) {
                    foreach(AimingPart aimingPart in aimingParts) {
                        aimingPart.lastRotation = aimingPart.aimingPart.transform.localRotation;
                    }
                }
            }
            isAiming = true;

            Transform trueTarget = currentAimTarget.transform;
            Actor aimTargetActor = currentAimTarget.GetComponent<Actor>();
            // Actors are aimed at their own aim point rather than their pivot.
            if(aimTargetActor != null) {
                trueTarget = aimTargetActor.aimTargetTransform;
            }

            foreach(AimingPart aimingPart in aimingParts) {
                // The gyro is moved into the part's parent space at the part's position, pointed
                // at the target, then turned by offsetToForward so that a spawn point angled away
                // from the part's forward ends up facing the target.
                aimingGyro.parent = aimingPart.aimingPart.transform.parent;
                aimingGyro.position = aimingPart.aimingPart.transform.position;
                aimingGyro.LookAt(trueTarget.position);
                aimingGyro.localRotation *= Quaternion.Euler(aimingPart.offsetToForward);
                // Example: with deltaTime 0.02 and aimingSpeed 0.5 the part covers 4% of the
                // remaining angle this frame; the clamp caps it at the full angle when deltaTime
                // exceeds aimingSpeed.
                Quaternion newRotation = Quaternion.Slerp(aimingPart.aimingPart.transform.rotation, aimingGyro.rotation, Mathf.Clamp01(Time.deltaTime / aimingPart.aimingSpeed));
                bool isValidRotation = !Single.IsNaN(newRotation.x) && !Single.IsNaN(newRotation.y) && !Single.IsNaN(newRotation.z) && !Single.IsNaN(newRotation.w);
                aimingPart.aimingPart.transform.rotation = isValidRotation ? newRotation : aimingPart.aimingPart.transform.rotation;
            }
            hadTarget = true;
        }
    }

    /// <summary>
    /// This overload builds the mask from the actor's own layer through Weapon;
    /// checkDefaultLineOfSight uses the default-layer mask instead.
    /// </summary>
    protected bool checkLineOfSight(GameObject target, float range) {
        return checkLineOfSight(target, range, Weapon.GetLayerMaskFromLayerForTargetingRaycast(gameObject.layer));
    }
    protected bool checkDefaultLineOfSight(GameObject target, float range) {
        return checkLineOfSight(target, range, Weapon.GetLayerMaskForDefaultOnly());
    }
    /// <summary>
    /// Casts from coreTransform toward the target's core, or its transform if it is not an Actor,
    /// and returns true only when the first collider hit is on the target object itself; a hit on a
    /// child collider or an obstacle, or no hit within range, gives false. Moves aimingGyro as a
    /// side effect.
    /// </summary>
    protected bool checkLineOfSight(GameObject target, float range, int layerMask) {
        Transform targetTransform = target.transform;
        Actor targetActor = target.GetComponent<Actor>();
        if(targetActor != null) {
            targetTransform = targetActor.coreTransform;
        }
        aimingGyro.position = coreTransform.position;
        aimingGyro.LookAt(targetTransform.position);
        RaycastHit hit = new RaycastHit();
        Physics.Raycast(aimingGyro.position, aimingGyro.forward, out hit, range, layerMask);
        if(hit.collider != null && hit.collider.gameObject != null && hit.collider.gameObject == target) {
            return true;
        }
        else return false;
    }

    /// <summary>
    /// Carries the actor with its floor, re-detects the floor on a timer, and ticks or drops timed
    /// special effects.
    /// </summary>
    protected virtual void updateSpecialConditions() {
        AnimationControls anim = transform.GetComponent<AnimationControls>();
        if(anim != null && floorProbe != null) {
            // The probe rides on the floor it is parented to, so its movement since last frame is
            // the floor's; the actor and AnimationControls.positionLastFrame shift by the same
            // amount.
            Vector3 floorMotion = floorProbe.position - prevFloorProbePos;
            transform.position = transform.position + floorMotion;
            transform.GetComponent<AnimationControls>().positionLastFrame += floorMotion;
            prevFloorProbePos = floorProbe.position;

            // The floor is re-detected at most every 0.1 seconds rather than each frame.
            raycastTimer += Time.deltaTime;
            if(raycastTimer >= 0.1f) {
                raycastTimer = 0;
                UpdateFloorProbe();
            }
        }

        // Expired effects are removed without endEffect being called here; i-- keeps the entry
        // that slid into slot i from being skipped.
        for(int i = 0; i < specialConditions.Count; i++) {
            if(specialConditions[i].HasExpired) {
                specialConditions.RemoveAt(i);
                i--;
            } else {
                specialConditions[i].update(gameObject);
            }
        }
    }

    /// <summary>
    /// Ends all effects, fires the boosted death attacks if they deal damage, plays a death sound,
    /// then marks the actor dead and removes it. The probe is destroyed separately because it is
    /// not a child of the actor.
    /// </summary>
    protected virtual void onDeath() {
        for(int i = specialConditions.Count - 1; i >= 0; i--) {
            specialConditions[i].endEffect(gameObject);
            specialConditions.RemoveAt(i);
        }

        if(meleeDeathAttack.primaryDamage > 0) {
            MeleeAttack tempMeleeAttack = applyMeleeAttackBoosts(meleeDeathAttack.GetClone());
            Weapon.FireMeleeAttack(coreTransform.gameObject, tempMeleeAttack, firingTargetTags);
            if(tempMeleeAttack.meleeSFXPrefab != null) {
                GameObject.Instantiate(tempMeleeAttack.meleeSFXPrefab, coreTransform.position, coreTransform.rotation);
            }
        }

        if(rangedDeathAttack.primaryDamage > 0) {
            // deathAttackSpawnPoint exists here because Start created it under the same
            // primaryDamage > 0 condition.
            Weapon.FireRangedAttack(deathAttackSpawnPoint, applyRangedAttackBoosts(rangedDeathAttack.GetClone()), null, transform.position + transform.forward);
        }

        Facades<AudioFacade>.Instance.playSFX(deathSounds, null);

        isDead = true;
        GameObject.Destroy(floorProbe.gameObject);
        PrefabSpawner.Destroy(gameObject);
    }

    /// <summary>
    /// Removes the actor without death attacks or sounds; unlike onDeath it also removes the
    /// follower shadow and leaves isDead unchanged.
    /// </summary>
    public virtual void dieQuietly() {
        for(int i = specialConditions.Count - 1; i >= 0; i--) {
            specialConditions[i].endEffect(gameObject);
            specialConditions.RemoveAt(i);
        }
        if(followerShadow != null) {
            PrefabSpawner.Destroy(followerShadow.gameObject);
        }
        GameObject.Destroy(floorProbe.gameObject);
        PrefabSpawner.Destroy(gameObject);
    }


    public virtual void setCanMove(bool canMove) { }
    public virtual void setCanFire(bool canFire) { }
    public virtual void setCanMelee(bool canMelee) { }
    public virtual void applyForce(Vector3 direction, float force, bool doKnockDown) { }
    /// <summary>
    /// True if any armour has a resistance of this type whose doesEffect() call returns true; the
    /// first match ends the search.
    /// </summary>
    public virtual bool doesResist(ESpecialType specialType) {
        foreach(Armour armour in armourScripts) {
            foreach(SpecialEffect special in armour.defenseProperties.specialResistances) {
                if(special.specialType == specialType && special.doesEffect()) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Only one effect per type is kept: a repeat keeps the higher weaponDamage and restarts the
    /// existing effect's timer, and the new instance is not stored.
    /// </summary>
    public virtual void gainSpecialEffect(SpecialEffect special) {
        SpecialEffect existingSpecial = null;
        foreach(SpecialEffect spec in specialConditions) {
            if(spec.specialType == special.specialType) {
                existingSpecial = spec;
                break;
            }
        }
        if(existingSpecial != null) {
            existingSpecial.weaponDamage = Mathf.Max(existingSpecial.weaponDamage, special.weaponDamage);
            existingSpecial.resetSpecialEffectTime();
        } else {
            specialConditions.Add(special);
        }
    }

    public virtual void clearAllSpecialEffects() {
        for(int i = specialConditions.Count - 1; i >= 0; i--) {
            specialConditions[i].endEffect(gameObject);
            specialConditions.RemoveAt(i);
        }
    }

    /// <summary>
    /// Stops firing on the old auto-fire wrappers before rebuilding one per Weapon found in
    /// children; doSetFiringTimeToZero is passed to each new wrapper.
    /// </summary>
    protected void RefreshWeaponScripts(bool doSetFiringTimeToZero = true) {
        // cease all our current autofiring
        if(weaponAutoFireScripts != null) {
            for(int i = 0; i < weaponAutoFireScripts.Length; i++) {
                if(weaponAutoFireScripts[i] != null) {
                    weaponAutoFireScripts[i].ceaseFire();
                }
            }
        }

        weaponScripts = gameObject.GetComponentsInChildren<Weapon>();
        weaponAutoFireScripts = new WeaponAutoFire[weaponScripts.Length];
        for(int i = 0; i < weaponScripts.Length; i++) {
            weaponAutoFireScripts[i] = new WeaponAutoFire(weaponScripts[i], this, doSetFiringTimeToZero);
        }
    }

    /// <summary>
    /// Replaces the held weapon: the old one stops firing and is destroyed, through PrefabSpawner
    /// in play mode and immediately in the editor, and the new one is snapped to the right wrist.
    /// </summary>
    public void SetPrimaryProjectile(GameObject weapon) {
        if(currWeapon != null) {
            if(weaponAutoFireScripts != null) {
                for(int i = 0; i < weaponAutoFireScripts.Length; i++) {
                    if(weaponAutoFireScripts[i] != null) {
                        weaponAutoFireScripts[i].ceaseFire();
                    }
                }
            }
            if(Application.isPlaying) {
                PrefabSpawner.Destroy(currWeapon);
            } else {
                DestroyImmediate(currWeapon);
            }
        }
        currWeapon = weapon;
        // Transform.Find returns null when the wrist path is missing, which leaves the weapon at
        // the scene root.
        weapon.transform.parent = transform.Find("root/waist/middleSpine/rightArm/rightElbow/rightWrist");
        weapon.transform.localPosition = Vector3.zero;
        weapon.transform.localEulerAngles = Vector3.zero;
        weapon.transform.localScale = Vector3.one;

        // reset the rootTransform of the weapon projectiles so it follows the player's turning animation
        Weapon currWeaponScript = weapon.GetComponentInChildren<Weapon>();
        if(currWeaponScript != null) {
            // Walks up from the weapon itself; the first level matching an aiming part's object
            // wins, so the nearest aiming ancestor gets the weapon's spawn point, which recomputes
            // its offsetToForward.
            AimingPart aimingPartToCallUpon = null;
            Transform parentAimingPart = weapon.transform;
            do {
                for(int i = 0; i < aimingParts.Length; i++) {
                    if(parentAimingPart.gameObject == aimingParts[i].aimingPart) {
                        aimingPartToCallUpon = aimingParts[i];
                    }
                }
                parentAimingPart = parentAimingPart.parent;
            } while(aimingPartToCallUpon == null && parentAimingPart != null);
            if(aimingPartToCallUpon != null) {
                aimingPartToCallUpon.projectileSpawnPoint = currWeaponScript.projectileSpawnpoint.gameObject;
            }
        }

        // Skipped until weaponScripts and armourScripts are set; passes false for
        // doSetFiringTimeToZero, unlike init.
        if(weaponScripts != null && armourScripts != null) {
            RefreshWeaponScripts(false);
        }
    }

    /// <summary>
    /// Loads the clip from Resources at CharacterAnimations/&lt;name&gt; and registers it under the
    /// same name; the Animation component must already exist.
    /// </summary>
    protected void AddAnim(string animName) {
        this.gameObject.GetComponent<Animation>().AddClip(Resources.Load(string.Format("{0}/{1}", "CharacterAnimations", animName), typeof(AnimationClip)) as AnimationClip, animName);
    }
    public static void AddAnim(GameObject actorToAddAnimTo ,string animName) {
        actorToAddAnimTo.GetComponent<Animation>().AddClip(Resources.Load(string.Format("{0}/{1}", "CharacterAnimations", animName), typeof(AnimationClip)) as AnimationClip, animName);
    }

    /// <summary>
    /// Editor visual of the melee death attack: primary arc in red, secondary in yellow when it has
    /// an arc, drawn with a temporary gyro that is destroyed afterwards.
    /// </summary>
    void OnDrawGizmosSelected() {
        if(meleeDeathAttack == null || meleeDeathAttack.primaryDamage <= 0) {
            return;
        }
        Transform tempTargetingGyro = new GameObject().transform;
        tempTargetingGyro.gameObject.name = "TempTargetingGyro";

        drawArc(tempTargetingGyro, coreTransform.position + transform.forward, meleeDeathAttack.primaryDamageRadius, coreTransform, meleeDeathAttack.primaryDamageArc, 20, Color.red);

        if(meleeDeathAttack.secondaryDamageArc > 0) {
            drawArc(tempTargetingGyro, coreTransform.position + transform.forward, meleeDeathAttack.secondaryDamageRadius, coreTransform, meleeDeathAttack.secondaryDamageArc, 20, Color.yellow);
        }

        DestroyImmediate(tempTargetingGyro.gameObject);
    }

    protected void drawArc(Transform tempTargetingGyro, Transform targetPosition, float radius, Transform origin, float degreesVariance, int numSegments, Color colour) {
        drawArc(tempTargetingGyro, targetPosition.position, radius, origin, degreesVariance, numSegments, colour);
    }

    /// <summary>
    /// Aims the gyro from origin toward targetPosition, turns it by +degreesVariance and
    /// -degreesVariance around the vertical to draw the two edges at radius length, then steps back
    /// across in numSegments equal steps to draw the rim. Example: 45 degrees and 20 segments give
    /// a 90 degree arc in 4.5 degree steps. The gyro is left parented to origin.
    /// </summary>
    public static void drawArc(Transform tempTargetingGyro, Vector3 targetPosition, float radius, Transform origin, float degreesVariance, int numSegments, Color colour) {
        tempTargetingGyro.position = origin.transform.position;
        tempTargetingGyro.parent = origin;
        tempTargetingGyro.LookAt(targetPosition);
        tempTargetingGyro.eulerAngles = tempTargetingGyro.eulerAngles + new Vector3(0, degreesVariance, 0);
        Vector3 rayTerminus1 = origin.transform.position + (tempTargetingGyro.forward * radius);

        tempTargetingGyro.eulerAngles = tempTargetingGyro.eulerAngles + new Vector3(0, -2 * degreesVariance, 0);
        Vector3 rayTerminus2 = origin.transform.position + (tempTargetingGyro.forward * radius);

        Gizmos.color = colour;
        Gizmos.DrawLine(origin.transform.position, rayTerminus1);
        Gizmos.DrawLine(origin.transform.position, rayTerminus2);

        for(int i = 0; i < numSegments; i++) {
            Vector3 rayTerminus = origin.transform.position + (tempTargetingGyro.forward * radius);
            tempTargetingGyro.eulerAngles = tempTargetingGyro.eulerAngles + new Vector3(0, degreesVariance / numSegments * 2, 0);
            Vector3 rayTerminusNext = origin.transform.position + (tempTargetingGyro.forward * radius);
            Gizmos.DrawLine(rayTerminus, rayTerminusNext);
        }
    }

    #region place extra code here
    /// <summary>
    /// Casts from one unit above the pivot straight down for 1.1 units on the Scenery and Default
    /// layers, so ground up to 0.1 below the pivot counts. Setting parent keeps the probe's world
    /// position, so attaching or detaching it does not move it.
    /// </summary>
    private void UpdateFloorProbe() {
        RaycastHit hitInfo;
        int floorMask = (1 << LayerMask.NameToLayer("Scenery") | 1 << LayerMask.NameToLayer("Default"));
        if(Physics.Raycast(transform.position + Vector3.up, -Vector3.up, out hitInfo, 1.1f, floorMask)) {
            floorProbe.parent = hitInfo.collider.transform;
            isGrounded = true;
        }
        else {
            floorProbe.parent = null;
            isGrounded = false;
        }
    }

    /// <summary>
    /// Spawns a copy of original as debris: animation, collider, movement and Actor components are
    /// removed, every transform goes to the debris layer, and the copy is destroyed after 3 to 4
    /// seconds, or maxTime if sooner. Each bone in PART_LOCATIONS gets a rigidbody, an Exploder, a
    /// 30-unit box collider and its own 3 to 4 second timer.
    /// </summary>
    public GameObject Destroyed_Bob(GameObject original, Vector3 spawnPosition, Quaternion spawnRotation, float maxTime = float.MaxValue)
    {
        GameObject go = Instantiate(original, spawnPosition, spawnRotation) as GameObject;

        // Kill the animation Destroy things
        Destroy(go.animation);
        Destroy(go.collider);

        // Kill these scripted things
        Destroy(go.GetComponent<AnimationControls>());
        Destroy(go.GetComponent<NavMeshAgent>());
        Destroy(go.GetComponent<CharacterController>());

        Actor actor = go.GetComponent<Actor>();
        Destroy(actor);

        // Kill the extra tags and layers
        go.tag = "Untagged";
        go.layer = LayerMask.NameToLayer("debris");

        // Travel all the transforms and set accordingly
        foreach (var child in go.GetComponentsInChildren<Transform>())
            child.gameObject.layer = LayerMask.NameToLayer("debris");

        // Announce and start our destroyer
        TimedDestroyer td = go.AddComponent<TimedDestroyer>();
        td.startTimer(Mathf.Min(3 + UnityEngine.Random.value, maxTime), false);

        foreach (string path in PART_LOCATIONS)
        {
            var xform = go.transform.Find(path);
            if (xform)
            {
                GameObject go2 = xform.gameObject;
                go2.AddComponent<Rigidbody>();
                go2.AddComponent<Exploder>();
                go2.AddComponent<BoxCollider>().size = Vector3.one * 30;
                td = go2.AddComponent<TimedDestroyer>();
                td.startTimer(3 + UnityEngine.Random.value, true);
            }
            else
            {
                Debug.LogWarning("Cloner: Unable to find [" + path + "] on [" + original.name + "]");
            }
        }
        return go;
    }
    #endregion
}
