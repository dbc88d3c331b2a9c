using UnityEngine;

public class Freeze : Effect {

	private const float FREEZE_DURATION = 3.0f;

	/// <summary>
	/// Only times the chill; the slowing is done in startEffect and undone in endEffect.
	/// </summary>
	public override bool update(GameObject affectedObject, float currentEffectTime, int weaponDamage) {
		return currentEffectTime + Time.deltaTime > FREEZE_DURATION;
	}

	/// <summary>
	/// Mathf.Min keeps any time already at or below 0.001, so a refrozen target stays slow for
	/// close to three seconds again.
	/// </summary>
	public override float resetTime (float currentEffectTime) {
		return currentEffectTime = Mathf.Min (0.001f, currentEffectTime);
	}

	public override GameObject getSpecialEffectPrefab () {
		return Resources.Load ("FREEZE") as GameObject;
	}

	/// <summary>
	/// The reverse of SpeedBoost: halves movement, whatever the actor's own speed ratio, and adds half
	/// again to the delay between ranged shots. endEffect undoes exactly the same.
	/// </summary>
	public override void startEffect (GameObject affectedObject) {
		Actor actor = affectedObject.GetComponent<Actor>();
		if (actor != null) {
			actor.attackEffects.rangedAttackRateOfFire += 0.5f;
			actor.armourEffects.speedDecimal = (actor.armourEffects.speedDecimal - 1f) * 0.5f;
			actor.resetSpeed ();
		}
	}

	public override void endEffect(GameObject affectedObject) {
		Actor actor = affectedObject.GetComponent<Actor>();
		if (actor != null) {
			actor.attackEffects.rangedAttackRateOfFire -= 0.5f;
			actor.armourEffects.speedDecimal = actor.armourEffects.speedDecimal * 2f + 1f;
			actor.resetSpeed ();
		}
	}

}
