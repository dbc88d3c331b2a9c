/*
 * Deals damage every 0.3 seconds for five seconds. Each tick is a coin flip between 0 and 20
 * percent of the weapon damage passed in.
 */
using UnityEngine;

public class Virus : Effect {

	private static Color DAMAGE_START_COLOUR = new Color(0.8470588f, 1, 0, 1);
	private static Color DAMAGE_END_COLOUR = new Color(0.8470588f, 1, 0, 0);
	
	private const float VIRUS_FREQUENCY = 0.3f;
	private const float VIRUS_DURATION = 5.0f;
	private const float VIRUS_MIN_DAMAGE_RATIO = 0.0f;
	private const float VIRUS_MAX_DAMAGE_RATIO = 0.2f;

	public override bool update(GameObject affectedObject, float currentEffectTime, int weaponDamage) {
		float value = currentEffectTime % VIRUS_FREQUENCY;
		if (value + Time.deltaTime > VIRUS_FREQUENCY) {
			// With a weaponDamage of 12, a tick deals 0 or CeilToInt(2.4) = 3. The minimum ratio
			// is zero, so about half the ticks deal nothing.
			int damage = Random.value > 0.5f ? Mathf.CeilToInt(VIRUS_MIN_DAMAGE_RATIO * weaponDamage) : Mathf.CeilToInt(VIRUS_MAX_DAMAGE_RATIO * weaponDamage);
			Actor reciever = affectedObject.GetComponent<Actor>();
			if (reciever != null) {
				SpecialEffect.applySpecialDamage (damage, reciever, DAMAGE_START_COLOUR, DAMAGE_END_COLOUR);
			}
		}
		return currentEffectTime + Time.deltaTime > VIRUS_DURATION;
	}
	
	public override float resetTime (float currentEffectTime) {
		// A restart keeps only the phase within the current tick interval, so 2.75 becomes 0.05.
		// The tick timing stays aligned while the duration starts over.
		return currentEffectTime % VIRUS_FREQUENCY;
	}
	
	public override GameObject getSpecialEffectPrefab () {
		return Resources.Load ("VIRUS") as GameObject;
	}

}
