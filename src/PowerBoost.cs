/*
 * Raises an Actor's ranged attack damage by 1 and its radius by 0.25 for six seconds. The end
 * removes the same amounts, so one start followed by one end leaves both values as they were.
 */
using UnityEngine;

public class PowerBoost : Effect {

	private const float POWER_DURATION = 6.0f;

	public override bool update(GameObject affectedObject, float currentEffectTime, int weaponDamage) {
		return currentEffectTime + Time.deltaTime > POWER_DURATION;
	}

	public override float resetTime (float currentEffectTime)
	{
		// The Min means a running timer such as 4.0 drops to 0.001 and the boost lasts its full
		// time again. A timer already at or below 0.001 is kept as it is.
		return currentEffectTime = Mathf.Min (0.001f, currentEffectTime);
	}

	public override GameObject getSpecialEffectPrefab ()
	{
		return Resources.Load ("POWER_BOOST") as GameObject;
	}
	
	public override void startEffect (GameObject affectedObject) {
		Actor actor = affectedObject.GetComponent<Actor>();
		if (actor != null) {
			actor.attackEffects.rangedAttackDamage += 1;
			actor.attackEffects.rangedAttackRadius += 0.25f;
		}
	}

	public override void endEffect(GameObject affectedObject) {
		Actor actor = affectedObject.GetComponent<Actor>();
		if (actor != null) {
			actor.attackEffects.rangedAttackDamage -= 1;
			actor.attackEffects.rangedAttackRadius -= 0.25f;
		}
	}

}
