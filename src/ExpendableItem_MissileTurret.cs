using UnityEngine;

/// <summary>
/// A turret firing slow, homing, doubly damaging missiles.
/// </summary>
public class ExpendableItem_MissileTurret : ExpendableItem_Turret
{
	public override string GetName()
	{
		return MISSILE_TURRET;
	}

	public override Texture2D GetIcon()
	{
		return Resources.Load("pickup_turretMissile") as Texture2D;
	}
}
