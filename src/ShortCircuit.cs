/*
 * Stops an Actor from firing or using melee for two seconds. Both are turned off while the timer
 * is still zero and turned back on in the update that crosses the duration.
 */
using UnityEngine;

public class ShortCircuit : Effect {
	
	private const float SHORT_CURCUIT_DURATION = 2.0f;
	

	public override bool update(GameObject affectedObject, float currentEffectTime, int weaponDamage) {
		// This is true on the first update, and again after resetTime sets zero, so a restart
		// applies the lock again.
		if (currentEffectTime <= 0) {
			Actor actor = affectedObject.GetComponent<Actor>();
			if (actor != null) {
				actor.setCanFire (false);
				actor.setCanMelee (false);
			}
		}
		
		if (currentEffectTime + Time.deltaTime > SHORT_CURCUIT_DURATION) {
			Actor actor = affectedObject.GetComponent<Actor>();
			if (actor != null) {
				actor.setCanFire (true);
				actor.setCanMelee (true);
			}
		}
		
		return currentEffectTime + Time.deltaTime > SHORT_CURCUIT_DURATION;
	}
	
	public override float resetTime (float currentEffectTime) {
		return currentEffectTime = 0;
	}
	
	public override GameObject getSpecialEffectPrefab () {
		return Resources.Load ("SHORT_CIRCUIT") as GameObject;
	}
	
}
