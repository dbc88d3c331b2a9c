using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Thrown in an arc at the aim target, or straight ahead when there is none, and explodes where it
/// lands, hurting every target close by. The strike drops the same explosion from above.
/// </summary>
public class ExpendableItem_Grenade : ExpenadableItem
{
	private const float THROW_DISTANCE = 8.0f;
	private const float FLIGHT_TIME = 1.0f;
	private const float ARC_HEIGHT = 3.0f;
	private const int GRENADE_DAMAGE = 60;
	private const float GRENADE_RADIUS = 4.0f;

	public override string GetName()
	{
		return "Grenade";
	}

	public override void UseItem(Actor playerActor, Transform aimTarget)
	{
		// Items used from a pickup were never counted, so only an owned one is spent.
		if (numberOwned > 0)
		{
			numberOwned--;
		}

		Vector3 start = playerActor.transform.position + Vector3.up;
		Vector3 target = aimTarget != null ? aimTarget.position : playerActor.transform.position + playerActor.transform.forward * THROW_DISTANCE;

		// The flight runs on the thrower, since an item is not a MonoBehaviour.
		playerActor.StartCoroutine(throwGrenade(start, target, playerActor.firingTargetTags));
	}

	/// <summary>
	/// Moves along a parabola that peaks ARC_HEIGHT above the straight line halfway through.
	/// </summary>
	private IEnumerator throwGrenade(Vector3 start, Vector3 target, string[] targetTags)
	{
		GameObject model = Resources.Load(GetName()) as GameObject;
		GameObject grenade = model != null ? PrefabSpawner.Spawn(model, start, Quaternion.identity) : new GameObject(GetName());

		float time = 0;
		while (time < FLIGHT_TIME)
		{
			time += Time.deltaTime;
			float t = Mathf.Clamp01(time / FLIGHT_TIME);
			Vector3 position = Vector3.Lerp(start, target, t);
			position.y += ARC_HEIGHT * 4 * t * (1 - t);
			grenade.transform.position = position;
			yield return null;
		}

		PrefabSpawner.Destroy(grenade);
		explode(GetName(), target, targetTags, GRENADE_DAMAGE, GRENADE_RADIUS);
	}

	/// <summary>
	/// Every live target with one of targetTags within radius of position takes the damage. The
	/// explosion effect is spawned first and also serves as the point that distances are taken from.
	/// </summary>
	public static void explode(string itemName, Vector3 position, string[] targetTags, int damage, float radius)
	{
		GameObject explosion = PrefabSpawner.Spawn(ResourceLoader.Instance.explodeFxPrefab, position, Quaternion.identity);

		List<GameObject> targets = new List<GameObject>();
		PrefabSpawner.FindGameObjectsWithTags(targetTags, ref targets);
		List<GameObjectAndDistance> targetsInRange = SortList.GetTargetsInRangeSorted(targets, explosion, radius * radius, true);

		Debug.Log("ExpendableItem: [" + itemName + "] exploded at " + position + " with [" + targetsInRange.Count + "] targets in range");

		foreach (GameObjectAndDistance target in targetsInRange)
		{
			Actor actor = target.objectInQuestion.GetComponent<Actor>();
			if (actor == null || actor.IsDead)
			{
				continue;
			}
			actor.takeDamage(damage);
			Debug.Log("ExpendableItem: [" + itemName + "] hit [" + actor.name + "], health now [" + actor.currentHealth + "]");
		}
	}

	public override Texture2D GetIcon()
	{
		return Resources.Load("pickup_grenade") as Texture2D;
	}
}
