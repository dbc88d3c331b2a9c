using UnityEngine;

/**
*	The LevelStarter script exists to allow
*	a single level to be run by itself in the editor
*	without having to run the menus
*/
public class LevelStarter : MonoBehaviour
{
	public GameObject playerStart;
	public bool doSpawnPlayerInEditor = true;
	/// <summary>
	/// Starts true so Update does not spawn a player unless Start decided one is needed.
	/// </summary>
	private bool hasSpawnedPlayerInEditor = true;
	public AudioClip levelMusic;
	EnemyWaveManager[] waveManagers;
	
	public bool doStartLevel;
	bool hasLevelStarted;
	bool hasStartedMusic;
	int delayFrames = 3;
	
	Actor[] actors;
		
	void Start()
	{
		// Enemy wave managers found at scene load are the only ones started by startLevel.
		waveManagers = FindObjectsOfType(typeof(EnemyWaveManager)) as EnemyWaveManager[];

		foreach(EnemyWaveManager waveManager in waveManagers) {
			if(waveManager.potentialEntryPoints == null || waveManager.potentialEntryPoints.Length == 0 || waveManager.potentialEntryPoints[0] == null) {
				continue;
			}
			PlayerRelativeEntryPoint playerPoint = waveManager.potentialEntryPoints[0] as PlayerRelativeEntryPoint;
			if(playerPoint != null) {
				PickupManager.Instance.setPlayerRelativeEntryPoint(playerPoint);
			}
		}
		
		// Every non-ally actor is frozen, with its NavMeshAgent, until startLevel; startLevel
		// re-enables all actors in this list.
		actors = FindObjectsOfType(typeof(Actor)) as Actor[];
		foreach(Actor actor in actors) {
			if(actor as PlayerAlly != null) {
				continue;
			}
			GameObject go = actor.gameObject;
			actor.enabled = false;
			NavMeshAgent navMeshAgent = go.GetComponent<NavMeshAgent>();
			if(navMeshAgent != null) {
				navMeshAgent.enabled = false;
			}
		}
		
		if(Application.isEditor) {
			//Spawn the player - so we don't have to remember
			if(Facades<GameFacade>.Instance == null
			  || Facades<GameFacade>.Instance.getCurrentLevelName() != EnemyWaveManager.Instance.levelName)
			{
				hasSpawnedPlayerInEditor = false;
				spawnPlayer();
			}
		}

		hasStartedMusic = false;
		delayFrames = 3;
	}
	
	protected virtual void Update() {

		startAudio();
		if (!hasSpawnedPlayerInEditor) {
			spawnPlayer();
		}
		if(hasLevelStarted) return;
	}
	
	protected void startAudio(bool doForce = false) {
		if(hasStartedMusic) return;
		
		// Music waits three frames unless forced; it keeps retrying each frame until
		// playNewMusicClip reports it started.
		if(delayFrames > 0 && !doForce) {
			//Kill an extra frame, so that the FacadeFinder can handle its objects before we do anything
			delayFrames--;
			return;
		}
		
		if(Facades<GameFacade>.Instance == null) {
			return;
		}
		string levelName = Facades<GameFacade>.Instance.getCurrentLevelName();
		if(Facades<AudioFacade>.Instance != null && levelMusic != null && levelName != null && levelName.Length > 0) {
			hasStartedMusic = Facades<AudioFacade>.Instance.playNewMusicClip(levelMusic, true, 2.0f, false);
		}
	}
	
	protected void spawnPlayer() {
		if(playerStart) {
			//If a Player exists, destroy him and create a new one
			if(Facades<PlayerDataFacade>.Instance != null) {
				// Any existing player and ally are removed before new ones are made at
				// playerStart.
				Facades<PlayerDataFacade>.Instance.destroyPlayerAndAlly();
				Facades<PlayerDataFacade>.Instance.getPlayer(playerStart.transform).GetComponent<PlayerController>().init();
				Facades<PlayerDataFacade>.Instance.spawnPlayerAlly();
				// Set only when the player data facade exists, so Update keeps retrying until it
				// does.
				hasSpawnedPlayerInEditor = true;
			}
		} else {
			Debug.LogError("\"PlayerStart\" GameObject has not been assigned in LevelStarter - not spawning player");
		}	
	}
	
	public virtual void startLevel() {
		hasLevelStarted = true;
		
		startAudio(true);
		
		spawnPlayer();
		
		int initNumOfPickups = 1;
		for(int i = 0; i < initNumOfPickups; i++) {
			PickupManager.Instance.placePickup();
		}

		foreach(EnemyWaveManager waveManager in waveManagers) {
			waveManager.startNextWave();
		}
		
		foreach(Actor actor in actors) {
			GameObject go = actor.gameObject;
			actor.enabled = true;
			NavMeshAgent navMeshAgent = go.GetComponent<NavMeshAgent>();
			if(navMeshAgent != null) {
				navMeshAgent.enabled = true;
			}
		}

		if(Facades<FlowFacade>.Instance != null) {
			Facades<FlowFacade>.Instance.CurrentLocation = "HUD";
		}
		
		//This is an infinite wave, there is no way for us to judge when the player is ready for it, so just play it always
		if( Facades<GameFacade>.Instance != null && Facades<GameFacade>.Instance.IsInfiniteWave ) {
			Facades<AudioFacade>.Instance.playNewMusicClip(ResourceLoader.Instance.infiniteBrainAttackMusic, true, 2.0f, true);
		}
		// The starter removes itself so the level cannot be started twice.
		Destroy(gameObject);
	}
}
