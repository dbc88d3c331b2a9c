/*
 * Keeps a lazily created shared registry of enemy definitions. On its first query it copies the
 * brain and henchman definitions from ResourceLoader and wraps each named-enemy prefab, then
 * serves random picks within a level window, random named enemies and named lookups.
 * NamedEnemyDefinition spawns a named enemy whose stats are overwritten from the player's core
 * level, and it can also spawn an "_HD" variant.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyManager{
	public static string[] NAMED_ENEMIES = new string[]{
		"Pyrox",
		"Scarox",
		"Bruizer",
		"Ogrum",
		"Aquagon",
		"FrostBeast",
		"DragonBolt"
	};

    public static string[] HENCHMAN_TYPES = new string[] {
        "Grunt",
        "SuicideSquad",
        "LongRange",
        "BigBoy"
    };

    public static string[] BRAIN_TYPES = new string[]{
    	"Brain_Blue",
    	"Brain_Green",
    	"Brain_Orange",
    	"Brain_Red",
    	"Brain_Yellow",

    	"Brain_Blue_Special",
    	"Brain_Green_Special",
    	"Brain_Orange_Special",
    	"Brain_Red_Special",
    	"Brain_Yellow_Special"
    };


    #region Singleton pattern   
    /// <summary>
    /// The instance and both lists are created together on first access, so the lists are never
    /// null afterwards.
    /// </summary>
    public static EnemyManager Instance {
        get{
            if (instance == null){
                instance = new EnemyManager();
                instance.enemyDefinitions = new List<EnemyDefinition>();

                instance.namedEnemyDefinitions = new List<NamedEnemyDefinition>();
            }
            
            return instance;
        }
    }
    
    private static EnemyManager instance;
    #endregion

    /// <summary>
    /// An enemy qualifies when its effective level is within 5 of the requested level. A request
    /// for level 10 accepts levels 5 through 15.
    /// </summary>
    private const int RELATIVE_LEVEL_THRESHOLD = 5;


    private List<EnemyDefinition> enemyDefinitions;
    private List<NamedEnemyDefinition> namedEnemyDefinitions;
    private bool hasRetrievedAllEnemies = false;


    private MonoBehaviour monoToUseForCoroutine;


    public void getAllEnemies(){
    	// The flag makes loading happen once. Brain definitions are appended before henchmen, and
    	// named definitions are rebuilt from the prefabs.
    	if (hasRetrievedAllEnemies) return;

        enemyDefinitions.AddRange(ResourceLoader.Instance.brainDefinitions);
        enemyDefinitions.AddRange(ResourceLoader.Instance.henchmenDefinitions);

        namedEnemyDefinitions.Clear();
        foreach (GameObject namedEnemyPrefab in ResourceLoader.Instance.namedEnemies){
            namedEnemyDefinitions.Add(new NamedEnemyDefinition(namedEnemyPrefab));
        }

        hasRetrievedAllEnemies = true;
    }

    public List<EnemyDefinition> getEnemiesRelativeToLevel(int level){
    	if (!hasRetrievedAllEnemies){
    		getAllEnemies();
    	}

    	List<EnemyDefinition> relativeEnemies = new List<EnemyDefinition>();

    	foreach (EnemyDefinition enemy in enemyDefinitions){
            if (Mathf.Abs(enemy.effectiveLevel - level) <= RELATIVE_LEVEL_THRESHOLD){
            	relativeEnemies.Add(enemy);
            }
        }

        return relativeEnemies;
    }

    public EnemyDefinition getEnemyRelativeToLevel(int level){
    	List<EnemyDefinition> enemies = getEnemiesRelativeToLevel(level);

    	// Random.Range with int bounds excludes the upper bound, so each qualifying enemy is
    	// equally likely. No match returns null.
    	return enemies.Count == 0 ? null : enemies[Random.Range(0, enemies.Count)];
    }

    public NamedEnemyDefinition getNamedEnemy(){
        if (!hasRetrievedAllEnemies) {
            getAllEnemies();
        }

        // There must be at least one named enemy. With an empty list the index is 0 and the access
        // throws.
        return namedEnemyDefinitions[Random.Range(0, namedEnemyDefinitions.Count)];
    }

    public NamedEnemyDefinition getNamedEnemy(string namedEnemyName){
        if (!hasRetrievedAllEnemies) {
            getAllEnemies();
        }

        // The match is exact and case-sensitive, and the first match wins. When nothing matches, a
        // warning is logged and null is returned.
        for (int i = 0; i < namedEnemyDefinitions.Count; ++i) {
            if (namedEnemyDefinitions[i].enemyName == namedEnemyName)
                return namedEnemyDefinitions[i];
        }

        Debug.LogWarning("EnemyManager: Could not find named enemy [" + namedEnemyName + "]");

        return null;
    }

    public void clearPrefabs(){
        // Only regular definitions are cleared. Named definitions hold their prefab directly.
        foreach (EnemyDefinition definition in enemyDefinitions){
            definition.clearPrefabs();
        }
    }
}

public class NamedEnemyDefinition{
	public string enemyName;
	public int health;
	public int effectiveLevel;

	public Enemy enemyScript;
	private GameObject _enemyPrefab;
    private GameObject _hdEnemyPrefab;

    public NamedEnemyDefinition(GameObject enemyPrefab){
    	_enemyPrefab = enemyPrefab;
        enemyName = enemyPrefab.name;
        enemyScript = enemyPrefab.GetComponent<Enemy>();

        // Without an Enemy script the stats are set to int.MaxValue and construction stops there.
        if (enemyScript == null){
        	Debug.LogWarning("Enemy [" + enemyPrefab.name + "] does not have an Enemy script!");
        	health = int.MaxValue;
        	effectiveLevel = int.MaxValue;
        	return;
        }

        health = enemyScript.baseHealth;
    	effectiveLevel = enemyScript.effectiveLevel;
    }

    public GameObject createNamedEnemy(Vector3 position, Quaternion rotation){
    	GameObject instantiatedObject = PrefabSpawner.Spawn(_enemyPrefab, position, rotation);

        Actor script = instantiatedObject.GetComponent<Actor>();
        // init runs first and the effect values are assigned afterwards, replacing what init set.
        // At core level 20 this gives speedDecimal 0.5, health 2000 and ranged damage 2. The
        // resets then apply these values.
        script.init();

		int level = Facades<PlayerDataFacade>.Instance.coreLevel;
		script.armourEffects.speedDecimal = (float)level / 40;
		script.armourEffects.health = 100 * level;
		script.attackEffects.rangedAttackDamage = (float)level / 10;
		script.resetHealth();
		script.resetSpeed();

		return instantiatedObject;
    }

    private bool getHDPrefab(){
        if (_hdEnemyPrefab != null){
            return true;
        }

        // The HD variant is looked up by the enemy name plus "_HD". It is cached once found, and a
        // miss is retried on the next call.
        _hdEnemyPrefab = Resources.Load(enemyName + "_HD") as GameObject;

        return _hdEnemyPrefab != null;
    }
    
    public GameObject getNamedEnemyHD(Vector3 position, Quaternion rotation){
        if (!getHDPrefab()){
            return null;
        }

        // The HD instance is spawned without calling init.
        return PrefabSpawner.Spawn(_hdEnemyPrefab, position, rotation);
    }
}
