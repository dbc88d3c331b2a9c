using UnityEngine;
using System.Collections.Generic;

public class PlayerAlly : CombatAI {
	[System.NonSerialized]
	public AllyPosition allyPosition;
	public float rangeToPlayer = 4f;

	/// <summary>
	/// Components are added before base.init(), as in Enemy. The range change follows it and is
	/// applied by the resets.
	/// </summary>
	public override void init(){
		if (collider == null){
			CapsuleCollider cCollider = gameObject.AddComponent<CapsuleCollider>();
			cCollider.center = new Vector3(0f, 1f, 0f);
			cCollider.height = 2;
			cCollider.radius = 0.5f;
	    	cCollider.direction = 1;
		}
    	
    	navMeshAgent = gameObject.GetComponent<NavMeshAgent>();
    	if (navMeshAgent == null){
    		gameObject.AddComponent<NavMeshAgent>();
    	}

    	setUpDefaultAnims(isBigBoy, ref dyingAnimName, ref knockDownAnimName, true);

    	AnimationControls controls = gameObject.GetComponent<AnimationControls>();
    	if (controls == null){
    		controls = gameObject.AddComponent<AnimationControls>();
	    	if (!isBigBoy){
	    		controls.lowerIdleAnimName = "idle_lower";
	    		controls.lowerRunAnimName = "run_lower";
	    		
	    		controls.upperIdleAnimName = "idle_upper";
	    		controls.upperRunAnimName = "run_upper";
	    	}
	    	else{
	    		controls.lowerIdleAnimName = "idle_lower_big";
	    		controls.lowerRunAnimName = "run_lower_big";
	    		
	    		controls.upperIdleAnimName = "idle_upper_big";
	    		controls.upperRunAnimName = "run_upper_big";
	    	}
    	}
    	
    	// This is enabled even when an existing component was disabled.
    	controls.enabled = true;

    	base.init();

    	// This is set after base.init() so the turn rate isn't overwritten there.
    	navMeshAgent.angularSpeed = 360;

    	attackEffects.rangedAttackDamage		+= 0;
    	attackEffects.rangedAttackRange			-= 0.39999998f;
    	attackEffects.rangedAttackProjectileSpeed += 0;
    	armourEffects.health					-= (int)((0) * startingHealth);
    	armourEffects.speedDecimal				+= 0;

    	resetSpeed();			// reset speed after alteration of {armourEffects}
    	resetHealth();

    	//make sure the ally positions aren't alreaedy occupied--this should never happen, but can
    	//in the event that reinits occur during a death sequence, just in case
    	if (allyPosition != null){
    		allyPosition.isOccupied = false;
    		allyPosition = null;
    	}

    	// A random start spreads allies around the player. Starting at 3, the scan checks 3, 4, 0,
    	// 1, 2, so it expects at least five positions.
    	int startIndex = UnityEngine.Random.Range(0, PlayerController.NUM_ALLY_POSITIONS);
    	for (int i = 0; i < PlayerController.NUM_ALLY_POSITIONS; ++i){
    		int idx = (i + startIndex) % PlayerController.NUM_ALLY_POSITIONS;
    		if (!PlayerController.Instance.allyPositions[idx].isOccupied){
    			allyPosition = PlayerController.Instance.allyPositions[idx];
    			allyPosition.isOccupied = true;
    			break;
    		}
    	}

    	// An ally without a slot still works and follows the tagged targets instead.
    	if (allyPosition == null){
    		Debug.LogWarning("PlayerAlly: All ally spaces occupied!");
    	}
    }

    protected override void setDeathSounds(){
    	deathSounds = ResourceLoader.Instance.heroDeathSounds;

    	explodeSounds = ResourceLoader.Instance.heroExplodeSounds;
    }

    protected override void updateMoveTarget (){
    	if (navMeshAgent == null || !navMeshAgent.enabled){
    		return;
    	}

    	// The agent speed is a tenth of currentSpeed.
    	navMeshAgent.speed = currentSpeed / 10f;

    	if (!isMovingEnabled && navMeshAgent != null){
            navMeshAgent.destination = this.transform.position;
            return;
    	}

        
    	//this is the expensive line that slows down the game within the first 15s of an average level with a substantial number of enemies in the level
        //(even 0.1s timer interval updates behave this way)
        if (currentMovementTargetUpdateTime > 0){
            currentMovementTargetUpdateTime -= Time.deltaTime;
            return;
        }

        // The timer is reset so the costly path below runs once per interval.
        currentMovementTargetUpdateTime = MovementTargetUpdateTime;

        if (allyPosition != null){
        	navMeshAgent.destination = allyPosition.allyPositionTransform.position;	
        	return;
        }
        else{
        	List<GameObjectAndDistance> targetObjects = getSortedListFromTags(movementTargetTags);
			if (targetObjects == null || targetObjects.Count == 0){
                navMeshAgent.destination = this.transform.position;
                return;
            }

            int layers = int.MaxValue;
            // The mask holds the target's layer plus Default. Layer 8 gives 256 | 1 = 257, and the
            // AND with int.MaxValue leaves it unchanged.
            layers &= ((int)Mathf.Pow(2, targetObjects[0].objectInQuestion.layer) | (int)Mathf.Pow(2, LayerMask.NameToLayer("Default")));

            if (targetObjects[0].squareDistanceToObject > rangeToPlayer * rangeToPlayer){
            	navMeshAgent.destination = targetObjects[0].objectInQuestion.transform.position;
            }
            else if (checkLineOfSight(targetObjects[0].objectInQuestion, rangeToPlayer, layers)){
            	//we have the player and we're not moving!
            	navMeshAgent.destination = this.transform.position;
            }
            else{
            	//our destination is the player, but we must still move to see him
            	navMeshAgent.destination = targetObjects[0].objectInQuestion.transform.position;
            } 
        }
    }

    public void clampToAllyPosition(){
    	//this needs to happen after the other actors have been spawned, so fire the event in PlayerController.updateAlliesAfterSpawning()

    		if (!gameObject.active){
	    		return;	
	    	}


    	if (allyPosition != null){
    		if (navMeshAgent != null){
    			//turn it off before we move it, since NavMeshAgent could easily object to being moved--
    			//but careful that we don't reenable it unless it was originally enabled, since this is re-inited enough to cause problems we catch
    			//elsewhere (in other functions which are only called after each actor is instantiated and inited)
    			navMeshAgent.Stop();
    			navMeshAgent.enabled = false;
    		}

    		this.transform.position = allyPosition.allyPositionTransform.position;
    		
    		if (navMeshAgent != null){
    			navMeshAgent.enabled = true;
    			navMeshAgent.SetDestination(allyPosition.allyPositionTransform.position);
    		}
    	}
    	else{
    		Debug.Log("Unable to clamp ally [" + gameObject.name + "] because ally position was null!");
    	}
    }

    protected override void explode(Transform transformToExplode){
		if (destroyedPrefab == null){
			// The loop runs backwards so that RemoveAt doesn't shift entries it hasn't reached
			// yet.
			for (int i = specialConditions.Count - 1; i >= 0; --i){
				specialConditions[i].endEffect(gameObject);
				specialConditions.RemoveAt(i);
			}

			foreach (WeaponAutoFire wafs in weaponAutoFireScripts){
				wafs.ceaseFire();
			}

			Destroyed_Bob(gameObject, transform.position, transform.rotation, 2f);
		}
		else{
            Destroy(Instantiate(destroyedPrefab, transform.position, transform.rotation), 2f);
		}

		dyingAnim = null;
    }

    ///<summary>
    ///Enables ragdoll, turns off all conditions, and destroys the game object
    ///</summary>
    public override void onFinalDeath(){
    	// The position is freed before destruction so that another ally can claim it.
    	isDying = false;

    	//turn off the rigidbody and kill all conditions
    	if (rigidbody != null){
    		Destroy(rigidbody);
    	}

    	for (int i = specialConditions.Count - 1; i >= 0; --i){
    		specialConditions[i].endEffect(gameObject);
    		specialConditions.RemoveAt(i);
    	}

    	//remove our shadow casters, too
    	if (followerShadow != null){
			PrefabSpawner.Destroy(followerShadow.gameObject);
		}

		if (floorProbe != null){
    		Destroy(floorProbe.gameObject);
    	}

    	//free up this ally position
    	if (allyPosition != null){
    		allyPosition.isOccupied = false;
    		allyPosition = null;
    	}

    	PrefabSpawner.Destroy(gameObject);
    }

    public override void dieQuietly(){
    	//free up this ally position
    	if (allyPosition != null){
    		allyPosition.isOccupied = false;
    		allyPosition = null;
    	}

    	base.dieQuietly();
    }

    public float powerLevel{
    	get{
    		float powerLevel = 0;

    		//common defenses
    		float playerLevel = Facades<PlayerDataFacade>.Instance == null ? 1f : Facades<PlayerDataFacade>.Instance.coreLevel;
    		// With coreLevel 5 and baseHealth 250, the factor is (250 + 500) / 150 = 5. A missing
    		// facade counts as level 1.
    		float healthFactor = (baseHealth + playerLevel * 100f) / 150f;
    		if (armourEffects != null && armourEffects.specialResistances != null){
    			foreach (SpecialEffect eff in armourEffects.specialResistances){
    				powerLevel += healthFactor * 20f * eff.decimalChance;
    			}
    		}
    		// Speed grows by 5% per player level, so level 5 gives baseSpeed * 1.25.
    		powerLevel += baseSpeed + (baseSpeed * (playerLevel / 20));

    		//weapons
    		if (weaponScripts != null && weaponScripts.Length > 0){
    			foreach (Weapon w in weaponScripts){
    				if (w != null){
    					// Weapon power grows by 10% per player level, so level 5 gives 1.5 times,
    					// and is then scaled by healthFactor.
    					powerLevel += (w.powerLevel + w.powerLevel * (playerLevel / 10)) * healthFactor;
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
}

/// <summary>
/// An ally slot is shared between allies. isOccupied is the only thing that claims it, so it must
/// be cleared whenever an ally leaves.
/// </summary>
public class AllyPosition{
	public Transform allyPositionTransform;
	public bool isOccupied;
}
