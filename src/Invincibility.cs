/*
 * Sets the Actor's invincibility flag when the effect starts and clears it when it ends. Expiry is
 * reported once the accumulated effect time passes 15 seconds.
 */
using UnityEngine;

public class Invincibility : Effect {

	private const float INVINCIBILITY_DURATION = 15;

	public override bool update (GameObject affectedObject, float currentEffectTime, int weaponDamage)
	{
		return currentEffectTime + Time.deltaTime > INVINCIBILITY_DURATION;
	}

	public override float resetTime (float currentEffectTime)
	{
		// A restart puts the timer at 0.001, which gives back nearly the full 15 seconds.
		return currentEffectTime = 0.001f;
	}
	
	public override GameObject getSpecialEffectPrefab ()
	{
		return Resources.Load ("INVINCIBLITY") as GameObject;
	}

	public override void startEffect (GameObject affectedObject) {
		Actor actor = affectedObject.GetComponent<Actor>();
		if (actor != null) {
			actor.isInvincible = true;
		}
	}


	public override void endEffect(GameObject affectedObject) {
		Actor actor = affectedObject.GetComponent<Actor>();
		if (actor != null) {
			actor.isInvincible = false;
		}
	}
}
