/*
 * Stops an Actor moving for two seconds. Movement is turned off on the first update, while the
 * timer is zero, and turned back on in the update that crosses the duration, which is also when
 * expiry is reported.
 */
using UnityEngine;

public class Stun : Effect {
	
	private const float STUN_DURATION = 2.0f;
	

	public override bool update(GameObject affectedObject, float currentEffectTime, int weaponDamage) {
		if (currentEffectTime <= 0) {
			Actor actor = affectedObject.GetComponent<Actor>();
			if (actor != null) {
				actor.setCanMove(false);
			}
		}
		
		if (currentEffectTime + Time.deltaTime > STUN_DURATION) {
			Actor actor = affectedObject.GetComponent<Actor>();
			if (actor != null) {
				actor.setCanMove(true);
			}
		}
		
		return currentEffectTime + Time.deltaTime > STUN_DURATION;
	}
	
	public override float resetTime (float currentEffectTime) {
		return currentEffectTime = 0;
	}
	
	public override GameObject getSpecialEffectPrefab () {
		return Resources.Load ("STUN") as GameObject;
	}
	
}
