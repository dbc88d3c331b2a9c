/*
 * Holds one spawn-point Transform for projectiles, which is set in the Inspector.
 */
using UnityEngine;

public class ProjectileSpawner : MonoBehaviour {

	public Transform projectileSpawnpoint;
	
}
