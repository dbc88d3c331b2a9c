/*
 * Enemy that uses the brain death sounds for both dying and exploding. Unlike the base movement,
 * it walks straight at the first living target from getSortedListFromTags and ignores any aim
 * target.
 */
using UnityEngine;
using System.Collections.Generic;

public class CloseRangeEnemy : Enemy 
{
	protected override void setDeathSounds()
	{
		deathSounds = ResourceLoader.Instance.brainDeathSounds;
		explodeSounds = ResourceLoader.Instance.brainDeathSounds;
	}

	protected override void updateMoveTarget()
	{
		if(navMeshAgent == null || !navMeshAgent.enabled)
		{
			return;
		}
		if(!isMovingEnabled && navMeshAgent != null)
		{
			navMeshAgent.destination = transform.position;
			return;
		}
		
		navMeshAgent.speed = currentSpeed / 10.0f;
		
		if(currentMovementTargetUpdateTime > 0)
		{
			currentMovementTargetUpdateTime -= Time.deltaTime;
			return;
		}
		currentMovementTargetUpdateTime = MovementTargetUpdateTime;

		List<GameObjectAndDistance> sortedPlayers = getSortedListFromTags(movementTargetTags);
		
		if(sortedPlayers == null || sortedPlayers.Count == 0)
		{
			navMeshAgent.destination = transform.position;
			return;
		}
		
		// The destination stops half a unit back along this enemy's own forward axis. The halved
		// speed lasts only until the next frame sets it back to a tenth.
		navMeshAgent.speed = currentSpeed / 20.0f;
		navMeshAgent.destination = sortedPlayers[0].objectInQuestion.transform.position - transform.forward * 0.5f;
	}
}
