using UnityEngine;

public class AutoTargeting : Effect {

	private const float AUTO_FIRE_DURATION = 15;

	/// <summary>
	/// Only counts down; auto fire itself is switched on in startEffect and off in endEffect.
	/// </summary>
	public override bool update (GameObject affectedObject, float currentEffectTime, int weaponDamage)
	{
		return currentEffectTime + Time.deltaTime > AUTO_FIRE_DURATION;
	}

	/// <summary>
	/// Restarts at 0.001 rather than 0, so auto fire runs another fifteen seconds.
	/// </summary>
	public override float resetTime (float currentEffectTime)
	{
		return currentEffectTime = 0.001f;
	}

	public override GameObject getSpecialEffectPrefab ()
	{
		return Resources.Load ("AUTO_TARGETING") as GameObject;
	}

	/// <summary>
	/// Only the hero can auto fire, so anything without a PlayerController is left untouched
	/// (SpecialEffectPickup gives this effect to the user alone).
	/// </summary>
	public override void startEffect (GameObject affectedObject) {
		PlayerController player = affectedObject.GetComponent<PlayerController>();
		if (player != null) {
			player.AutoFire = true;
		}
	}

	public override void endEffect(GameObject affectedObject) {
		PlayerController player = affectedObject.GetComponent<PlayerController>();
		if (player != null) {
			player.AutoFire = false;
		}
	}
}
