using UnityEngine;

/// <summary>
/// Calls the whole team in: every ally who is not already fighting is spawned beside the hero,
/// while there are free places around the hero. They fight until the next wave starts, when
/// GameFacade.startLevel sends all but the chosen ally away again.
/// </summary>
public class ExpendableItem_TeamAssemble : ExpenadableItem
{
	public override string GetName()
	{
		return "TeamAssemble";
	}

	public override void UseItem(Actor playerActor, Transform aimTarget)
	{
		if (PlayerController.Instance == null || PlayerController.Instance.allyPositions == null)
		{
			if (Debug.isDebugBuild) { Debug.LogWarning("ExpendableItem_TeamAssemble: No player to assemble around."); }
			return;
		}

		// Items used from a pickup were never counted, so only an owned one is spent.
		if (numberOwned > 0)
		{
			numberOwned--;
		}

		int freePositions = 0;
		foreach (AllyPosition allyPosition in PlayerController.Instance.allyPositions)
		{
			if (!allyPosition.isOccupied)
			{
				freePositions++;
			}
		}

		foreach (AllyDefinition ally in AllyManager.Instance.getAllAllies())
		{
			if (freePositions <= 0)
			{
				break;
			}
			if (ally.IsSpawned)
			{
				continue;
			}
			if (AllyManager.Instance.Spawn(ally.allyName) != null)
			{
				freePositions--;
				Debug.Log("ExpendableItem_TeamAssemble: [" + ally.allyName + "] joins the fight");
			}
		}
	}

	public override Texture2D GetIcon()
	{
		return Resources.Load("pickup_teamAssemble") as Texture2D;
	}
}
