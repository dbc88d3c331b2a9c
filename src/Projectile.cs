using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A fired shot. It moves by its attack's locomotion and tests the way ahead with a raycast on
/// the layers its side may hit (Weapon.GetLayerMaskFromLayerForTargetingRaycast), so a shot stops
/// at scenery and damages only actors whose tag its attack targets. On impact it deals the
/// primary damage to what it struck, the radius damage around the point, spawns its impact prefab
/// and the sub-projectiles that split on impact, then goes back to the spawner's cache.
/// </summary>
public class Projectile : MonoBehaviour {
	private const float HOMING_TURN_RATE = 5.0f;
	private const float RANDOM_TURN_RATE = 180.0f;

	protected RangedAttack rangedAttack;
	protected Transform target;
	protected Vector3 targetLocation;
	protected string[] targetTags;
	protected List<GameObject> previousChainTargets;

	private bool isFlying;
	private float distanceTravelled;
	private Vector3 arcStart;
	private float arcTime;
	private float arcDuration;
	private ProjectileSpawner subProjectileSpawner;

	public void init(Transform spawnPoint, Transform target, RangedAttack rangedAttack, List<GameObject> previousChainTargets, string[] targetTags) {
		setUp(target, target.position, rangedAttack, previousChainTargets, targetTags);
	}

	public void init(Transform spawnPoint, Vector3 targetLocation, RangedAttack rangedAttack, List<GameObject> previousChainTargets, string[] targetTags) {
		setUp(null, targetLocation, rangedAttack, previousChainTargets, targetTags);
	}

	/// <summary>
	/// Everything is reset here, since a cached projectile is used again.
	/// </summary>
	private void setUp(Transform target, Vector3 targetLocation, RangedAttack rangedAttack, List<GameObject> previousChainTargets, string[] targetTags) {
		this.target = target;
		this.targetLocation = targetLocation;
		this.rangedAttack = rangedAttack;
		this.previousChainTargets = previousChainTargets;
		this.targetTags = targetTags;

		isFlying = true;
		distanceTravelled = 0;
		arcStart = transform.position;
		arcTime = 0;
		Vector3 flatDistance = targetLocation - arcStart;
		flatDistance.y = 0;
		arcDuration = rangedAttack.projectileSpeed > 0 ? flatDistance.magnitude / rangedAttack.projectileSpeed : 0;

		launch();
	}

	/// <summary>
	/// A lazer strikes along its line at once; everything else flies in Update.
	/// </summary>
	protected virtual void launch() {
		if(rangedAttack.locomotion == ERangedAttackLocomotion.LAZER) {
			fireAlongLine();
		}
	}

	void Update() {
		if(!isFlying) {
			return;
		}

		switch(rangedAttack.locomotion) {
		case ERangedAttackLocomotion.ARC:
			updateArc();
			return;
		case ERangedAttackLocomotion.HOMING:
			if(target != null && target.gameObject.activeInHierarchy) {
				Vector3 toTarget = (target.position - transform.position).normalized;
				Vector3 forward = Vector3.Slerp(transform.forward, toTarget, Mathf.Clamp01(HOMING_TURN_RATE * Time.deltaTime));
				transform.LookAt(transform.position + forward);
			}
			break;
		case ERangedAttackLocomotion.RANDOM:
			transform.eulerAngles = transform.eulerAngles + new Vector3(0, Random.Range(-RANDOM_TURN_RATE, RANDOM_TURN_RATE) * Time.deltaTime, 0);
			break;
		}

		float step = rangedAttack.projectileSpeed * Time.deltaTime;
		RaycastHit hit;
		if(Physics.Raycast(transform.position, transform.forward, out hit, step, targetingMask)) {
			transform.position = hit.point;
			impact(hit.collider.gameObject, hit.point, hit.normal);
			return;
		}

		transform.position = transform.position + transform.forward * step;
		distanceTravelled += step;
		// Out of range: the shot fades without an impact.
		if(distanceTravelled >= rangedAttack.range) {
			isFlying = false;
			PrefabSpawner.Destroy(gameObject);
		}
	}

	/// <summary>
	/// An arcing shot is indirect: it goes over whatever is in the way and lands on its target
	/// location, damaging only by radius.
	/// </summary>
	private void updateArc() {
		arcTime += Time.deltaTime;
		float progress = arcDuration > 0 ? Mathf.Clamp01(arcTime / arcDuration) : 1f;
		Vector3 position = Vector3.Lerp(arcStart, targetLocation, progress);
		Vector3 flatDistance = targetLocation - arcStart;
		flatDistance.y = 0;
		// A parabola half as high as the throw is long.
		position.y += flatDistance.magnitude * 0.5f * 4f * progress * (1f - progress);
		transform.position = position;
		if(progress >= 1f) {
			impact(null, targetLocation, Vector3.up);
		}
	}

	protected void fireAlongLine() {
		RaycastHit hit;
		if(Physics.Raycast(transform.position, transform.forward, out hit, rangedAttack.range, targetingMask)) {
			transform.position = hit.point;
			impact(hit.collider.gameObject, hit.point, hit.normal);
		} else {
			isFlying = false;
			PrefabSpawner.Destroy(gameObject);
		}
	}

	protected void impact(GameObject objectHit, Vector3 point, Vector3 normal) {
		isFlying = false;

		Actor actorHit = objectHit == null ? null : findActor(objectHit);
		GameObject targetHit = (actorHit != null && isTarget(actorHit.gameObject)) ? actorHit.gameObject : null;
		if(targetHit != null) {
			Weapon.rangedAttackHit(true, targetHit, rangedAttack, transform.forward);
		}

		// Radius damage: the radii are squared distances, as RangedAttack's fields say.
		if(rangedAttack.primaryDamageRadius > 0 || rangedAttack.secondaryDamageRadius > 0) {
			foreach(GameObject nearby in PrefabSpawner.FindGameObjectsWithTag(targetTags)) {
				Actor nearbyActor = nearby.GetComponent<Actor>();
				if(nearby == targetHit || nearbyActor == null || nearbyActor.IsDead) {
					continue;
				}
				float squareDistance = (nearby.transform.position - point).sqrMagnitude;
				if(squareDistance < rangedAttack.primaryDamageRadius) {
					Weapon.rangedAttackHit(true, nearby, rangedAttack, nearby.transform.position - point);
				} else if(squareDistance < rangedAttack.secondaryDamageRadius) {
					Weapon.rangedAttackHit(false, nearby, rangedAttack, nearby.transform.position - point);
				}
			}
		}

		if(rangedAttack.impactPrefab != null) {
			PrefabSpawner.Spawn(rangedAttack.impactPrefab, point, transform.rotation);
		}

		// Splits, chains, clusters and parallel lines split from the point of impact; spreads were
		// fired with the shot.
		if(rangedAttack.numberOfSubProjectiles > 0 && rangedAttack.subProjectiles != null && rangedAttack.subProjectiles.Length > 0) {
			switch(rangedAttack.subProjectileType) {
			case ESubProjectileType.SPLIT_ON_COLLISION:
			case ESubProjectileType.CHAIN:
			case ESubProjectileType.CLUSTER:
			case ESubProjectileType.PARALLEL:
				if(subProjectileSpawner == null) {
					subProjectileSpawner = gameObject.AddComponent<ProjectileSpawner>();
					subProjectileSpawner.projectileSpawnpoint = transform;
				}
				Weapon.FireRangedAttackSubProjectiles(subProjectileSpawner, rangedAttack, targetHit == null ? null : targetHit.transform, point, gameObject, previousChainTargets, normal, Vector3.zero);
				break;
			}
		}

		PrefabSpawner.Destroy(gameObject);
	}

	/// <summary>
	/// Without target tags any actor is fair game.
	/// </summary>
	protected bool isTarget(GameObject candidate) {
		if(targetTags == null) {
			return true;
		}
		foreach(string tag in targetTags) {
			if(candidate.tag == tag) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The actor that owns a collider, on the collider's object or above it.
	/// </summary>
	protected static Actor findActor(GameObject objectHit) {
		for(Transform current = objectHit.transform; current != null; current = current.parent) {
			Actor actor = current.GetComponent<Actor>();
			if(actor != null) {
				return actor;
			}
		}
		return null;
	}

	private int targetingMask {
		get { return Weapon.GetLayerMaskFromLayerForTargetingRaycast(gameObject.layer); }
	}
}
