using UnityEngine;

public class DanceFrenzy : Effect {

	private const float DANCE_DURATION = 4.0f;

	/// <summary>
	/// Only times the dance; the actor is held and set dancing in startEffect and let go in
	/// endEffect.
	/// </summary>
	public override bool update(GameObject affectedObject, float currentEffectTime, int weaponDamage) {
		return currentEffectTime + Time.deltaTime > DANCE_DURATION;
	}

	/// <summary>
	/// Reapplying restarts the full four seconds.
	/// </summary>
	public override float resetTime (float currentEffectTime) {
		return currentEffectTime = 0;
	}

	public override GameObject getSpecialEffectPrefab () {
		return Resources.Load ("DANCE_FRENZY") as GameObject;
	}

	/// <summary>
	/// The dancer can neither move, fire nor melee. The clip is the one setUpDefaultAnims adds on
	/// layer 3, so it plays over the running and aiming layers.
	/// </summary>
	public override void startEffect (GameObject affectedObject) {
		Actor actor = affectedObject.GetComponent<Actor>();
		if (actor != null) {
			actor.setCanMove (false);
			actor.setCanFire (false);
			actor.setCanMelee (false);

			string clip = getDanceClip (actor);
			if (actor.animation != null && actor.animation[clip] != null) {
				actor.animation.CrossFade (clip);
			}
		}
	}

	public override void endEffect(GameObject affectedObject) {
		Actor actor = affectedObject.GetComponent<Actor>();
		if (actor != null) {
			actor.setCanMove (true);
			actor.setCanFire (true);
			actor.setCanMelee (true);

			string clip = getDanceClip (actor);
			if (actor.animation != null && actor.animation[clip] != null) {
				actor.animation.Stop (clip);
			}
		}
	}

	private static string getDanceClip(Actor actor) {
		return actor.isBigBoy ? "gangnam_big" : "gangnam";
	}

}
