using UnityEngine;

[System.Serializable]
public class MeleeAttack {
	public GameObject meleeSFXPrefab; // optional - what is spawned at the players position during their attack
	public Transform meleeSFXSpawnPoint; // optional - where the effect prefab is spawned
	public AudioAndVolume[] soundEffects; // optional - sounds made when the melee attack is commenced
	public SpecialEffect[] specialEffects; // optional - any extra effects that result from the attack
	public float primaryDamage; // the main damge that this attack does
	public float secondaryDamage; // the damage that falls off outside the primaryDamageRadius
	public float selfHarmDamage;
	public float primaryDamageRadius; // the arc distance that the attack hits
	public float secondaryDamageRadius; // the further arc distance that the attack hits
	public float primaryDamageArc; // the width of the main primary damage arc
	public float secondaryDamageArc; // the width of the secondaryDamageArc
	public float sfxPrefabSpawnTime; // how long to wait after attack has begun to spawn attackPrefab
	public float soundEffectPlayTime;
	public float rateOfFire; // how long to wait between attacks (minimum 1 second)
	public string animationName;
	public bool doPingPongAnim;

	public MeleeAttack () {}

	/// <summary>
	/// Special effects are copied one by one so each clone owns its own timers. The soundEffects
	/// array is shared, not copied.
	/// </summary>
	public MeleeAttack GetClone () {
		MeleeAttack newMeleeAttack = new MeleeAttack();

		newMeleeAttack.meleeSFXPrefab = meleeSFXPrefab;
		newMeleeAttack.meleeSFXSpawnPoint = meleeSFXSpawnPoint;
		
		// Throws if specialEffects is null.
		newMeleeAttack.specialEffects = new SpecialEffect[specialEffects.Length];
		for (int i = 0; i < specialEffects.Length; i++) {
			newMeleeAttack.specialEffects[i] = new SpecialEffect();
			newMeleeAttack.specialEffects[i].specialType = specialEffects[i].specialType;
			newMeleeAttack.specialEffects[i].decimalChance = specialEffects[i].decimalChance;
		}
		
		newMeleeAttack.primaryDamage = primaryDamage;
		newMeleeAttack.secondaryDamage = secondaryDamage;
		newMeleeAttack.selfHarmDamage = selfHarmDamage;
		newMeleeAttack.primaryDamageRadius = primaryDamageRadius;
		newMeleeAttack.secondaryDamageRadius = secondaryDamageRadius;
		newMeleeAttack.primaryDamageArc = primaryDamageArc;
		newMeleeAttack.secondaryDamageArc = secondaryDamageArc;
		newMeleeAttack.sfxPrefabSpawnTime = sfxPrefabSpawnTime;
		newMeleeAttack.rateOfFire = rateOfFire;
		newMeleeAttack.animationName = animationName;
		newMeleeAttack.doPingPongAnim = doPingPongAnim;

		newMeleeAttack.soundEffects = soundEffects;
		newMeleeAttack.soundEffectPlayTime = soundEffectPlayTime;

		return newMeleeAttack;
	}

	/// <summary>
	/// A rate of fire of zero or less counts as one second. Secondary damage is weighted at half.
	/// </summary>
	public float getDPS() {
		float rof = rateOfFire <= 0 ? 1f : rateOfFire;
		float value = primaryDamage / rof;
		value += secondaryDamage / rof / 2; 
		
		// Each effect other than knock-back adds 60% of primary damage times its chance. For
		// example, 10 damage with a 0.5 chance adds 3.
		foreach(SpecialEffect specialEffect in specialEffects) {
			if (specialEffect.specialType == ESpecialType.KNOCK_BACK) { continue; }
			value += primaryDamage * 0.6f * specialEffect.decimalChance;
		}

		return value;
	}
}
