using UnityEngine;

public class Acid : Effect {

	private static Color DAMAGE_START_COLOUR = new Color(0.2f, 1, 0.2f, 1);
	private static Color DAMAGE_END_COLOUR = new Color(0.2f, 1, 0.2f, 0);

	private const float ACID_FREQUENCY = 1.0f;
	private const float ACID_DURATION = 6.0f;
	private const float ACID_DAMAGE_RATIO = 0.15f;

	/// <summary>
	/// Eats away once a second for six seconds: slower than fire, but longer. Each tick does 15%
	/// of the weapon damage, rounded up, so 10 weapon damage deals 2 a tick.
	/// </summary>
	public override bool update(GameObject affectedObject, float currentEffectTime, int weaponDamage) {
		float value = currentEffectTime % ACID_FREQUENCY;
		if (value + Time.deltaTime > ACID_FREQUENCY) {
			Actor reciever = affectedObject.GetComponent<Actor>();
			if (reciever != null) {
				SpecialEffect.applySpecialDamage (Mathf.CeilToInt(ACID_DAMAGE_RATIO * weaponDamage), reciever, DAMAGE_START_COLOUR, DAMAGE_END_COLOUR);
			}
		}
		return currentEffectTime + Time.deltaTime > ACID_DURATION;
	}

	/// <summary>
	/// Like Virus, keeps the phase within the current tick, so a fresh splash keeps the tick rhythm
	/// and restarts the six seconds.
	/// </summary>
	public override float resetTime (float currentEffectTime) {
		return currentEffectTime % ACID_FREQUENCY;
	}

	public override GameObject getSpecialEffectPrefab () {
		return Resources.Load ("ACID") as GameObject;
	}

}
