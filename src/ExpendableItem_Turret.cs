using UnityEngine;

/// <summary>
/// Places a turret in front of the hero that fires the hero's own weapon at the enemies in range.
/// The fire and missile turrets change that attack; the random turret picks one of the three
/// kinds each time it is used.
/// </summary>
public class ExpendableItem_Turret : ExpenadableItem
{
	public const string GUN_TURRET = "TurretGun";
	public const string FIRE_TURRET = "TurretFire";
	public const string MISSILE_TURRET = "TurretMissile";

	private const float PLACE_DISTANCE = 2.0f;
	private const float TURRET_LIFE_TIME = 20.0f;

	public override string GetName()
	{
		return GUN_TURRET;
	}

	/// <summary>
	/// The kind of turret placed; its name is also the model loaded from Resources.
	/// </summary>
	protected virtual string getTurretName()
	{
		return GetName();
	}

	/// <summary>
	/// A turret needs a weapon to copy, so a hero without one places nothing and spends nothing.
	/// </summary>
	public override void UseItem(Actor playerActor, Transform aimTarget)
	{
		if (playerActor == null || playerActor.weaponScripts == null || playerActor.weaponScripts.Length == 0 || playerActor.weaponScripts[0] == null)
		{
			if (Debug.isDebugBuild) { Debug.LogWarning("ExpendableItem_Turret: No weapon to arm the turret with. Cannot place [" + GetName() + "]."); }
			return;
		}

		// Items used from a pickup were never counted, so only an owned one is spent.
		if (numberOwned > 0)
		{
			numberOwned--;
		}

		string turretName = getTurretName();
		Vector3 position = playerActor.transform.position + playerActor.transform.forward * PLACE_DISTANCE;

		GameObject model = Resources.Load(turretName) as GameObject;
		GameObject turretObject = model != null ? PrefabSpawner.Spawn(model, position, playerActor.transform.rotation) : new GameObject(turretName);
		turretObject.transform.position = position;
		turretObject.transform.rotation = playerActor.transform.rotation;

		Turret turret = turretObject.GetComponent<Turret>();
		if (turret == null)
		{
			turret = turretObject.AddComponent<Turret>();
		}
		turret.init(createAttack(turretName, playerActor.weaponScripts[0].generateBaseRangedAttack()), playerActor.firingTargetTags, TURRET_LIFE_TIME);

		Debug.Log("ExpendableItem_Turret: Placed [" + turretName + "] at " + position);
	}

	/// <summary>
	/// The gun turret fires the weapon as it is. The fire turret's shots always set the target
	/// alight; the missile turret's home in for double damage, at half the rate.
	/// </summary>
	protected RangedAttack createAttack(string turretName, RangedAttack attack)
	{
		switch (turretName)
		{
		case FIRE_TURRET:
			SpecialEffect[] specialEffects = new SpecialEffect[attack.specialEffects.Length + 1];
			attack.specialEffects.CopyTo(specialEffects, 0);
			specialEffects[attack.specialEffects.Length] = new SpecialEffect() { specialType = ESpecialType.FIRE, decimalChance = 1.0f };
			attack.specialEffects = specialEffects;
			break;

		case MISSILE_TURRET:
			attack.locomotion = ERangedAttackLocomotion.HOMING;
			attack.primaryDamage *= 2;
			attack.secondaryDamage *= 2;
			attack.rateOfFire *= 2;
			break;
		}
		return attack;
	}

	public override Texture2D GetIcon()
	{
		return Resources.Load("pickup_turretGun") as Texture2D;
	}
}
