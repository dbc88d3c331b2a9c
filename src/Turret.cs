using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A turret placed by an expendable item. It stays where it was put, turns to the nearest live
/// target in range and fires its ranged attack at it, until its time runs out or the wave ends.
/// </summary>
public class Turret : ProjectileSpawner
{
	private const float MIN_TIME_BETWEEN_SHOTS = 0.25f;
	private const float FIRING_TARGET_UPDATE_TIME = 0.5f;

	public RangedAttack rangedAttack;
	public string[] firingTargetTags;
	public float lifeTime = 20.0f;

	private float currentLifeTime;
	private float currentFiringTime;
	private float currentFiringTargetUpdateTime;
	private GameObject currentAimTarget;
	private List<GameObject> targets = new List<GameObject>();

	/// <summary>
	/// Also runs on a pooled turret, so every timer starts again. The turret stands on the
	/// squadmate layer, so its projectiles are the player's side.
	/// </summary>
	public void init(RangedAttack turretAttack, string[] targetTags, float turretLifeTime)
	{
		rangedAttack = turretAttack;
		firingTargetTags = targetTags;
		lifeTime = turretLifeTime;

		currentLifeTime = lifeTime;
		currentFiringTime = 0;
		currentFiringTargetUpdateTime = 0;
		currentAimTarget = null;

		gameObject.layer = Weapon.SQUADMATE_LAYER;

		if (projectileSpawnpoint == null)
		{
			projectileSpawnpoint = new GameObject("ProjectileSpawnPoint").transform;
			projectileSpawnpoint.parent = transform;
			projectileSpawnpoint.localPosition = new Vector3(0, 1, 0.5f);
			projectileSpawnpoint.localRotation = Quaternion.identity;
		}
	}

	void Update()
	{
		if (rangedAttack == null)
		{
			return;
		}

		currentLifeTime -= Time.deltaTime;
		if (currentLifeTime <= 0)
		{
			dieQuietly();
			return;
		}

		updateAttackTarget();
		updateFiring();
	}

	/// <summary>
	/// Keeps the current target while it is alive and in range; otherwise takes the nearest one.
	/// </summary>
	private void updateAttackTarget()
	{
		if (currentFiringTargetUpdateTime > 0 && isValidTarget(currentAimTarget))
		{
			currentFiringTargetUpdateTime -= Time.deltaTime;
			return;
		}
		currentFiringTargetUpdateTime = FIRING_TARGET_UPDATE_TIME;

		targets.Clear();
		PrefabSpawner.FindGameObjectsWithTags(firingTargetTags, ref targets);
		List<GameObjectAndDistance> potentialsInRange = SortList.GetTargetsInRangeSorted(targets, gameObject, rangedAttack.range * rangedAttack.range, true);

		GameObject newTarget = null;
		foreach (GameObjectAndDistance potential in potentialsInRange)
		{
			if (isValidTarget(potential.objectInQuestion))
			{
				newTarget = potential.objectInQuestion;
				break;
			}
		}

		if (newTarget != null && newTarget != currentAimTarget)
		{
			Debug.Log("Turret [" + name + "]: Targeting [" + newTarget.name + "]");
		}
		currentAimTarget = newTarget;
	}

	private bool isValidTarget(GameObject target)
	{
		if (target == null || !target.activeInHierarchy)
		{
			return false;
		}
		Actor actor = target.GetComponent<Actor>();
		if (actor != null && actor.IsDead)
		{
			return false;
		}
		return Vector3.Distance(transform.position, target.transform.position) <= rangedAttack.range;
	}

	/// <summary>
	/// Turns only about the vertical axis, and fires a fresh copy of the attack each time, so the
	/// configured attack is never changed by a shot.
	/// </summary>
	private void updateFiring()
	{
		if (currentFiringTime > 0)
		{
			currentFiringTime -= Time.deltaTime;
		}

		if (currentAimTarget == null)
		{
			return;
		}

		Vector3 lookPosition = currentAimTarget.transform.position;
		lookPosition.y = transform.position.y;
		transform.LookAt(lookPosition);

		if (currentFiringTime > 0)
		{
			return;
		}
		currentFiringTime = Mathf.Max(rangedAttack.rateOfFire, MIN_TIME_BETWEEN_SHOTS);

		RangedAttack shot = rangedAttack.GetClone();
		shot.targetTags = firingTargetTags;
		Weapon.FireRangedAttack(this, shot, currentAimTarget.transform, currentAimTarget.transform.position);
	}

	/// <summary>
	/// Removed without a sound or an explosion, as at the end of a wave.
	/// </summary>
	public void dieQuietly()
	{
		currentAimTarget = null;
		rangedAttack = null;
		PrefabSpawner.Destroy(gameObject);
	}
}
