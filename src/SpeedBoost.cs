/*
 * Gives six seconds of boosted movement. Start lowers rangedAttackRateOfFire by 0.5 and raises
 * speedDecimal by 0.8, and end reverses both.
 */
using UnityEngine;

public class SpeedBoost : Effect {

	private const float SPEED_DURATION = 6.0f;

	public override bool update(GameObject affectedObject, float currentEffectTime, int weaponDamage) {
		return currentEffectTime + Time.deltaTime > SPEED_DURATION;
	}

	public override float resetTime (float currentEffectTime) {
		// A running timer such as 3.0 drops to 0.001 and the boost starts over. A timer already at
		// or below 0.001 is kept.
		return currentEffectTime = Mathf.Min (0.001f, currentEffectTime);
	}

	public override GameObject getSpecialEffectPrefab () {
		return Resources.Load ("SPEED_BOOST") as GameObject;
	}
	
	public override void startEffect (GameObject affectedObject) {
		Actor actor = affectedObject.GetComponent<Actor>();
		if (actor != null) {
			actor.attackEffects.rangedAttackRateOfFire -= 0.5f;
			actor.armourEffects.speedDecimal += 0.8f;
			// This runs after each speedDecimal change, both here and in endEffect.
			actor.resetSpeed ();
		}
	}
	
	public override void endEffect(GameObject affectedObject) {
		Actor actor = affectedObject.GetComponent<Actor>();
		if (actor != null) {
			actor.attackEffects.rangedAttackRateOfFire += 0.5f;
			actor.armourEffects.speedDecimal -= 0.8f;
			actor.resetSpeed ();
		}
	}
	
}
