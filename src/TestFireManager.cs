using UnityEngine;

/// <summary>
/// The weapon preview of the customise and building screens: the weapon chosen on the menu stage
/// is held at firingPosition and fires at targetPosition at its rate of fire while the preview is
/// viewed, filmed by testFireCamera. Its shots target no tag, so they hit nothing.
/// </summary>
public class TestFireManager : MonoBehaviour {
	private static TestFireManager _instance;
	public static TestFireManager Instance {
		get { return _instance; }
	}

	public Camera testFireCamera;
	public Transform firingPosition;
	public Transform targetPosition;

	private GameObject currentWeapon;
	private Weapon currentWeaponScript;
	private float firingTime;
	private bool isBeingViewed;

	/// <summary>
	/// The camera runs only while viewed; leaving the preview puts the weapon away.
	/// </summary>
	public bool IsBeingViewed {
		get { return isBeingViewed; }
		set {
			isBeingViewed = value;
			if(testFireCamera != null) {
				testFireCamera.enabled = value;
			}
			if(!value) {
				clearWeapon();
			}
		}
	}

	void Awake() {
		_instance = this;
	}

	/// <summary>
	/// Swaps the held weapon for the one selected on the menu stage.
	/// </summary>
	public void refreshWeapon() {
		clearWeapon();
		if(ArmourViewManager.Instance == null || Facades<WeaponFacade>.Instance == null) {
			return;
		}
		WeaponDefinition weaponDefinition = Facades<WeaponFacade>.Instance.GetWeapon(ArmourViewManager.Instance.CurrentWeaponName);
		if(weaponDefinition == null) {
			return;
		}
		currentWeapon = weaponDefinition.getInstance();
		currentWeapon.transform.parent = firingPosition;
		currentWeapon.transform.localPosition = Vector3.zero;
		currentWeapon.transform.localRotation = Quaternion.identity;
		currentWeaponScript = currentWeapon.GetComponentInChildren<Weapon>();
		firingTime = 0;
	}

	void Update() {
		if(!isBeingViewed || currentWeaponScript == null || targetPosition == null) {
			return;
		}
		firingTime -= Time.deltaTime;
		if(firingTime > 0) {
			return;
		}
		RangedAttack attack = currentWeaponScript.generateBaseRangedAttack();
		if(attack.projectilePrefab == null) {
			return;
		}
		attack.targetTags = new string[0];
		Weapon.FireRangedAttack(currentWeaponScript, attack, targetPosition, targetPosition.position);
		firingTime = attack.rateOfFire;
	}

	private void clearWeapon() {
		if(currentWeapon != null) {
			currentWeapon.transform.parent = null;
			PrefabSpawner.Destroy(currentWeapon);
		}
		currentWeapon = null;
		currentWeaponScript = null;
	}
}
