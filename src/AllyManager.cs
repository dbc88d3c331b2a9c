/*
 * Keeps a registry of ally definitions keyed by name and turns them into live game objects.
 * AllyManager is a lazily created singleton whose dictionary starts from ResourceLoader's
 * definitions and grows through addAlly, which builds friend allies from an armour, a weapon and a
 * level. Each AllyDefinition loads and caches its prefabs from Resources and remembers the one
 * object it spawned. When the spawned prefab is a player rig rather than a hero, AllyDefinition
 * swaps its PlayerController for a PlayerAlly. Menu stats combine the definition's base values
 * with level values from PlayerDataFacade, and breakout villains stay out of listings and random
 * picks until unlocked.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One ally's prefab paths, base stats, armour data and single spawned instance; Unity serializes
/// the public fields except allyScript, while the cached objects stay private.
/// </summary>
[System.Serializable]
public class AllyDefinition
{
	public AllyType allyType;
	public string allyName;
	public string hdAllyName;
	
	public string prefabLocation;
	public string hdPrefabLocation;
	
	/// <summary>
	/// Selects the clip names ending in _big when InstantiateHDPrefab builds the shop animations.
	/// </summary>
	public bool isBigRig;
	/// <summary>
	/// Overwritten by getPrefab once the prefab loads: it becomes true exactly when the prefab
	/// carries a PlayerAlly, whatever value was serialized. Before that load it only decides
	/// whether a _Destroyed prefab is looked up.
	/// </summary>
	public bool isNamedHero;
	[System.NonSerialized]
	public PlayerAlly allyScript;
	
	// cache
	private GameObject _prefab;
	private GameObject _prefabHD;
	private GameObject _destroyedPrefab;
	
	/// <summary>
	/// The object last returned by Instantiate; it is reused while active, so this path keeps at
	/// most one live instance per definition.
	/// </summary>
	private GameObject _spawnedObject;
	
	private Weapon[] weapons;
	
	public int baseHealth;
	public int baseSpeed;
	public int baseWeaponPower;
	public float baseArmourAttackBonus;
	
	public DefenseProperties primaryArmourDefenseProperties;
	public AttackAlteration primaryArmourAttackAlterations;
	
	/// <summary>
	/// Set only by changePrimaryWeapon once the weapon is found; every use is guarded by
	/// hasPrimaryWeapon, so the empty default is never looked up.
	/// </summary>
	private string primaryWeaponId = string.Empty;
	private bool hasPrimaryWeapon = false;
	
	/// <summary>
	/// Read only for non-hero allies; heroes take the player's core level through allyLevel.
	/// </summary>
	private int _allyLevel = 0;
	
	public AllyDefinition(string allyName)
	{
		this.allyName = allyName;
	}
	
	/// <summary>
	/// Loads the prefab once and caches it, so later calls return true without reloading. It also
	/// derives isNamedHero and weapons from the loaded prefab, so anything that needs those from
	/// the prefab must run after this.
	/// </summary>
	public bool getPrefab()
	{
		if( _prefab != null ) return true;
		
		_prefab = Resources.Load(prefabLocation) as GameObject;
		
		if( isNamedHero ) _destroyedPrefab = Resources.Load( prefabLocation + "_Destroyed") as GameObject;
		
		
		allyScript = _prefab.GetComponent<PlayerAlly>();
		
		// A PlayerAlly on the prefab marks a named hero; otherwise the prefab is treated as a
		// player rig whose weapons come from its PlayerController.
		isNamedHero = allyScript != null;
		
		if(isNamedHero)
		{
			weapons = allyScript.weaponScripts;	
		}
		else
		{
			PlayerController playerController = _prefab.GetComponent<PlayerController>();
			weapons = playerController.weaponScripts;
		}

		return _prefab != null;
	}
	
	
	/// <summary>
	/// Same caching as getPrefab; it returns false when nothing loads from hdPrefabLocation, which
	/// sends InstantiateHDPrefab to its fallback.
	/// </summary>
	private bool getHDPrefab()
	{
		if( _prefabHD != null ) return true;
		
		_prefabHD = Resources.Load(hdPrefabLocation) as GameObject;
		
		return _prefabHD != null;
	}
	
	/// <summary>
	/// Rejects named heroes and unknown weapon ids without changing anything. On success it stores
	/// the id and replaces baseWeaponPower with the weapon's power level cast to int, keeping the
	/// current armour attack bonus.
	/// </summary>
	public void changePrimaryWeapon(string primaryWeaponId)
	{
		// only works on player
		if( isNamedHero ) 
		{
			Debug.LogWarning("AllyDefinition: Cannot change weapon on Named Hero Ally.");
			return;
		}
		
		WeaponDefinition weaponDefinition = Facades<WeaponFacade>.Instance.GetWeapon(primaryWeaponId);
		
		if( weaponDefinition == null ) {
			Debug.Log("AllyDefinition: Weapon not found!");
			return;
		}

		this.primaryWeaponId = primaryWeaponId;
		
		setBasePower( (int)weaponDefinition.powerLevel, this.baseArmourAttackBonus );
		
		// Set last, so the flag is true only when the stored id names a weapon the facade found.
		hasPrimaryWeapon = true;
	}
	
	/// <summary>
	/// Drops the cached prefabs and allyScript so the next getPrefab reloads from Resources;
	/// _spawnedObject is kept, so an active instance is still reused.
	/// </summary>
	public void clearPrefabs()
	{
		_prefab = null;
		_prefabHD = null;
		_destroyedPrefab = null;
		allyScript = null;
	}

	/// <summary>
	/// Ignored for named heroes, whose level always comes from the player's core level.
	/// </summary>
	public void setAlliesLevel(int level)
	{
		if( isNamedHero )
		{
			Debug.LogWarning("AllyDefinition: Cannot change level of Named Hero Ally.");
			return;
		}
		_allyLevel = level;
	}
	
	/// <summary>
	/// False for a deactivated object as well as a missing one, so Instantiate spawns again after a
	/// pooled instance is switched off.
	/// </summary>
	public bool IsSpawned { 
		get { return _spawnedObject != null && _spawnedObject.active; }
	}
	
	/// <summary>
	/// Maps four named allies to fixed armour ids; any other name is returned unchanged as its own
	/// armour id.
	/// </summary>
	public string getAllyArmourName() {
		// map of ally name to armour id
		switch(allyName) {
		case "Furno":
			return "Armour_01";
		case "Breeze":
			return "Armour_02";
		case "Bulk":
			return "Armour_03";
		case "Rocka":
			return "Armour_04";
		default:
			return allyName;
		}
	}
	
	public GameObject getCurrentInstance()
	{
		return _spawnedObject;
	}
	
	/// <summary>
	/// Returns the existing instance while it is active, otherwise spawns and configures a new one.
	/// Named heroes keep their PlayerAlly and get stats from the core level. Other prefabs have
	/// their PlayerController replaced by a PlayerAlly, with stats from the ally's own level and
	/// weapon. A hero indicator, the layer and the tag are set up on every call.
	/// </summary>
	public GameObject Instantiate(Vector3 position, Quaternion rotation)
	{
		if( !getPrefab() ) return null;
		
		// For a reused instance its existing PlayerAlly is fetched, so the shadow hookup below
		// still has a target.
		PlayerAlly playerAlly = IsSpawned ? _spawnedObject.GetComponent<PlayerAlly>() : null;
		if( !IsSpawned ) {
			_spawnedObject = PrefabSpawner.Spawn(_prefab,position, rotation);

			if( isNamedHero )
			{
				playerAlly = _spawnedObject.GetComponent<PlayerAlly>();

				// A destroyed prefab already set on the instance wins; the loaded _Destroyed
				// resource fills in only when none is set.
				if( playerAlly.destroyedPrefab == null && _destroyedPrefab != null )
					playerAlly.destroyedPrefab = _destroyedPrefab;
				
				playerAlly.init();
				
				int coreLevel = Facades<PlayerDataFacade>.Instance.coreLevel;
				// Health is ten times the armour value at the level, which for heroes is the core
				// level; armour 8 there gives baseHealth 80.
				playerAlly.baseHealth = Facades<PlayerDataFacade>.Instance.getArmourAtLevel(allyLevel) * 10;
				playerAlly.baseSpeed = Facades<PlayerDataFacade>.Instance.getSpeedAtLevel(allyLevel);
				// Example: core level 25 gives ranged damage 2.5.
				playerAlly.attackEffects.rangedAttackDamage = coreLevel/10f; // core level / 10f is ally power;
				
				playerAlly.resetHealth();
				playerAlly.resetSpeed();
			}
			else
			{
				PlayerController playerControllerScript = _spawnedObject.GetComponent<PlayerController>();
				
				// A player rig may already carry a PlayerAlly; one is added only when it is
				// missing.
				playerAlly = _spawnedObject.GetComponent<PlayerAlly>();
				if( playerAlly == null ) {
					playerAlly = _spawnedObject.AddComponent<PlayerAlly>();
				}

				// Copies the rig settings into the PlayerAlly and makes it fire at Enemy and Brain
				// tags and move toward Player. It starts with no weapon scripts, then the
				// PlayerController is removed so only the ally script drives the object.
				if( playerControllerScript != null ) {
					playerAlly.isBigBoy = playerControllerScript.isBigBoy;

					playerAlly.aimingParts = playerControllerScript.aimingParts;
					playerAlly.destroyedPrefab = playerControllerScript.destroyedPrefab;
					playerAlly.firingTargetTags = new string[] { "Enemy", "Brain" };
					playerAlly.movementTargetTags = new string[] { "Player" };
					playerAlly.weaponScripts = new Weapon[] {};
					Object.Destroy( playerControllerScript );
				}
				playerAlly.init();
				
				if( hasPrimaryWeapon ) {
					// The weapon id was stored only after the facade found it, so this lookup uses
					// a confirmed id.
					GameObject projectilePrefab = Facades<WeaponFacade>.Instance.GetWeapon( primaryWeaponId ).getInstance();
					playerAlly.SetPrimaryProjectile(projectilePrefab);	
				}
				
				playerAlly.baseHealth = Facades<PlayerDataFacade>.Instance.getArmourAtLevel(allyLevel) * 10;
				playerAlly.baseSpeed = Facades<PlayerDataFacade>.Instance.getSpeedAtLevel(allyLevel);				
				
				float damagePercent = Facades<PlayerDataFacade>.Instance.getDamageMultiplier();
				// Same formula as power(): level power in percent times the damage multiplier,
				// plus the multiplier's excess over 1. Power 50 with multiplier 1.2 gives 50 *
				// 0.01 * 1.2 + 0.2 = 0.8.
				playerAlly.attackEffects.rangedAttackDamage = Facades<PlayerDataFacade>.Instance.getPowerAtLevel(allyLevel)*.01f * damagePercent + (damagePercent - 1f);
				
				playerAlly.resetHealth();
				playerAlly.resetSpeed();
			}
		}
		
		// Runs for a reused instance as well as a new one; the shadow follows the instance and
		// becomes the ally's followerShadow.
		GameObject heroIndicator = PrefabSpawner.Spawn(ResourceLoader.Instance.heroIndicator, position, rotation);
		ShadowFollow shadow = heroIndicator.GetComponent<ShadowFollow>();
		shadow.heightMarkTransform = _spawnedObject.transform;
		shadow.transformToFollow = _spawnedObject.transform;
		playerAlly.followerShadow = shadow;
		
		// The squadmate layer is set on every descendant, not just the root.
		setLayerRecursively( _spawnedObject.transform, Weapon.SQUADMATE_LAYER );
		
		// Tag is set on each call, after the layer change, for new and reused instances alike.
		PrefabSpawner.changeTagOnObject(_spawnedObject, "PlayerAlly");
		
		return _spawnedObject;
	}
	
	/// <summary>
	/// Depth-first walk that sets the layer on the given transform, then on each child's whole
	/// subtree.
	/// </summary>
	private void setLayerRecursively(Transform parent, int layer)
	{
		parent.gameObject.layer = layer;
		
		for(int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			
			setLayerRecursively( child, layer );
		}
	}

	/// <summary>
	/// Builds a display copy that is not stored in _spawnedObject. The HD prefab is used when it
	/// loads, through PrefabSpawner or plain Instantiate as asked. Otherwise the gameplay prefab is
	/// instantiated, stripped of its control and navigation components and given shop idle
	/// animations. Returns null when neither prefab loads.
	/// </summary>
	public GameObject InstantiateHDPrefab(Vector3 position, Quaternion rotation, bool usePrefabSpawner = true)
	{
		if( getHDPrefab() ) {
			GameObject ret = null;
			
			if( usePrefabSpawner ) {
				ret = PrefabSpawner.Spawn(_prefabHD,position, rotation);
				
			} else {
				ret = Object.Instantiate(_prefabHD, position, rotation) as GameObject;
			}
			
			// change weapon if any
			if( !isNamedHero && hasPrimaryWeapon ) {
				// For non-hero allies with a chosen weapon, the first wrist child named Weapon_ or
				// HDWeapon_ is removed. The chosen weapon's HD model is then parented to the wrist
				// with zero position and rotation and unit scale.
				Transform weaponTransform = ret.transform.Find("root/waist/middleSpine/rightArm/rightElbow/rightWrist");
				
				if( weaponTransform != null ) {
					for( int i=0; i < weaponTransform.childCount; i++ ) {
						Transform weaponChild = weaponTransform.GetChild(i);
						
						if(weaponChild.gameObject.name.StartsWith("Weapon_") || weaponChild.gameObject.name.StartsWith("HDWeapon_")) {
							// Detached first because Destroy takes effect at the end of the frame,
							// and the old model would otherwise sit under the wrist beside the new
							// one.
							weaponChild.parent = null;
							
							Object.Destroy( weaponChild.gameObject );
							break;
						}
					}
					
					WeaponDefinition weaponDefinition = Facades<WeaponFacade>.Instance.GetWeapon(primaryWeaponId);
					GameObject weapon = weaponDefinition.getHDInstance();
					
					weapon.transform.parent = weaponTransform;
					weapon.transform.localPosition = Vector3.zero;
					weapon.transform.localEulerAngles = Vector3.zero;
					weapon.transform.localScale = Vector3.one;
				}
			}
			
			return ret;
			
		} else if( getPrefab() ) {
			// The fallback always uses plain Instantiate, never the spawner.
			GameObject ret = null;
		
			ret = Object.Instantiate(_prefab, position, rotation) as GameObject;
			
			// PlayerController, PlayerAlly and NavMeshAgent are destroyed so the copy carries no
			// gameplay or navigation scripts.
			Object.Destroy( ret.GetComponent<PlayerController>() );
			
			// if is ally destroy too
			Object.Destroy( ret.GetComponent<PlayerAlly>() );
			 Object.Destroy( ret.GetComponent<NavMeshAgent>() );
			
			
			Animation anim = ret.animation;
			if(anim == null) {
				anim = ret.AddComponent<Animation>();	
			}
			
			// Clips are copied to a list before removal because RemoveClip would change the
			// collection being enumerated.
			if( anim.GetClipCount() > 0 ) {
				// remove all animations and add ours
				List<AnimationClip> clips = new List<AnimationClip>();
				
				foreach (AnimationState state in anim) {
					clips.Add(state.clip);
				}
				
				foreach( AnimationClip clip in clips ) {
					if( anim.GetClip(clip.name) != null )
						anim.RemoveClip(clip);
				}

			}
				
			// Big rigs use clip names with _big appended, e.g. shop_idle becomes shop_idle_big.
			string bigSuffix = isBigRig ? "_big" : string.Empty;
			
			Actor.AddAnim(ret,"shop_idle"+bigSuffix);
			Actor.AddAnim(ret,"shop_idle_robot"+bigSuffix);
			Actor.AddAnim(ret,"shop_idle_samba"+bigSuffix);
			Actor.AddAnim(ret,"look_around"+bigSuffix);
			Actor.AddAnim(ret,"look_over_shoulder"+bigSuffix);
			Actor.AddAnim(ret,"starjump"+bigSuffix);
			Actor.AddAnim(ret,"warm_up"+bigSuffix);
			Actor.AddAnim(ret,"shake_out"+bigSuffix);
			Actor.AddAnim(ret,"flex"+bigSuffix);
			
			// Added after the clips are in place, for it to choose among them.
			ret.AddComponent<RandomAnimForShop>();
			
			return ret;
		}
		
		return null;
	}
	
	// ally stats
	public int allyLevel {
		// Named heroes report the player's core level; other allies report the level from
		// setAlliesLevel, which starts at 0.
		get
		{
			if( !isNamedHero ) return _allyLevel;
			
			return Facades<PlayerDataFacade>.Instance.coreLevel;
		}
	}
	
	/// <summary>
	/// Menu health is the armour's base health plus ten times the level's armour value; base 100
	/// and level armour 5 give 150.
	/// </summary>
	public int health()
	{
		return this.baseHealth + Facades<PlayerDataFacade>.Instance.getArmourAtLevel(allyLevel) * 10;
	}
		
	/// <summary>
	/// Adds to baseWeaponPower two floored bonuses in proportion to it, one from level and
	/// multiplier and one from armour. Base 20, factor 0.8 and bonus 0.25 give 20 + 16 + 5 = 41.
	/// </summary>
	public int power() {
		float damagePercent = Facades<PlayerDataFacade>.Instance.getDamageMultiplier();
		
		float power = Facades<PlayerDataFacade>.Instance.getPowerAtLevel(allyLevel)*.01f * damagePercent + (damagePercent - 1f);
		
		return baseWeaponPower + Mathf.FloorToInt( power * baseWeaponPower ) + Mathf.FloorToInt( baseArmourAttackBonus * baseWeaponPower );
	}
	
	/// <summary>
	/// Replaces both values outright, with no scaling.
	/// </summary>
	public void setBasePower(int combinedWeaponPower, float armourAttackBonus){
		baseWeaponPower = combinedWeaponPower;
		baseArmourAttackBonus = armourAttackBonus;
	}
	
	/// <summary>
	/// Base speed from the armour plus the speed value at the ally's level.
	/// </summary>
	public int speed() {
		return this.baseSpeed + Facades<PlayerDataFacade>.Instance.getSpeedAtLevel(allyLevel);
	}
	
	/// <summary>
	/// Rating of health / 10, plus 20% of that per special resistance scaled by its chance, plus
	/// speed and power, truncated. With health 150 that term is 15; one resistance at chance 0.5
	/// adds 1.5, and speed 10 and power 41 give 67.5, returned as 67.
	/// </summary>
	public int powerLevel(){
		float powerLevel = 0f;
		float health = this.health() / 10f;
		powerLevel += health;
		// Without defense data or resistances, the resistance bonus is simply skipped.
		if( primaryArmourDefenseProperties != null && primaryArmourDefenseProperties.specialResistances != null ) {
			foreach( SpecialEffect specialResistance in primaryArmourDefenseProperties.specialResistances ) {
				powerLevel += health * 0.20f * specialResistance.decimalChance;
			}
		}
		powerLevel += speed();
		powerLevel += power();
		
		return (int)powerLevel;
	}
}

/// <summary>
/// Lazily created singleton that holds every AllyDefinition by name and applies the breakout
/// villain lock to listings and random picks.
/// </summary>
public class AllyManager {
	
	/// <summary>
	/// These lists set AllyType by name in getAllyType and expand types to names in GetAllyNames; a
	/// name in none of them is a friend.
	/// </summary>
	public static string[] SEASON_ONE_ALLIES = new string[] { "Breeze", "Bulk", "Furno", "Rocka" };
	public static string[] SEASON_TWO_ALLIES = new string[] { "Evo", "Stormer", "Surge" };
	public static string[] BREAKOUT_VILLAIN_ALLIES = new string[] { "BlackPhantom", "ToxicReapa", "Thornraxx", "SplitFace", "JawBlade", "SpeedaDemon", "Voltrix", "XT4", "CoreHunter" };
	
	public static string[] FAKE_FRIEND_NAMES = new string[] { "FRANK", "RODRIGUEZ", "I.R.WINGMAN", "TRILLIAN", "ROBOKING", "RHINOBOY2002", "TURBOGIRL007", "SUPERBOT99", "MEGAHERO21", "ZAPPERMCGHEE", "STORMERRULES", "MRINVINCIBLE" };
	
	/// <summary>
	/// Keyed by allyName; adding a definition under an existing name replaces the old entry.
	/// </summary>
	private Dictionary<string, AllyDefinition> _allyDefinitions;
	
	private static AllyManager _instance;
	/// <summary>
	/// Created on first access, and the constructor reads ResourceLoader.Instance, so that loader
	/// must be ready by then.
	/// </summary>
	public static AllyManager Instance {
		get {
			if(_instance == null) { _instance = new AllyManager(); }
			return _instance;
		}
	}
	
	/// <summary>
	/// Picks a random armour and weapon from the facades' name lists and a level from 5 to 40,
	/// since integer Random.Range excludes its upper bound.
	/// </summary>
	public void generateFakeTestingFriend(string name)
	{
		string[] weaponNames = Facades<WeaponFacade>.Instance.getWeaponNames(false);
		string[] armourNames = Facades<ArmourFacade>.Instance.getArmourNames(false);
		
		this.addAlly(name, armourNames[Random.Range(0, armourNames.Length)], weaponNames[Random.Range(0, weaponNames.Length)], Random.Range(5,41));
	}
	
	/// <summary>
	/// Starts locked; unlockBreakoutVillainAllies is the only code that changes it, and nothing
	/// here locks it again.
	/// </summary>
	private bool areBreakoutVillainsLocked = true;
	
	public void unlockBreakoutVillainAllies(){
		areBreakoutVillainsLocked = false;	
	}
	
	
	/// <summary>
	/// A later definition with the same allyName overwrites an earlier one.
	/// </summary>
	public AllyManager()
	{
		_allyDefinitions = new Dictionary<string,AllyDefinition>();
		foreach( AllyDefinition def in ResourceLoader.Instance.allyDefinitions ) {
			_allyDefinitions[def.allyName] = def;
		}
	}

	/// <summary>
	/// Builds a friend from an armour's prefab paths, health, speed cast to int, attack bonus and
	/// defense data, and adds nothing for an unknown armour. On a new definition isNamedHero is
	/// false, so both setters take effect. An unknown weapon only logs, so the friend is still
	/// added without a weapon.
	/// </summary>
	public void addAlly(string allyName, string armourId, string weaponId, int level)
	{
		AllyDefinition newAlly = new AllyDefinition(allyName);
		ArmourDefinition armour = Facades<ArmourFacade>.Instance.GetArmour(armourId);
		
		if( armour == null ) {
			Debug.LogWarning("Could not add friend [" + allyName + "], because armour [" + armourId + "] could not be found!");
			return;
		}
		
		newAlly.allyType = AllyType.LEGO_ID_FRIEND;
		newAlly.prefabLocation = armour.prefabLocation;
		newAlly.hdPrefabLocation = armour.hdPrefabLocation;
		newAlly.baseHealth = armour.defenseProperties.health;
		newAlly.baseArmourAttackBonus = armour.attackAlterations.rangedAttackDamage;
		newAlly.baseSpeed = (int)armour.defenseProperties.speed;
		newAlly.primaryArmourDefenseProperties = armour.defenseProperties;
		newAlly.primaryArmourAttackAlterations = armour.attackAlterations;
	
		newAlly.setAlliesLevel(level);
		newAlly.changePrimaryWeapon( weaponId );
		
		_allyDefinitions[allyName] = newAlly;
	}
	
	/// <summary>
	/// Picks uniformly among non-friend definitions, leaving out breakout villains while they are
	/// locked.
	/// </summary>
	public AllyDefinition GetRandomHero()
	{
		if( _allyDefinitions == null || _allyDefinitions.Count <= 0 ) return null;
		
		List<AllyDefinition> allBigBadBoys = new List<AllyDefinition>();
		
		foreach( AllyDefinition allyDefinition in _allyDefinitions.Values ) {
			if( allyDefinition.allyType == AllyType.LEGO_ID_FRIEND ){
				continue;
			}

			// checking breakout villain locked status
			if( areBreakoutVillainsLocked && allyDefinition.allyType == AllyType.BREAKOUT_VILLAIN) {
				continue;
			}
			allBigBadBoys.Add(allyDefinition);
		}
		
		return allBigBadBoys[Random.Range(0, allBigBadBoys.Count)];
	}
	
	public AllyDefinition GetAlly(string name)
	{
		// Unknown names give null rather than an exception.
		if( !_allyDefinitions.ContainsKey(name) ) return null;
		
		return _allyDefinitions[name];
	}
	
	public void deleteAlly(string name)
	{
		// Unknown names are ignored.
		if( !_allyDefinitions.ContainsKey(name) ) return;
		
		_allyDefinitions.Remove(name);
	}
	
	public string[] getAllAllyNames()
	{
		// Sized for every entry and shrunk later; 10 definitions including 3 locked villains end
		// as a 7-name array.
		string[] allyNames = new string[_allyDefinitions.Count];
		
		int i = 0;
		foreach( string allyName in _allyDefinitions.Keys ) {

			// filter breakout villains (locked by default)
			if( areBreakoutVillainsLocked && _allyDefinitions[allyName].allyType == AllyType.BREAKOUT_VILLAIN ) continue;
			allyNames[i] = allyName;
			i++;
		}
		// Only as long as the names kept, without the skipped villains' empty places.
		System.Array.Resize(ref allyNames, i);
				
		return allyNames;
	}
	
	/// <summary>
	/// Same filter as getAllAllyNames, but friends are included here too.
	/// </summary>
	public List<AllyDefinition> getAllAllies()
	{
		List<AllyDefinition> allyDefinitions = new List<AllyDefinition>();
		
		foreach( AllyDefinition allyDefinition in _allyDefinitions.Values ) {

			if( areBreakoutVillainsLocked && allyDefinition.allyType == AllyType.BREAKOUT_VILLAIN ) continue;
			allyDefinitions.Add(allyDefinition);
		}
		
		return allyDefinitions;
	}
	
	
	/// <summary>
	/// Instantiates the named ally at the player's position and records it as the main ally when
	/// its name matches the player's current ally. It is moved onto its ally position transform
	/// when the PlayerAlly has one. Unknown names log and return null.
	/// </summary>
	public GameObject Spawn(string name)
	{
		if( !_allyDefinitions.ContainsKey(name) ) {
			Debug.LogWarning("AllyManager: Cannot find ally [" + name+"]");
			return null;
		}
		AllyDefinition allyDefinition = _allyDefinitions[name];
		
		GameObject spawnedAllyGameObject = allyDefinition.Instantiate( PlayerController.Instance.gameObject.transform.position, Quaternion.identity );
		
		if(Facades<PlayerDataFacade>.Instance.currentAllyName == name) {
			mainAllyInstance = spawnedAllyGameObject;
		}
		
		PlayerAlly playerAllyScript = spawnedAllyGameObject.GetComponent<PlayerAlly>();
		if(playerAllyScript.allyPosition != null) { spawnedAllyGameObject.transform.position = playerAllyScript.allyPosition.allyPositionTransform.position; }
	
		return spawnedAllyGameObject;
	}
	
	/// <summary>
	/// Only Spawn assigns this.
	/// </summary>
	private GameObject mainAllyInstance;
	
	public GameObject getAllyInstance() { return mainAllyInstance; }
	
	/// <summary>
	/// Only allies whose instance is active are clamped to their ally positions.
	/// </summary>
	public void resetAllyPositions()
	{
		foreach( AllyDefinition allyDefinition in _allyDefinitions.Values )
		{
			if(allyDefinition.IsSpawned)
			{	
				GameObject theAllyInstance = allyDefinition.getCurrentInstance();
				PlayerAlly playerAlly = theAllyInstance.GetComponent<PlayerAlly>();
				playerAlly.clampToAllyPosition();
			}
		}
	}
	
	/// <summary>
	/// Every active ally whose name differs from the player's current ally dies quietly; the main
	/// ally stays.
	/// </summary>
	public void despawnAllAlliesExceptMainAlly()
	{
		string mainAllyId = Facades<PlayerDataFacade>.Instance.currentAllyName;
		
		foreach( AllyDefinition allyDefinition in _allyDefinitions.Values )
		{
			if(allyDefinition.IsSpawned && mainAllyId != allyDefinition.allyName)
			{
				GameObject theAllyInstance = allyDefinition.getCurrentInstance();
				PlayerAlly playerAlly = theAllyInstance.GetComponent<PlayerAlly>();
				playerAlly.dieQuietly();
			}
		}
	}
	
	/// <summary>
	/// Forwards to every definition, so each one reloads its prefabs on next use.
	/// </summary>
	public void clearPrefabs()
	{
		foreach( AllyDefinition allyDefinition in _allyDefinitions.Values ) {
			allyDefinition.clearPrefabs();
		}
	}
	
	/// <summary>
	/// Concatenates the name lists in the order the types are given; friend and unknown types add
	/// nothing, and a repeated type repeats its names.
	/// </summary>
	public static string[] GetAllyNames( AllyType[] types )
	{
		List<string> names = new List<string>();
		
		foreach( AllyType type in types ) {
			switch( type )
			{
				case( AllyType.SEASON_ONE_HERO ):
					names.AddRange( SEASON_ONE_ALLIES );
					break;
				case( AllyType.SEASON_TWO_HERO ):
					names.AddRange( SEASON_TWO_ALLIES );
					break;
				case( AllyType.BREAKOUT_VILLAIN ):
					names.AddRange( BREAKOUT_VILLAIN_ALLIES );
					break;
				default:
					break;
			}
		}
		
		return names.ToArray();
	}
	
	/// <summary>
	/// Checks season one, then season two, then villains, with exact case-sensitive matches;
	/// anything unmatched, null included, counts as a friend.
	/// </summary>
	public static AllyType getAllyType(string allyName) {
		foreach( string seasonOneAllyHero in SEASON_ONE_ALLIES ) {
			if( seasonOneAllyHero == allyName ) return AllyType.SEASON_ONE_HERO;
		}
		
		foreach( string seasonTwoAllyHero in SEASON_TWO_ALLIES ) {
			if( seasonTwoAllyHero == allyName ) return AllyType.SEASON_TWO_HERO;
		}
		
		foreach( string breakoutVillainAllyHero in BREAKOUT_VILLAIN_ALLIES ) {
			if( breakoutVillainAllyHero == allyName ) return AllyType.BREAKOUT_VILLAIN;
		}
		
		// LEGO ID FRIEND
		return AllyType.LEGO_ID_FRIEND;
	}
}
