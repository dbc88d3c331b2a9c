using UnityEngine;

public class Fire : Effect {

	private static Color DAMAGE_START_COLOUR = new Color(1, 0.4f, 0, 1);
	private static Color DAMAGE_END_COLOUR = new Color(1, 0.4f, 0, 0);

	private const float FIRE_FREQUENCY = 0.5f;
	private const float FIRE_DURATION = 3.0f;
	private const float FIRE_DAMAGE_RATIO = 0.2f;

	/// <summary>
	/// Burns every 0.5 s for three seconds. Each tick does 20% of the weapon damage, rounded up, so
	/// 10 weapon damage deals 2 a tick and 12 in all.
	/// </summary>
	public override bool update(GameObject affectedObject, float currentEffectTime, int weaponDamage) {
		float value = currentEffectTime % FIRE_FREQUENCY;
		if (value + Time.deltaTime >= FIRE_FREQUENCY) {
			Actor reciever = affectedObject.GetComponent<Actor>();
			if (reciever != null) {
				SpecialEffect.applySpecialDamage (Mathf.CeilToInt(FIRE_DAMAGE_RATIO * weaponDamage), reciever, DAMAGE_START_COLOUR, DAMAGE_END_COLOUR);
			}
		}
		return currentEffectTime + Time.deltaTime > FIRE_DURATION;
	}

	/// <summary>
	/// Catching fire again restarts the full three seconds.
	/// </summary>
	public override float resetTime (float currentEffectTime) {
		return currentEffectTime = 0;
	}

	public override GameObject getSpecialEffectPrefab () {
		return Resources.Load ("FIRE") as GameObject;
	}

}
