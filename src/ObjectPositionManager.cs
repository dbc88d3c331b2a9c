using UnityEngine;

/// <summary>
/// One slot of a menu carousel: the model it shows glides to the slot's position over
/// transitionTime seconds. The static helpers take a model's shadow and wrist weapon off and put
/// a weapon on.
/// </summary>
public class ObjectPositionManager {
	private const string WEAPON_PARENT_LOCATION = "root/waist/middleSpine/rightArm/rightElbow/rightWrist";

	public Transform position;
	public GameObject gameObjectHandled;
	private float transitionTime;

	public ObjectPositionManager(Transform position, float transitionTime) {
		this.position = position;
		this.transitionTime = transitionTime;
	}

	public void manageNewGameObject(GameObject newGameObject) {
		gameObjectHandled = newGameObject;
	}

	/// <summary>
	/// Hands the model over without destroying it, leaving the slot empty.
	/// </summary>
	public GameObject removeObject() {
		GameObject removed = gameObjectHandled;
		gameObjectHandled = null;
		return removed;
	}

	/// <summary>
	/// Weapon and shadow go back to their caches before the model does.
	/// </summary>
	public void clear() {
		if(gameObjectHandled != null) {
			removeCurrentWeapon(gameObjectHandled);
			removeShadow(gameObjectHandled);
			PrefabSpawner.Destroy(gameObjectHandled);
		}
		gameObjectHandled = null;
	}

	public void setWeapon(string weaponName) {
		if(gameObjectHandled == null) {
			return;
		}
		removeCurrentWeapon(gameObjectHandled);
		setNewWeapon(Facades<WeaponFacade>.Instance.GetWeapon(weaponName), gameObjectHandled);
	}

	public void update() {
		if(gameObjectHandled == null || position == null) {
			return;
		}
		float step = transitionTime > 0 ? Mathf.Clamp01(Time.deltaTime / transitionTime) : 1f;
		gameObjectHandled.transform.position = Vector3.Lerp(gameObjectHandled.transform.position, position.position, step);
		gameObjectHandled.transform.rotation = Quaternion.Slerp(gameObjectHandled.transform.rotation, position.rotation, step);
	}

	/// <summary>
	/// Takes every shadow (a ShadowFollow) off the model and returns it to its cache.
	/// </summary>
	public static void removeShadow(GameObject model) {
		if(model == null) {
			return;
		}
		foreach(ShadowFollow shadow in model.GetComponentsInChildren<ShadowFollow>()) {
			shadow.transform.parent = null;
			PrefabSpawner.Destroy(shadow.gameObject);
		}
	}

	/// <summary>
	/// Takes the weapon off the model's right wrist, where armour models hold it.
	/// </summary>
	public static void removeCurrentWeapon(GameObject armour) {
		if(armour == null) {
			return;
		}
		Transform wrist = armour.transform.Find(WEAPON_PARENT_LOCATION);
		if(wrist == null) {
			return;
		}
		for(int i = wrist.childCount - 1; i >= 0; i--) {
			Transform weapon = wrist.GetChild(i);
			if(weapon.gameObject.name.StartsWith("Weapon_") || weapon.gameObject.name.StartsWith("HDWeapon_")) {
				weapon.parent = null;
				PrefabSpawner.Destroy(weapon.gameObject);
			}
		}
	}

	/// <summary>
	/// Puts the weapon's HD model in the armour model's right hand.
	/// </summary>
	public static void setNewWeapon(WeaponDefinition weaponDefinition, GameObject armour) {
		if(weaponDefinition == null || armour == null) {
			return;
		}
		Transform wrist = armour.transform.Find(WEAPON_PARENT_LOCATION);
		if(wrist == null) {
			return;
		}
		GameObject weapon = weaponDefinition.getHDInstance();
		weapon.transform.parent = wrist;
		weapon.transform.localPosition = Vector3.zero;
		weapon.transform.localEulerAngles = Vector3.zero;
		weapon.transform.localScale = Vector3.one;
	}
}
