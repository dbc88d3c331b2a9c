/*
 * Runs one timed status effect on an object. Update starts the effect when no visual is present,
 * hands each frame to the shared Effect picked by specialType, then advances its own timer. It
 * ends the effect once that Effect reports expiry. Each instance has its own timer and visual.
 */
using UnityEngine;

[System.Serializable]
public class SpecialEffect {

	public ESpecialType specialType;
	public float decimalChance = 0.5f;
	[System.NonSerialized] public int weaponDamage;

	private bool hasExpired = false;
	private float currentEffectTime = 0;
	private GameObject effectInstance;
	/// <summary>
	/// The table is indexed by the ESpecialType value cast to int, so its order must match the
	/// enum. The two plain Effect entries fill slots.
	/// </summary>
	private static Effect[] effects = { new Fire(), new Acid(), new Virus(), new ShortCircuit(), new Stun(), new Freeze(), new Effect(), new Effect(), 
		new SpeedBoost(), new PowerBoost(), new Healing(), new AutoTargeting(), new DanceFrenzy(), new Invincibility()};

	public bool HasExpired {
		get {
			return hasExpired;
		}
	}

	public bool doesEffect() {
		return Random.value < decimalChance;
	}

	public void update(GameObject affectedObject) {
		if (hasExpired) {
			return;
		}

		// A missing or deactivated visual restarts the effect and calls the Effect's startEffect
		// again.
		if (effectInstance == null || !effectInstance.active) {
			startEffect(affectedObject);
		}

		hasExpired = effects[(int)specialType].update(affectedObject, currentEffectTime, weaponDamage);
		// The timer advances after the Effect update, so on the first frame the Effect sees zero.
		currentEffectTime += Time.deltaTime;
		if (hasExpired) {
			endEffect (affectedObject);
		}
	}

	private void startEffect(GameObject affectedObject) {
		effects[(int)specialType].startEffect(affectedObject);

		Actor actor = affectedObject.GetComponent<Actor>();
		Transform parent = actor == null ? affectedObject.transform : actor.coreTransform;
		GameObject prefab = effects[(int)specialType].getSpecialEffectPrefab();
		if (prefab == null) {
			// When no prefab loads, an empty placeholder still gives the restart check an object
			// to test.
			effectInstance = new GameObject();
			effectInstance.name = "SpecialEffect" + specialType + "Placeholder";
		} else {
			effectInstance = PrefabSpawner.Spawn(prefab, parent.position, Quaternion.identity);
		}
		effectInstance.transform.parent = parent;
	}

	public void endEffect(GameObject affectedObject) {
		effects[(int)specialType].endEffect(affectedObject);
		hasExpired = true;

		if (effectInstance != null) {
			effectInstance.transform.parent = null;
			PrefabSpawner.Destroy(effectInstance);
		}
	}

	public SpecialEffect clone() {
		return new SpecialEffect() { decimalChance = decimalChance, specialType = specialType };
	}

	public void resetSpecialEffectTime() {
		currentEffectTime = effects[(int)specialType].resetTime(currentEffectTime);
	}

	public static void applySpecialDamage(int damage, Actor reciever, Color startColour, Color endColour) {
		reciever.takeDamage (damage);
	}

}
