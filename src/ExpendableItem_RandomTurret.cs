using UnityEngine;

/// <summary>
/// A bonus item (see ExpendableItemFacade.addBounusExpendableItems): places a gun, fire or missile
/// turret, chosen at random on each use. Its name, TurretBase, is the one ItemIcon knows it by.
/// </summary>
public class ExpendableItem_RandomTurret : ExpendableItem_Turret
{
	private static string[] TURRET_NAMES = { GUN_TURRET, FIRE_TURRET, MISSILE_TURRET };

	public override string GetName()
	{
		return "TurretBase";
	}

	protected override string getTurretName()
	{
		return TURRET_NAMES[Random.Range(0, TURRET_NAMES.Length)];
	}

	public override Texture2D GetIcon()
	{
		return Resources.Load("pickup_turretBomb") as Texture2D;
	}
}
