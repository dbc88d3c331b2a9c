/*
 * Heals the affected Actor in small pulses every 0.6 seconds for six seconds, and tells the caller
 * when the time is up so it can end the effect.
 */
using UnityEngine;

public class Healing : Effect {

	private const float HEAL_FREQUENCY = 0.6f;
	private const float HEAL_DURATION = 6.0f;
	private const float HEAL_DECIMAL = 0.03f;
	

	public override bool update(GameObject affectedObject, float currentEffectTime, int weaponDamage) {
		float value = currentEffectTime % HEAL_FREQUENCY;
		if (value + Time.deltaTime > HEAL_FREQUENCY) {
			Actor actor = affectedObject.GetComponent<Actor>();
			if (actor != null) {
				// Negative damage heals. The int cast truncates, so a startingHealth of 100 heals
				// 3 per tick, and anything under 34 heals 0.
				actor.takeDamage(- ((int)(actor.startingHealth * HEAL_DECIMAL)));

			}
		}
		return currentEffectTime + Time.deltaTime > HEAL_DURATION;
	}

	public override float resetTime (float currentEffectTime) {
		return currentEffectTime = 0;
	}

	public override GameObject getSpecialEffectPrefab () {
		return Resources.Load ("HEALING") as GameObject;
	}

}
