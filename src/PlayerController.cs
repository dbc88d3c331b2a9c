/*
 * Drives the player character each frame: it turns movement input into camera-relative motion
 * through a CharacterController, turns the body toward the last movement direction, picks an aim
 * target and passes it to every auto-fire weapon script. init builds the helper transforms,
 * colliders, animation controls and ally positions, and must run before Update can do useful work;
 * the static Instance points at whichever player ran init last. Targeting uses either a mouse
 * raycast on web and Windows players while fire is held or a timed automatic search, and both can
 * end in aimAssist; the resulting currentAimTarget is shared by firing, item use and torso
 * animation. Knockback flows from applyForce into movementDirectionOffset and a timed knockdown,
 * while death runs from takeDamage through onDeath, the death animation and onFinalDeath to a
 * grace timer that ends the level.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : Actor {
    /// <summary>
    /// Number of positions the AI will use to move the ally around the player.
    /// </summary>
    public const int NUM_ALLY_POSITIONS = 5;
    public const float INITIAL_ANIM_DELAY = 2f;

    /// <summary>
    /// Getter for determining how long to wait before figuring out if we should check for new targets.
    /// </summary>
    protected float FiringTargetUpdateTime {
        get {
            // Randomises each retarget wait to between 0.66 and 1.34 times the configured time, so
            // with firingTargetUpdateTime of 1 the wait falls between 0.66 s and 1.34 s.
            return (firingTargetUpdateTime * 0.66f) + (firingTargetUpdateTime * (UnityEngine.Random.value * 0.68f));
        }
    }

    /// <summary>
    /// Time for grace period between player death and loss screen.
    /// </summary>
    public const float GRACE_PERIOD = 2f;

    /// <summary>
    /// How far the ally is from the player.
    /// </summary>
    public const float ALLY_DISTANCE_FROM_PLAYER = 2.5f;

    /// <summary>
    /// Set in init, so it refers to the most recently initialised player.
    /// </summary>
    private static PlayerController _instance;

    private CharacterController controller;
    private CameraFollowScript cameraScript;

    /// <summary>
    /// Velocity state carried between frames by Mathf.SmoothDampAngle when turning; resetting it
    /// each frame would make the turn jerky.
    /// </summary>
    private float angVel = 0;

    /// <summary>
    /// Camera-relative movement from input; it is only refreshed while movement is enabled, so
    /// while disabled it keeps its last value for the lead point.
    /// </summary>
    private Vector3 moveDirection;
    public Vector3 desiredFacingDirection;

    protected bool isFiringEnabled = true;
    protected bool isMeleeEnabled = true;
    protected bool isMovingEnabled = true;

    /// <summary>
    /// Base interval for automatic retargeting, randomised by FiringTargetUpdateTime.
    /// </summary>
    public float firingTargetUpdateTime;

    [System.NonSerialized]
    public AllyPosition[] allyPositions;

    private Vector3 velocity;

    protected bool hasIndirectAttack;

    /// <summary>
    /// Counts down after init; updateTargetPosition does no targeting until it reaches zero.
    /// </summary>
    private float initialAnimationTimer = INITIAL_ANIM_DELAY;

    protected bool isBeingKnockedDown = false;
    /// <summary>
    /// Once set by onFinalDeath, Update only runs the grace timer.
    /// </summary>
    protected bool isGameOver = false;
    protected bool hadAimTarget = false;
    protected bool isDying = false;

    protected bool doAutoFire = false;

    [HideInInspector]
    public string knockDownAnimName = "death_06";
    [HideInInspector]
    public string dyingAnimName = "death_06";

    protected AnimationState knockDownAnim;
    protected AnimationState dyingAnim;

    public GameObject destroyedPrefab;

    [System.NonSerialized]
    public GameObject heroIndicator;

    public static PlayerController Instance {
        get {
            return _instance;
        }
    }

    private AnimationControls animationControls;

    private Transform proxyAimTransform, // For auto firing ONLY. Should be located right in front of player.
                        specialTargetableTransform, // Used by enemies and towers to target the player specifically. Updates to where the player is moving.
                        playerAimTarget; // For manual firing only. Targets directly where the player drags the mouse.
    
    /// <summary>
    /// Doubled up by 1.5 in applyForce, so a knockdown lasts 1.5 s.
    /// </summary>
    private float knockBackTime = 1.0f;
    /// <summary>
    /// Counted down in Update only after isGameOver is set; takeDamage chooses 2 s for an explosion
    /// and 0.01 s otherwise.
    /// </summary>
    private float gracePeriodTimer;
    private float currentKnockBackTime;

    /// <summary>
    /// Rate at which the knockback offset decays: each frame it shrinks by offset * 8 * deltaTime,
    /// about 13% per frame at 60 fps.
    /// </summary>
    private float movementDirectionOffsetFadeRatio = 8.0f;
    private Vector3 movementDirectionOffset = Vector3.zero;

    /// <summary>
    /// Max weapon range. We use this so that the player isn't frustrated by friendly fire because he can't fire at an enemy that is too far away.
    /// </summary>
    private float maxWeaponRange;

    /// <summary>
    /// Used to cache a list of all enemies for if the player is auto-firing.
    /// </summary>
    private List<GameObject> targets = new List<GameObject>();

    /// <summary>
    /// Tracks how often we try to determine our target.
    /// </summary>
    private float currentFiringTargetUpdateTime;

    /// <summary>
    /// Tracks which weapon we have equipped
    /// </summary>
    public int currWeaponIndex;

	public override void init() {
        // Helper transforms are only created when missing, so calling init again reuses them.
        _instance = this;

        if (proxyAimTransform == null) {
            proxyAimTransform = (new GameObject()).transform;
            proxyAimTransform.gameObject.name = "ProxyAimTransform";
            proxyAimTransform.parent = transform;
        }

        if (specialTargetableTransform == null) {
            specialTargetableTransform = (new GameObject()).transform;
            specialTargetableTransform.gameObject.name = "SpecialTargetableTransform";
            specialTargetableTransform.parent = transform;
        }

        if (aimTargetTransform == null) {
            aimTargetTransform = (new GameObject()).transform;
            aimTargetTransform.gameObject.name = "AimTransform";
            aimTargetTransform.parent = transform;
        }

        if (coreTransform == null) {
            // Looked up by child path; the aiming and lead calculations below read coreTransform.
            coreTransform = transform.Find("root/waist");
        }

		// Set up our basic collider stuff.
		gameObject.layer = LayerMask.NameToLayer("Player");
		// Every child gets the Player layer as well, so raycasts and collisions filtered by layer
		// treat the whole rig as the player.
		foreach(Transform t in GetComponentsInChildren<Transform>())
		{
			t.gameObject.layer = LayerMask.NameToLayer("Player");
		}
		tag = "Player";
		
		CapsuleCollider capsule = gameObject.GetComponent<CapsuleCollider>();
		// A default capsule is added only when the prefab has none: centred one unit up, radius
		// 0.5, height 2, along the Y axis.
		if(capsule == null)
		{
			capsule = gameObject.AddComponent<CapsuleCollider>();
			capsule.center = Vector3.up;
			capsule.radius = 0.5f;
			capsule.height = 2.0f;
			capsule.direction = 1; // Up
		}
		capsule.enabled = true;

        // Passes isBigBoy so the death and knockdown animation names can be swapped for the big
        // variant before they are looked up below.
        setUpDefaultAnims(isBigBoy, ref dyingAnimName, ref knockDownAnimName, true);
		
		//Animation setup
        animationControls = gameObject.GetComponent<AnimationControls>();
        // Default animation names are only set on a newly added AnimationControls; an existing
        // component keeps its own names.
        if (animationControls == null)
		{
			animationControls = gameObject.AddComponent<AnimationControls>();
			
			if(!isBigBoy)
			{
				animationControls.lowerIdleAnimName = "idle_lower";
				animationControls.lowerRunAnimName = "run_lower";
				animationControls.upperIdleAnimName = "idle_upper";
				animationControls.upperRunAnimName = "run_upper";
			}
			else
			{
				animationControls.lowerIdleAnimName = "idle_lower_big";
				animationControls.lowerRunAnimName = "run_lower_big";
				animationControls.upperIdleAnimName = "idle_upper_big";
				animationControls.upperRunAnimName = "run_upper_big";
			}
		}

		animationControls.enabled = true;
		
		// Controller setup.
		controller = gameObject.GetComponent<CharacterController>();
        // A newly added controller is centred one unit up, matching the capsule.
        if (controller == null)
		{
			controller = gameObject.AddComponent<CharacterController>();
            controller.center = Vector3.up;
		}
		controller.enabled = true;

		// Required stuff.
		if(aimingParts == null || aimingParts.Length == 0)
		{
			// Parts are found by name across the whole scene with GameObject.Find, so the first
			// object with each name is used.
			aimingParts = new AimingPart[3];
			aimingParts[0] = new AimingPart(GameObject.Find("waist"), Vector3.zero, 0.5f);
			aimingParts[1] = new AimingPart(GameObject.Find("rightElbow"), new Vector3(-60f, -90, 0), 0.15f);
			aimingParts[2] = new AimingPart(GameObject.Find("rightArm"), new Vector3(-60f, -90, 0), 0.15f);
		}

        // Health and speed come from player data and must be set before base.init, which applies
        // them; with coreArmour 12, baseHealth is 120.
        baseHealth = Facades<PlayerDataFacade>.Instance.coreArmour * 10;
        baseSpeed = Facades<PlayerDataFacade>.Instance.coreSpeed;


        base.init(); // Does the health and speed stuff for us.

        // Restarts the targeting delay on every init.
        initialAnimationTimer = INITIAL_ANIM_DELAY;

		// Set up ally placement transforms.
		if(allyPositions == null)
		{
			// We do this in game instead of prefab because we only want it for the player.
			allyPositions = new AllyPosition[NUM_ALLY_POSITIONS];
			
			// aimingGyro is reused as a rotating helper: each pass turns it another 72 degrees and
			// its forward vector places one ally point 2.5 units out.
			aimingGyro.position = transform.position;
			aimingGyro.rotation = transform.rotation;
			
			Vector3 localDirection = aimingGyro.localEulerAngles;
			// With 5 positions the step is 72 degrees, so the points sit at 72, 144, 216, 288 and
			// 360 degrees around the player.
			float inc = (360f / NUM_ALLY_POSITIONS);
			for(int i = 0; i < NUM_ALLY_POSITIONS; i++)
    		{
    			localDirection.y += inc;
    			aimingGyro.localEulerAngles = localDirection;
    			
    			allyPositions[i] = new AllyPosition();
    			allyPositions[i].allyPositionTransform = (new GameObject()).transform;
    			allyPositions[i].allyPositionTransform.gameObject.name = "AllyPosition_" + (i + 1).ToString("D2");
    			allyPositions[i].allyPositionTransform.position = transform.position + aimingGyro.forward * ALLY_DISTANCE_FROM_PLAYER;
    			// Parenting after placement keeps each point at its offset as the player moves and
    			// turns.
    			allyPositions[i].allyPositionTransform.parent = transform;
    		}
		}
		
        // Set defensive and offensive modifiers.
          // Health and speed were already set in the Actor.Init function we called above.
        float fireDamageMultiplier = Facades<PlayerDataFacade>.Instance.getDamageMultiplier();
        // For example, corePower 50 and a multiplier of 1.2 give 0.5 * 1.2 + 0.2 = 0.8 ranged
        // damage.
        attackEffects.rangedAttackDamage = (Facades<PlayerDataFacade>.Instance.corePower * 0.01f) * fireDamageMultiplier + (fireDamageMultiplier - 1f);
		attackEffects.rangedAttackRange -= 0.55f;

	    // Called after the modifiers so the current values pick up the new base health and speed.
	    resetSpeed();
	    resetHealth();

        aimingAccuracy = 1000000;
        isDying = false;
        isGameOver = false;
        refreshMaxWeaponRange();
        cameraScript = (CameraFollowScript) FindObjectOfType(typeof(CameraFollowScript));
        // Created without a parent, so it stays in world space and is not deactivated with the
        // player's children in onFinalDeath.
        if (playerAimTarget == null) {
            playerAimTarget = (new GameObject("Player Target")).transform;
        }
        currentAimTarget = null;

        animationControls.enabled = true;
        // Death and knockdown states use layer 3 and ClampForever so they hold their last frame
        // over the lower layers; updateDeath relies on normalizedTime reaching 1.
        if(animation != null) {
            if (dyingAnimName != null && dyingAnimName.Length > 0 && animation[dyingAnimName] != null) {
                animation.Stop(dyingAnimName);
                dyingAnim = animation[dyingAnimName];
                dyingAnim.wrapMode = WrapMode.ClampForever;
                dyingAnim.layer = 3;
            }
            if (knockDownAnimName != null && knockDownAnimName.Length > 0 && animation[knockDownAnimName] != null) {
                animation.Stop(knockDownAnimName);
                knockDownAnim = animation[knockDownAnimName];
                knockDownAnim.wrapMode = WrapMode.ClampForever;
                knockDownAnim.layer = 3;
            }
        }

        // A player re-initialised mid-knockdown is brought back to normal upper-body animation.
        if (isBeingKnockedDown) {
            isBeingKnockedDown = false;
            currentKnockBackTime = 0f;
            if (knockDownAnim != null) {
                startAnimatingUpper();
            }
        }

        // Re-enables movement, firing and melee in case init runs after a knockdown or death
        // turned them off.
        setCanMove(true);
        setCanFire(true);
        setCanMelee(true);
	}

    /// <summary>
    /// Calculates the max range the player can fire. Useful for when we actually have multiple weapons.
    /// </summary>
    public void refreshMaxWeaponRange() {
        // Recomputed from scratch; with no auto-fire scripts the range stays 0.
        maxWeaponRange = 0f;
        foreach (WeaponAutoFire autoFireScript in weaponAutoFireScripts) {
            if(autoFireScript.nextRangedAttack.locomotion == ERangedAttackLocomotion.ARC) {
                // An arcing attack on any weapon marks the player as having an indirect attack.
                hasIndirectAttack = true;
            }

            maxWeaponRange = Mathf.Max(autoFireScript.nextRangedAttack.range, maxWeaponRange);
        }
    }

    protected override void setDeathSounds() {
        deathSounds = ResourceLoader.Instance.heroDeathSounds;
        explodeSounds = ResourceLoader.Instance.heroExplodeSounds;
    }

    public override Transform getAimTarget(Transform aimerTransform, float accuracyRating, float projectileSpeed) {
        // Without an aimer there is nothing to lead from, so the bare lead point is returned.
        if(aimerTransform == null) {
            return specialTargetableTransform;
        }

        // Flight time of a projectile from the aimer to the player's core, used to lead the shot.
        float spawnToImpactTime = Vector3.Distance(coreTransform.position, aimerTransform.position) / projectileSpeed;

        Vector3 targetDirection = (specialTargetableTransform.position - (transform.position + transform.up));
        // Measured to the aim transform's position from the previous call, before it is moved
        // below.
        float targetDistance = Vector3.Distance(aimerTransform.position, aimTargetTransform.position) / 10f;
        // Lower accuracy widens the spread; at 20 units from the aimer with accuracy 2,
        // targetDistance is 2 and maxOffset is 1, so each of x and z gets an offset between 0.001
        // and 1 with a random sign.
        float maxOffset = targetDistance / Mathf.Max(accuracyRating, 0.001f);

        Vector3 inAccuracyOffset = new Vector3(
            Random.Range(0.001f, maxOffset) * ((Random.value > 0.5f) ? 1.0f : -1.0f),
            0.0f,
            Random.Range(0.001f, maxOffset) * ((Random.value > 0.5f) ? 1.0f : -1.0f));

        // The point starts one unit above the player's feet and is pushed along the direction of
        // the lead point by currentSpeed * 0.1 * flight time, plus the random spread.
        aimTargetTransform.position = transform.position + transform.up +
                                      targetDirection.normalized * (currentSpeed * 0.1f * spawnToImpactTime) +
                                      inAccuracyOffset;
        
        return aimTargetTransform;
    }

    private void Update() {
        if (isGameOver) {
            // After game over only the grace timer runs, and it calls onGracePeriodOver once when
            // it crosses zero.
            if (gracePeriodTimer > 0f) {
                gracePeriodTimer -= Time.deltaTime;
                if (gracePeriodTimer <= 0f) {
                    onGracePeriodOver();
                }
            }
            return;
        }
        if (Facades<UserInputFacade>.Instance == null) {
            return;
        }

        updateSpecialConditions();

        if (isBeingKnockedDown) {
            updateKnockMovement();
        }

        // Runs before the controller check below, so the death animation keeps advancing after
        // onDeath disables the controller.
        if (isDying) {
            updateDeath();
        }

        // A missing or disabled controller (after death) stops movement, aiming and firing for
        // this frame.
        if (controller == null || !controller.enabled) {
            return;
        }

        updateTargetPosition();

        if (isMovingEnabled && cameraScript != null) {
            moveDirection = cameraScript.getRightVector() * Facades<UserInputFacade>.Instance.movementVector.x +
                             cameraScript.getForwardVector() * Facades<UserInputFacade>.Instance.movementVector.z;
        }
        
        // The point enemies lead toward drifts 20% per frame toward a spot one unit up and 1.5
        // units along the current movement direction.
        specialTargetableTransform.position = Vector3.Lerp(specialTargetableTransform.position, transform.position + transform.up + moveDirection * 1.5f, 0.2f);

        // The knockback offset snaps to zero once the sum of its absolute components drops below
        // 0.1; otherwise it decays at the fade ratio.
        if (Mathf.Abs(movementDirectionOffset.x) + Mathf.Abs(movementDirectionOffset.y) + Mathf.Abs(movementDirectionOffset.z) < .1f) {
            movementDirectionOffset = Vector3.zero;
        } else {
            Vector3 force = movementDirectionOffset * movementDirectionOffsetFadeRatio;
            movementDirectionOffset -= force * Time.deltaTime;
        }

        // Gravity builds up at 60% strength only while airborne and is cleared on landing.
        if(isGrounded) {
            velocity = Vector3.zero;
        } else {
            velocity += Physics.gravity * Time.deltaTime * 0.6f;
        }

        // Knockback offset, input movement and fall velocity are summed and then all scaled by
        // currentSpeed * deltaTime * 0.12.
        controller.Move(((movementDirectionOffset + (isMovingEnabled ? moveDirection : Vector3.zero)) + velocity) * currentSpeed * Time.deltaTime * 0.12f);

        if (isMovingEnabled) {
            // Facing only follows input while there is input, so releasing the stick keeps the
            // last heading.
            if (Facades<UserInputFacade>.Instance.movementVector.magnitude > 0f) {
                desiredFacingDirection = moveDirection;
            }
        }

        // Convert direction to an angle, 
        transform.eulerAngles = Vector3.up * Mathf.SmoothDampAngle(transform.eulerAngles.y, Mathf.Atan2(desiredFacingDirection.z, -desiredFacingDirection.x) * 180f / Mathf.PI - 90.0f, ref angVel, 0.1f, 999f, Time.deltaTime);

        // Keeps the proxy point 4 units ahead of the player and 1 unit up.
        proxyAimTransform.position = transform.position + transform.forward * 4f + new Vector3(0f, 1f, 0f);

        if (heroIndicator != null)
        {
            RaycastHit hit;
            hit = new RaycastHit();
            // Casts up to 5 units down from the core onto default-layer geometry to find the
            // ground under the player.
            Physics.Raycast(coreTransform.position, Vector3.down, out hit, 5.0f, Weapon.GetLayerMaskForDefaultOnly());

            // When the ray hits nothing the hit point is left at zero, so zero is treated as no
            // ground and the indicator falls back to the player's feet.
            if (hit.point != Vector3.zero)
            {
                heroIndicator.transform.position = hit.point + new Vector3(0, 0.2f, 0);
                // Points the indicator along the surface normal, then adds 90 degrees about X.
                heroIndicator.transform.LookAt(heroIndicator.transform.position + hit.normal);
                Vector3 rottemp = heroIndicator.transform.eulerAngles;
                rottemp.x += 90;
                heroIndicator.transform.eulerAngles = rottemp;
            }
            else
            {
                heroIndicator.transform.position = transform.position + new Vector3(0, 0.2f, 0);
                heroIndicator.transform.rotation = transform.rotation;
            }
        }

        // Firing is wanted when auto-fire has a target, the fire input is held, or Space was
        // pressed this frame.
        bool shouldBeFiring = ((doAutoFire && currentAimTarget != null) || Facades<UserInputFacade>.Instance.fire || Input.GetKeyDown(KeyCode.Space));
        foreach (WeaponAutoFire weaponScript in weaponAutoFireScripts) {

            weaponScript.canFire = shouldBeFiring;

            if (isFiringEnabled) {

                if (currentAimTarget != null) {
                    weaponScript.updateFiring(currentAimTarget); // Is what updates targets
                }
                else if (weaponScript.weaponScript.projectileSpawnpoint != null) {
                    aimingGyro.position = weaponScript.weaponScript.projectileSpawnpoint.position;
                    aimingGyro.rotation = weaponScript.weaponScript.projectileSpawnpoint.rotation;
                    aimingGyro.position = aimingGyro.position + aimingGyro.forward;

                    weaponScript.updateFiring(aimingGyro.gameObject); // Is what updates targets
                }

            } else {
                weaponScript.ceaseFire();
            }
        }
    }

    public void useItem(string itemName) {
        // Passes the target's transform, or null when there is no target.
        Facades<ExpendableItemFacade>.Instance.UseItem(itemName, this, currentAimTarget == null ? null : currentAimTarget.transform);
    }

    public void cycleWeapon() {
        string weapon = string.Empty;
        currWeaponIndex++;
        // Only two slots exist, so the index alternates between 0 and 1.
        if (currWeaponIndex >= 2) {
            currWeaponIndex = 0;
        }

        switch (currWeaponIndex) {
            case 0:
                string wepOverride = Facades<PlayerDataFacade>.Instance.getWeaponOverride();
                // Slot 0 uses the weapon override unless it reads "NoOverride".
                weapon = wepOverride == "NoOverride" ? Facades<PlayerDataFacade>.Instance.currentWeaponOne : wepOverride;
                break;
            case 1:
                weapon = Facades<PlayerDataFacade>.Instance.currentWeaponTwo;
                break;
        }

        WeaponDefinition nextWeapon = Facades<WeaponFacade>.Instance.GetWeapon(weapon);

        if (nextWeapon == null) {
            if (Debug.isDebugBuild) { Debug.LogWarning("PlayerController: Unable to find weapon [" + (currWeaponIndex + 1) + "]: [" + weapon + "]. Cannot re-equip."); }
            return;
        }

        // Change weapon stuff.
        SetPrimaryProjectile(nextWeapon.getInstance());
        RefreshWeaponScripts(false);
        refreshMaxWeaponRange();
    }

	private void updateKnockMovement() {
        if (isBeingKnockedDown) {
            // Called every frame during a knockdown to keep the knockdown animation on top.
            animation.CrossFade(knockDownAnimName);
        }
        currentKnockBackTime -= Time.deltaTime;
        if (currentKnockBackTime <= 0f) {
            // Override the AnimationControls until recovery is complete.
            if (!isDead && animationControls != null && !animationControls.enabled) {
                animationControls.enabled = true;
            }
            if (isBeingKnockedDown) {
                if (knockDownAnim != null) {
                    animation.Stop(knockDownAnimName);
                    startAnimatingUpper();
                }
                // Movement, firing and melee return together when the knockdown ends.
                isBeingKnockedDown = false;
                setCanFire(true);
                setCanMelee(true);
                setCanMove(true);
            }
        }
    }

    private void updateTargetPosition() {
        // No targeting happens during the first INITIAL_ANIM_DELAY seconds after init.
        if (initialAnimationTimer > 0f) {
            initialAnimationTimer -= Time.deltaTime;
            return;
        }

        // Without weapons, or while firing is off, the target is cleared and the normal upper-body
        // animation resumes.
        if (weaponScripts == null || weaponScripts.Length == 0 || !isFiringEnabled) {
            currentAimTarget = null;
            startAnimatingTorso();
            return;
        }

        // The flag is true for web and Windows players; manual mouse aiming only happens there
        // while fire is held.
        bool isMousePlatform = Application.isWebPlayer || Application.platform == RuntimePlatform.WindowsPlayer;
        // Any platform without mouse aiming, any frame without a camera, and any frame where fire
        // is not held falls back to automatic targeting.
        if (CameraFollowScript.CurrentCamera == null || !isMousePlatform || !Facades<UserInputFacade>.Instance.fire) {
            autoUpdateAttackTarget();
        }
        else if (isMousePlatform && Facades<UserInputFacade>.Instance.fire) {
            fireFromMouseRaycast();
        }
    }

    /// <summary>
    /// Fires using the mouse position and a raycast. Used by the web version on PC only.
    /// </summary>
    protected virtual void fireFromMouseRaycast() {
        RaycastHit hit;

        // Casts up to 100 units from the camera through the mouse position, against the Enemy and
        // Default layers.
        Physics.Raycast(
            CameraFollowScript.CurrentCamera.ScreenPointToRay(Input.mousePosition),
            out hit,
            100f,
            1 << LayerMask.NameToLayer("Enemy") | 1 << LayerMask.NameToLayer("Default")
        );
        
        // A zero hit point is treated as a miss: the target is cleared, the placeholder aim object
        // is hidden and the torso animates normally again.
        if (hit.point == Vector3.zero) {
            currentAimTarget = null;
            playerAimTarget.gameObject.active = false;
            startAnimatingTorso();
            return;
        }

        Actor targetEnemy = null;
        // Default-layer hits (layer 0) are never taken as direct targets; only colliders on other
        // layers are checked for an Actor.
        if ((hit.collider != null) && (hit.collider.gameObject.layer != 0)) {
            targetEnemy = hit.collider.gameObject.GetComponent<Actor>();
        }

        if (targetEnemy != null) {
            currentAimTarget = targetEnemy.gameObject;
        } else {
            Vector3 targetPosition = hit.point;
            // Raises the ground hit to the height of the core, so the aim line runs level from the
            // waist rather than down to the floor.
            targetPosition.y += (coreTransform.position.y - transform.position.y);

            // The -60 degrees of accuracy here means it is possible that the player will fire at an enemy that they aren't looking at.
            aimAssist(targetPosition, 60f);
        }

        // The torso stops its own animation so the aiming parts can point at the target.
        stopAnimatingTorso();
    }
		
    private void aimAssist(Vector3 targetPosition, float maxDegreesVariance = 60) {
		targets.Clear();
        // Collects every object with one of the firing tags, replacing last call's list.
        PrefabSpawner.FindGameObjectsWithTags(firingTargetTags, ref targets);

        aimingGyro.position = coreTransform.position;
        aimingGyro.LookAt(targetPosition);
        // SelectTarget gets the aim direction from the core, the max range, the allowed angle and
        // the current target.
        Transform target = Weapon.SelectTarget(targets.ToArray(), maxWeaponRange, aimingGyro, maxDegreesVariance, currentAimTarget);

        Actor targetEnemy = null;
        if (target != null) {
            targetEnemy = target.gameObject.GetComponent<Actor>();
        }

        if (targetEnemy != null) {
            currentAimTarget = targetEnemy.gameObject;
        } else {
            // Must set aimingGyro to where we're looking.
            Vector3 unreachableDirection = aimingGyro.position + (targetPosition - coreTransform.position).normalized * maxWeaponRange;

            playerAimTarget.gameObject.active = true;
            playerAimTarget.position = unreachableDirection;
            currentAimTarget = playerAimTarget.gameObject;
        }
    }

    /// <summary>
    /// If we're not using mouse and manual firing, this update code is called.
    /// </summary>
    protected virtual void autoUpdateAttackTarget() {

        if (currentFiringTargetUpdateTime > 0f) {
            // While the timer runs, this branch counts it down and skips the search, unless there
            // was an earlier target and the current one is null or the proxy.
            if (!hadAimTarget || (currentAimTarget != null && currentAimTarget != proxyAimTransform.gameObject)) {
                currentFiringTargetUpdateTime -= Time.deltaTime;
                return;
            }
        }

        // Each search restarts the timer with a new random wait.
        currentFiringTargetUpdateTime = FiringTargetUpdateTime;

        // The placeholder mouse target does not count as a real target, so auto-targeting replaces
        // it.
        bool hasAimTarget = (currentAimTarget != null && currentAimTarget.activeInHierarchy &&
                             (currentAimTarget != playerAimTarget.gameObject));
        bool isStillAlive = true;
        bool isInRange = true;

        if (hasAimTarget) {

            Actor targetActor = currentAimTarget.GetComponent<Actor>();

            // Targets without an Actor are treated as alive.
            isStillAlive = targetActor == null || !targetActor.IsDead;

            GameObjectAndDistance go = new GameObjectAndDistance(currentAimTarget, gameObject);
            // Compares squared distances, so with a range of 10 a target 11 units away (121 > 100)
            // counts as out of range.
            isInRange = go.squareDistanceToObject <= maxWeaponRange*maxWeaponRange;
        }

        if (!hasAimTarget || !isStillAlive || !isInRange) {
            // Searches from a point 4 units ahead and 1 up, allowing 180 degrees instead of the 60
            // used for mouse aiming.
            aimAssist(transform.position + transform.forward * 4f + new Vector3(0f, 1f, 0f), 180f);
            stopAnimatingTorso();
        }
    }

    /// <summary>
    /// Retrieves all objects with the listed tags and sorts them in a list from closest to farthest.
    /// </summary>
    private List<GameObjectAndDistance> getSortedListFromTags(string[] tags) {
        List<GameObject> objs = new List<GameObject>();
        objs.AddRange(PrefabSpawner.FindGameObjectsWithTag(tags));

        for (int i = 0; i < objs.Count; i++) {
            Actor a = objs[i].GetComponent<Actor>();
            if (a != null && a.IsDead) {
                objs.RemoveAt(i);
                // Steps the index back after a removal so the element that moved into this slot is
                // still checked.
                i--;
            }
        }

        return SortList.SortListByDistance(objs, gameObject, true);
    }

    private void startAnimatingTorso() {
        // Does nothing while isAiming is set, so an aiming pose is not overridden.
        if (!isAiming && animationControls != null) {
            animationControls.startAnimatingUpper();
        }
    }

    private void stopAnimatingTorso() {
        if (animationControls != null) {
            animationControls.stopAnimatingUpper();
        }
    }

    protected virtual void updateDeath() {
        // The clamped death animation is done once normalizedTime reaches 1; until then it is
        // crossfaded in each frame.
        if (dyingAnim.normalizedTime >= 1.0f) {
            onFinalDeath();
        } else {
            animation.CrossFade(dyingAnimName);
        }
    }

    public override void takeDamage(int damage) {
        if (isDead || isInvincible) {
            return;
        }

        // Health is clamped to 0..startingHealth, so negative damage heals but never beyond full.
        currentHealth = Mathf.Clamp(currentHealth - damage, 0, startingHealth);
        if (currentHealth <= 0) {
            // If the shot does more than twice the player's health in damage, the player explodes.
            if (damage > startingHealth*2) {
                // Conditions are ended back to front so removing by index does not skip entries.
                for(int i=specialConditions.Count-1; i>=0; i--) {
				    specialConditions[i].endEffect(gameObject);
				    specialConditions.RemoveAt(i);
			    }

                foreach (WeaponAutoFire weaponScript in weaponAutoFireScripts) {
                    weaponScript.ceaseFire();
                }

                explode(transform);
                gracePeriodTimer = GRACE_PERIOD;
                
                Facades<AudioFacade>.Instance.playSFX(explodeSounds);
            } else {
                gracePeriodTimer = 0.01f;

                Facades<AudioFacade>.Instance.playSFX(deathSounds);
            }

            onDeath();
        }
    }

    private void explode(Transform transformToExplode) {
        if (destroyedPrefab == null) {
            return;
        }

        Destroy(Instantiate(destroyedPrefab, transform.position, transform.rotation) as GameObject, 2f);
        // Clearing the death animation makes onDeath skip it and go straight to onFinalDeath.
        dyingAnim = null;
    }

    protected override void onDeath() {
        if (Debug.isDebugBuild) { Debug.Log("Player died."); }

        if (controller != null) {
            // Disabling the controller stops Update's movement and firing from the next frame on.
            controller.enabled = false;
        }

        if (animationControls != null) {
            // AnimationControls is turned off so it does not override the death animation.
            animationControls.enabled = false;
        }

        currentAimTarget = null;

        for(int i=specialConditions.Count-1; i>=0; i--) {
			specialConditions[i].endEffect(gameObject);
			specialConditions.RemoveAt(i);
		}

        foreach (WeaponAutoFire weaponScript in weaponAutoFireScripts) {
            weaponScript.ceaseFire();
        }

        if (heroIndicator != null)
            PrefabSpawner.Destroy(heroIndicator);

        // Death attacks only fire when they deal damage; the melee one gets the player's melee
        // boosts first.
        if (meleeDeathAttack.primaryDamage > 0f) {
            MeleeAttack attack = applyMeleeAttackBoosts(meleeDeathAttack.GetClone());
            Weapon.FireMeleeAttack(coreTransform.gameObject, attack, firingTargetTags);
        }

        if (rangedDeathAttack.primaryDamage > 0f) {
            Weapon.FireRangedAttack(
                deathAttackSpawnPoint,
                rangedDeathAttack,
                null,
                transform.position + transform.forward
                );
        }

        // Tells the HUD the wave has failed, if a HUD exists in the scene.
        ScreenManagerHUD hud = FindObjectOfType(typeof(ScreenManagerHUD)) as ScreenManagerHUD;

        if (hud != null) {
            hud.waveFailed();
        }

        isDead = true;
        
        // With a death animation, updateDeath plays it out and then calls onFinalDeath; without
        // one, the game ends at once.
        if (dyingAnim != null) {
            if (Debug.isDebugBuild) { Debug.Log("Player playing death anim."); }
            isDying = true;
            dyingAnim.speed = 1.0f;
            dyingAnim.time = 0f;
        } else {
            onFinalDeath();
        }
    }

    private void onFinalDeath() {
        // Game over!
        if (rigidbody != null) {
            Destroy(rigidbody);
        }
        collider.enabled = false;
        animationControls.enabled = false;
        for (int i = specialConditions.Count - 1; i >= 0; i--) {
            specialConditions[i].endEffect(gameObject);
            specialConditions.RemoveAt(i);
        }

        if (Debug.isDebugBuild) { Debug.Log("Game Over Dude, Game Over!"); }

        // Setting this first switches Update into grace-timer mode, so the countdown set in
        // takeDamage begins.
        isGameOver = true;
        // The hierarchy below the root is deactivated; the root stays active so that Update
        // keeps running the grace timer, and its OnEnable (which resets the actor) does not run.
        foreach (Transform child in transform) {
            child.gameObject.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Ends the level once the grace period after the player's death is over.
    /// </summary>
    private void onGracePeriodOver() {
        // Passes true to endLevel once the countdown after death has run out.
        Facades<GameFacade>.Instance.endLevel(true);
    }

	public override void applyForce(Vector3 direction, float force, bool doKnockDown)
	{
		// During the death animation a force still pushes the body, but a player who is fully dead
		// ignores it.
		if (isDead && !isDying) {
            return;
        }

        // Only the horizontal part of the direction is kept.
        direction.y = 0f;
        direction.Normalize();
        Vector3 targetMovement = transform.position + direction * force;
        float targetDistance = Vector3.Distance(targetMovement, transform.position);
        // n is direction times force made a unit vector, whatever the force; a zero force or a
        // straight up or down direction leaves it zero, so there is no push.
        Vector3 n = (targetMovement - transform.position);
        n.Normalize();
        // Adds a lift that grows with force: with gravity (0, -9.81, 0) and force 4 the offset
        // gains 0.05 * 9.81 * 4, about 1.96 units upward.
        n += (0.05f * -Physics.gravity * targetDistance);
        
        // Update adds this offset to movement and fades it out, which produces the knockback
        // slide.
        movementDirectionOffset = n; // This is what we change if they get knocked back.

        if (isDying) {
            return;
        }

        // A push without a knockdown leaves control with the player; a knockdown starts the timer
        // that updateKnockMovement counts down.
        isBeingKnockedDown = doKnockDown;
        if (doKnockDown) {
            currentKnockBackTime = knockBackTime;

            if (animationControls != null) {
                animationControls.enabled = false;
            }

            currentKnockBackTime *= 1.5f;

            if (knockDownAnim != null) {
				
                stopAnimatingUpper();
            }
			
            // Movement, firing and melee stay off until updateKnockMovement restores them.
            setCanMove(false);
            setCanFire(false);
            setCanMelee(false);
        }
	}

    public bool AutoFire {
        get {
            return doAutoFire;
        }

        set {
            doAutoFire = value;
        }
    }

    public override void setCanMove(bool canMove) {
        // This flag and the two below are read by Update and updateTargetPosition each frame.
        isMovingEnabled = canMove;
    }

    public override void setCanFire(bool canFire) {
        isFiringEnabled = canFire;
    }

    public override void setCanMelee(bool canMelee) {
        isMeleeEnabled = canMelee;
    }


    private void startAnimatingUpper() {
        if (animationControls != null) {
            animationControls.startAnimatingUpper();
        }
    }

    private void stopAnimatingUpper() {
        if (animationControls != null) {
            animationControls.stopAnimatingUpper();
        }
    }

    public void ceaseFire() {
        // Stops every auto-fire weapon right away; the shouldBeFiring check in Update can start
        // firing again on later frames.
        foreach (WeaponAutoFire weaponScript in weaponAutoFireScripts) {
            weaponScript.ceaseFire();
        }
    }
}
