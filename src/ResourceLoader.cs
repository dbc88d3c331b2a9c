using UnityEngine;

/// <summary>
/// The boot scene's holder of the assets that code reaches by reference rather than by path:
/// weapon, ally and enemy definitions, the named enemies, death sounds, music, shared prefabs and
/// screen art. It lives through scene loads.
/// </summary>
public class ResourceLoader : MonoBehaviour {
	private static ResourceLoader _instance;
	public static ResourceLoader Instance {
		get { return _instance; }
	}

	public WeaponDefinition[] weaponDefinitions;
	public WeaponDefinition[] noveltyWeaponDefinitions;
	public AllyDefinition[] allyDefinitions;
	public EnemyDefinition[] brainDefinitions;
	public EnemyDefinition[] henchmenDefinitions;
	public GameObject[] namedEnemies;

	public AudioAndVolume[] heroDeathSounds;
	public AudioAndVolume[] heroExplodeSounds;
	public AudioAndVolume[] enemyHenchmanDeathSounds;
	public AudioAndVolume[] enemyHenchmanExplodeSounds;
	public AudioAndVolume[] brainDeathSounds;
	public AudioClip infiniteBrainAttackMusic;

	public GameObject camAndPosition;
	public GameObject explodeFxPrefab;
	public GameObject heroIndicator;
	public GameObject zibPrefab;

	public Texture2D heroLeadAwayBG;
	public Texture2D enemyLeadAwayBG;
	public Texture2D zibLeadAwayBG;
	public Texture2D[] gameplayBonusIcons;

	void Awake() {
		_instance = this;
		Object.DontDestroyOnLoad(gameObject);
	}
}
