using UnityEngine;

/// <summary>
/// A turret whose shots set their targets alight.
/// </summary>
public class ExpendableItem_FireTurret : ExpendableItem_Turret
{
	public override string GetName()
	{
		return FIRE_TURRET;
	}

	public override Texture2D GetIcon()
	{
		return Resources.Load("pickup_turretFire") as Texture2D;
	}
}
