/*
 * Sets up non-player combat units and rates how strong they are. Enemy.init adds a capsule
 * collider, a navigation agent and animation controls when any is missing, and then runs the base
 * setup. After that it applies fixed stat offsets and a bonus that grows with the current stage
 * number, then resets speed and health. On final death an enemy may drop a brain and bumps its
 * configured statistics before deferring to the base. EnemyDefinition loads an enemy prefab and
 * its "_Destroyed" counterpart from Resources on first use, caches them, and spawns initialised
 * instances.
 */
using UnityEngine;

///<summary>
///Enemy is a derivative of the Actor class that is used to define an enemy unit. 
///The main responsibility of this class is to set up default AI information common
///to all non-player controlled Actors.
///</summary>
public class Enemy : CombatAI {
	private const float LEVEL_SPEED_INCREASE = 5f;
	private const float LEVEL_INCREASE = 0.333f;

    public int effectiveLevel;
    public float decimalChanceToDropBrainOnDeath;
    public GameObject brainPrefab;
    public string[] statsToIncrementOnDeath;
    
    /// <summary>
    /// Can be set in the inspector; otherwise init sets it from the aiming part names. It gates the
    /// upper-body animation calls.
    /// </summary>
    private bool doesUseArmsForAiming;


		//-------PUBLIC FUNCTIONS------
    public override void init(){
    	CapsuleCollider cCollider = gameObject.GetComponent<CapsuleCollider>();
    	// A collider added here is 2 units tall and centred 1 unit up, so it spans from the
    	// object's origin to 2 units above it. An existing collider is left as it is.
    	if (cCollider == null){
    		cCollider = gameObject.AddComponent<CapsuleCollider>();
    		
    		cCollider.center = Vector3.up;
			cCollider.height = 2;
    	}
    	
    	NavMeshAgent agent = gameObject.GetComponent<NavMeshAgent>();
    	if (agent == null){
    		gameObject.AddComponent<NavMeshAgent>();
    	}
    	
    	//if we didn't set the bool from the inspector, check to see if any of our weapons are bound to "arms" and set the above bool if something pops up
        if (!doesUseArmsForAiming){
            foreach (AimingPart aim in aimingParts)
            {
                // This is a case-sensitive substring test. "UpperArm_L" matches, but "arm_left"
                // does not, and the first match ends the search.
                if (aim.aimingPart.name.IndexOf("Arm") != -1)
                {
                    doesUseArmsForAiming = true;
                    break;
                }
            }
        }

    	setUpDefaultAnims(isBigBoy, ref dyingAnimName, ref knockDownAnimName, false);
    	
    	AnimationControls controls = gameObject.GetComponent<AnimationControls>();
    	// Speeds and names are only filled in when the component is newly added, so a component
    	// configured on the prefab keeps its own values.
    	if (controls == null){
    		controls = gameObject.AddComponent<AnimationControls>();
	    	if (!isBigBoy){
	    		controls.lowerRunAnimSpeed = 0.8f;
	    		controls.lowerIdleAnimSpeed = 1f;
	    		controls.lowerIdleAnimName = "idle_lower";
	    		controls.lowerRunAnimName = "run_lower";
	    		
	    		controls.upperRunAnimSpeed = 0.8f;
	    		controls.upperIdleAnimSpeed = 1f;
	    		controls.upperIdleAnimName = "idle_upper";
	    		controls.upperRunAnimName = "run_upper";
	    		
	    		controls.movementAnimSpeedRatio = 4;
	    	}
	    	else{
	    		controls.lowerRunAnimSpeed = 2.5f;
	    		controls.lowerIdleAnimSpeed = 0.6f;
	    		controls.lowerIdleAnimName = "idle_lower_big";
	    		controls.lowerRunAnimName = "big_boy_walk_lower";
	    		
	    		controls.upperRunAnimSpeed = 1f;
	    		controls.upperIdleAnimSpeed = 0.6f;
	    		controls.upperIdleAnimName = "idle_upper_big";
	    		controls.upperRunAnimName = "big_boy_walk_upper";
	    		
	    		controls.movementAnimSpeedRatio = 2.5f;
	    	}
    	}

    	base.init();

    	// These offsets apply after base.init and change whatever values it left, so moving them
    	// above that call would change the result.
    	attackEffects.rangedAttackDamage		-= 0.3f;
    	attackEffects.rangedAttackRange			-= 0.5f;
    	attackEffects.rangedAttackProjectileSpeed -= 0.5f;
    	armourEffects.health					-= (int)((0) * startingHealth);
    	armourEffects.speedDecimal				-= 0.55f;

    	// This is the current stage number. For stage 1 the factor (levelNumber - 1) is zero, so
    	// every bonus below is zero.
    	float levelNumber = Facades<GameFacade>.Instance.getCurrentLevelNumber();
    	// At stage 4 the multiplier is 0.333 × 3 = 0.999. Ranged damage rises by 0.999, health by
    	// (int)(0.999 × 150) = 149 for a starting health of 150, and speed by 5 × 3 = 15.
    	float currLevelMultiplier = LEVEL_INCREASE * (levelNumber - 1);

    	attackEffects.rangedAttackDamage += currLevelMultiplier;
    	armourEffects.health += (int)(currLevelMultiplier * startingHealth);
    	armourEffects.speed		+= LEVEL_SPEED_INCREASE * (levelNumber - 1);

    	resetSpeed();			// reset speed after alteration of {armourEffects}
    	resetHealth();

    	// The weapon scripts are refreshed last, after every stat change above.
    	RefreshWeaponScripts(false);
    }

    protected override void setDeathSounds(){
		deathSounds = ResourceLoader.Instance.enemyHenchmanDeathSounds;

		explodeSounds = ResourceLoader.Instance.enemyHenchmanExplodeSounds;
    }

    protected override void startAnimatingUpper(){
    	// Upper-body animation only plays for arm-aimed units that are not currently aiming, and
    	// only when animation controls exist and are enabled.
    	if (doesUseArmsForAiming && !isAiming &&
    		animationControls != null && animationControls.enabled)
			animationControls.startAnimatingUpper();
    }
    
    protected override void stopAnimatingUpper(){
    	if (doesUseArmsForAiming &&	animationControls != null && animationControls.enabled)
			animationControls.stopAnimatingUpper();
		
		//make sure all our weapons aren't looping
		foreach (WeaponAutoFire wafs in weaponAutoFireScripts){
			wafs.ceaseFire();
		}
    }


    ///<summary>
    ///On final death, see if we should drop a brain using {decimalChanceToDropBrainOnDeath}
    ///</summary>
    public override void onFinalDeath(){
    	// Random.value lies in [0, 1], so a chance of 0 never drops a brain and a chance of 0.25
    	// drops one roughly a quarter of the time.
    	if (brainPrefab != null && UnityEngine.Random.value < decimalChanceToDropBrainOnDeath){
    		EnemyWaveManager ewm = EnemyWaveManager.Instance;
    		// Without a wave manager the brain is spawned directly and initialised if it carries
    		// an Actor. Otherwise spawning is handed to the manager.
    		if (ewm == null){
    			GameObject instantiatedObject = PrefabSpawner.Spawn(brainPrefab, transform.position, transform.rotation);

                Actor actorScript = instantiatedObject.GetComponent<Actor>();
                if (actorScript != null)
                {
                    actorScript.init();
                }
    		}
    		else{
    			ewm.spawnAdditionalObject(brainPrefab, transform.position, transform.rotation);
    		}
    	}

    	if (statsToIncrementOnDeath != null && statsToIncrementOnDeath.Length > 0){
    		// Each listed stat is incremented twice: once under "Global" and once under the
    		// current level's name.
    		foreach (string stat in statsToIncrementOnDeath){
    			//Global
    			Facades<StatisticsFacade>.Instance.modifyStat("Global", stat, 1);

    			//Level specific
                Facades<StatisticsFacade>.Instance.modifyStat(Facades<GameFacade>.Instance.getCurrentLevelName(), stat, 1);
    		}
    	}

    	// The base death handling runs last, after the drop and the statistics.
    	base.onFinalDeath();
    }

    public float powerLevel{
    	get{
    		float powerLevel = 0;

    		//common defenses
    		float healthFactor = Mathf.Max(startingHealth, baseHealth) / 150f;
    		// The health factor is the larger of starting and base health divided by 150. With 300
    		// health it is 2, so a resistance with decimalChance 0.5 adds 2 × 60 × 0.5 = 60.
    		if (armourEffects != null && armourEffects.specialResistances != null){
    			foreach (SpecialEffect eff in armourEffects.specialResistances){
    				powerLevel += healthFactor * 60f * eff.decimalChance;
    			}
    		}
    		powerLevel += baseSpeed;

    		//weapons
    		if (weaponScripts != null && weaponScripts.Length > 0){
    			foreach (Weapon w in weaponScripts){
    				if (w != null){
    					// Weapon power is scaled by the same health factor, so sturdier units
    					// weigh their weapons more.
    					powerLevel += w.powerLevel * healthFactor;
    				}
    			}
    		}

			if (meleeDeathAttack != null && meleeDeathAttack.primaryDamage > 0){
				powerLevel += meleeDeathAttack.getDPS();
			}

			if (rangedDeathAttack != null && rangedDeathAttack.primaryDamage > 0){
				powerLevel += rangedDeathAttack.getDPS(1f, 1f);
			}

    		return powerLevel;
    	}
    }

    public float powerLevelForLevel (int level){
    	float powerLevel = 0f;
		// The multiplier is 1 + 0.333 × (level − 1). At level 1 it is 1, and the result then
		// equals powerLevel. At level 4 it is 1.999.
		float levelMultiplier = 1 + (LEVEL_INCREASE * (level -1));

    	//common defenses
    	float healthFactor = Mathf.Max(startingHealth, baseHealth) / 150f;
    	// Weapons are later multiplied by both this scaled factor and the multiplier again. A
    	// weapon of power 10 on a 150-health unit at level 4 contributes 10 × 1.999 × 1.999 ≈
    	// 39.96.
    	healthFactor *= levelMultiplier;
    	if (armourEffects != null && armourEffects.specialResistances != null){
    		foreach (SpecialEffect eff in armourEffects.specialResistances){
    			powerLevel += healthFactor * 60f * eff.decimalChance;
    		}
    	}
    	// Speed grows by 5 per level above 1, mirroring the bonus init applies.
    	powerLevel += baseSpeed + (LEVEL_SPEED_INCREASE * (level -1));

    	//weapons
    	if (weaponScripts != null && weaponScripts.Length > 0){
    		foreach (Weapon w in weaponScripts){
    			if (w != null){
    				powerLevel += w.powerLevel * levelMultiplier * healthFactor;
    			}
    		}
    	}

		if (meleeDeathAttack != null && meleeDeathAttack.primaryDamage > 0){
			powerLevel += meleeDeathAttack.getDPS() * levelMultiplier;
		}

		if (rangedDeathAttack != null && rangedDeathAttack.primaryDamage > 0){
			powerLevel += rangedDeathAttack.getDPS(1f, 1f) * levelMultiplier;
		}

    	return powerLevel;
    }
}

/// <summary>
/// Describes an enemy type by its Resources path and cached stats, and produces spawned instances
/// of it.
/// </summary>
[System.Serializable]
public class EnemyDefinition{
    public string enemyName;
    public string prefabLocation;
    public int health;
    public int effectiveLevel;
    public float[] powerLevels;
    public RangedAttack primaryRangedAttack;

    private GameObject _enemyPrefab;
    private GameObject _enemyDestroyedPrefab;
    private Enemy _enemyScript;
    
    #region Getters
    /// <summary>
    /// Returns true once the prefab is cached. A failed load caches nothing, so the next call tries
    /// again.
    /// </summary>
    public bool getPrefab(){
        if (_enemyPrefab != null){
            return true;
        }

        _enemyPrefab = Resources.Load(prefabLocation) as GameObject;
        if (_enemyPrefab == null){
            return false;
        }
        _enemyScript = _enemyPrefab.GetComponent<Enemy>();

        // The destroyed variant is looked up by appending "_Destroyed" to the path. It is attached
        // to the prefab's Enemy script only when that script has none.
        _enemyDestroyedPrefab = Resources.Load(prefabLocation + "_Destroyed") as GameObject;
        if (_enemyScript != null && _enemyScript.destroyedPrefab == null && _enemyDestroyedPrefab != null){
            _enemyScript.destroyedPrefab = _enemyDestroyedPrefab;
        }

        return _enemyPrefab != null;
    }

    public float powerLevel{
        get{
            // Only the first entry is used, and a null or empty array gives 0.
            return powerLevels == null || powerLevels.Length == 0 ? 0 : powerLevels[0];
        }
    }

    /// <summary>
    /// Both getters trigger loading and give null when the prefab cannot be found.
    /// </summary>
    public GameObject enemyPrefab{
        get{
            if (getPrefab()){
                return _enemyPrefab;
            }

            return null;
        }
    }

    public Enemy enemyScript{
        get{
            if (getPrefab()){
                return _enemyScript;
            }

            return null;
        }
    }
    #endregion


    /// <summary>
    /// Spawns at the world origin with no rotation.
    /// </summary>
    public GameObject getInstance(){
        return getInstance(Vector3.zero, Quaternion.identity);
    }

    public GameObject getInstance(Vector3 position, Quaternion rotation){
    	if (!getPrefab()){
    		return null;
    	}

    	GameObject instantiatedObject = PrefabSpawner.Spawn(_enemyPrefab, position, rotation);

        Enemy script = instantiatedObject.GetComponent<Enemy>();
        
        // The destroyed prefab is copied onto the instance if it still lacks one, then init runs,
        // so stage scaling is applied at spawn time.
        if (script != null && script.destroyedPrefab == null){
            script.destroyedPrefab = _enemyDestroyedPrefab;
        }

        if (script != null){
            script.init();
        }

        return instantiatedObject;
    }

    /// <summary>
    /// Drops the cached prefabs so the next getter reloads them. The script reference is reassigned
    /// by that reload.
    /// </summary>
    public void clearPrefabs(){
        _enemyPrefab = null;
        _enemyDestroyedPrefab = null;
    }
}
