using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A bonus item (see ExpendableItemFacade.addBounusExpendableItems): a strike from above that
/// drops one explosion after another on the enemies nearest the hero.
/// </summary>
public class ExpendableItem_Strike : ExpenadableItem
{
	private const int MAX_STRIKES = 6;
	private const float STRIKE_RANGE = 25.0f;
	private const float TIME_BETWEEN_STRIKES = 0.4f;
	private const int STRIKE_DAMAGE = 100;
	private const float STRIKE_RADIUS = 3.0f;

	public override string GetName()
	{
		return "Strike";
	}

	public override void UseItem(Actor playerActor, Transform aimTarget)
	{
		// Items used from a pickup were never counted, so only an owned one is spent.
		if (numberOwned > 0)
		{
			numberOwned--;
		}

		// The targets are chosen when the strike is called in; one that moves away before its turn
		// may escape the blast.
		List<GameObject> targets = new List<GameObject>();
		PrefabSpawner.FindGameObjectsWithTags(playerActor.firingTargetTags, ref targets);
		List<GameObjectAndDistance> targetsInRange = SortList.GetTargetsInRangeSorted(targets, playerActor.gameObject, STRIKE_RANGE * STRIKE_RANGE, true);

		List<Vector3> strikePositions = new List<Vector3>();
		foreach (GameObjectAndDistance target in targetsInRange)
		{
			if (strikePositions.Count >= MAX_STRIKES)
			{
				break;
			}
			Actor actor = target.objectInQuestion.GetComponent<Actor>();
			if (actor != null && !actor.IsDead)
			{
				strikePositions.Add(target.objectInQuestion.transform.position);
			}
		}

		// With nobody in range the strike still lands, on the aim target or the spot ahead.
		if (strikePositions.Count == 0)
		{
			strikePositions.Add(aimTarget != null ? aimTarget.position : playerActor.transform.position + playerActor.transform.forward * STRIKE_RADIUS * 2);
		}

		Debug.Log("ExpendableItem_Strike: Calling in [" + strikePositions.Count + "] strikes");
		playerActor.StartCoroutine(strike(strikePositions, playerActor.firingTargetTags));
	}

	private IEnumerator strike(List<Vector3> strikePositions, string[] targetTags)
	{
		foreach (Vector3 position in strikePositions)
		{
			yield return new WaitForSeconds(TIME_BETWEEN_STRIKES);
			ExpendableItem_Grenade.explode(GetName(), position, targetTags, STRIKE_DAMAGE, STRIKE_RADIUS);
		}
	}

	public override Texture2D GetIcon()
	{
		return Resources.Load("pickup_strike") as Texture2D;
	}
}
