using UnityEngine;

/// <summary>
/// Stateless handler for one ESpecialType, shared by every SpecialEffect of that type; the timing
/// lives in SpecialEffect. The base does nothing and ends on its first frame, which is what the
/// knock back and knock down slots need, since Weapon turns those into a force instead.
/// </summary>
public class Effect {

	/// <summary>
	/// Called once a frame with the time from before this frame's delta; returns true on the frame
	/// the effect ends.
	/// </summary>
	public virtual bool update(GameObject affectedObject, float currentEffectTime, int weaponDamage) {
		return true;
	}

	/// <summary>
	/// Gives the time a reapplied effect carries on from. By default it starts again.
	/// </summary>
	public virtual float resetTime(float currentEffectTime) {
		return 0;
	}

	/// <summary>
	/// Null means no visual; SpecialEffect then uses an empty placeholder.
	/// </summary>
	public virtual GameObject getSpecialEffectPrefab() {
		return null;
	}

	public virtual void startEffect(GameObject affectedObject) {
	}

	public virtual void endEffect(GameObject affectedObject) {
	}

}
