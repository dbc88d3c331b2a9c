using UnityEngine;

/// <summary>
/// A bolt strikes at once. Weapon.FireRangedAttack hands it the target itself rather than a
/// lead point, and it lands on that actor without flying; with no actor to strike it goes along
/// its line, as a lazer does.
/// </summary>
public class Bolt : Projectile {
	protected override void launch() {
		Actor targetActor = target == null ? null : findActor(target.gameObject);
		if(targetActor != null && !targetActor.IsDead && isTarget(targetActor.gameObject)) {
			transform.position = target.position;
			impact(targetActor.gameObject, target.position, Vector3.up);
		} else {
			fireAlongLine();
		}
	}
}
