using System.Collections.Generic;
using System.Xml;
using UnityEngine;

// The scenes the engine's player would load, built in code: the boot scene and, by name, each level.
public static class Scenes
{
	// The first scene: what it holds when the game starts.
	public static void BuildBoot()
	{
		SetUpLayers();
		// Before the brain, whose facades read the definitions as they initialise.
		BuildResourceLoader();
		BuildMenuStage();
		MenuScene.Build();

		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<AudioListener>();

		// The splash and loading bar that the copyright screen fills: blank art, laid out for the 1024x768 design,
		// its fields set before it wakes.
		GameObject loadingBar = new GameObject("LoadingBar");
		loadingBar.SetActive(false);
		LoadingBarGUITexture bar = loadingBar.AddComponent<LoadingBarGUITexture>();
		bar.splashTexture = Resources.Load("LoadingBar/splash", typeof(Texture2D)) as Texture2D;
		bar.barTexture = Resources.Load("LoadingBar/bar", typeof(Texture2D)) as Texture2D;
		bar.barCoverTexture = Resources.Load("LoadingBar/barCover", typeof(Texture2D)) as Texture2D;
		bar.initialWidth = 1024f;
		bar.initialHeight = 768f;
		loadingBar.SetActive(true);

		// Builds the brain, loads the resource groups and ticks the tree.
		GameObject brain = new GameObject("DeepThought");
		brain.AddComponent<DeepThoughtBehaviour>();
	}

	// Each level name the game loads, with the builder of its objects.
	public static void RegisterLevels()
	{
		RegisterGameplayLevels();
	}

	// ---- Gameplay: the project's layers, the boot scene's ResourceLoader and its prefabs, the menu stage, the levels.

	// The layers that the game's code also numbers itself (Weapon.PLAYER_LAYER to ENEMY_PROJECTILE_LAYER, 8 to 12)
	// are named first, so that LayerMask.NameToLayer gives them those numbers, as the project's settings would.
	static void SetUpLayers()
	{
		foreach (string layer in new string[] { "Player", "PlayerProjectile", "PlayerAlly", "Enemy", "EnemyProjectile" })
			LayerMask.NameToLayer(layer);
	}

	// The asset holder: weapons, allies, enemies, sounds, music, shared prefabs and screen art.
	static void BuildResourceLoader()
	{
		GameObject holder = new GameObject("ResourceLoader");
		ResourceLoader loader = holder.AddComponent<ResourceLoader>();

		GameObject bullet = ProjectilePrefab("Bullet", false);
		GameObject grenade = ProjectilePrefab("Grenade", false);
		GameObject bolt = ProjectilePrefab("Bolt", true);
		GameObject enemyBullet = ProjectilePrefab("EnemyBullet", false);

		loader.weaponDefinitions = new WeaponDefinition[] {
			WeaponDefinition("Weapon_01", WeaponCategory.DEFAULT_GAME_WEAPON, StartingAvalibilty.OWNED_BY_DEFAULT, 0, 20f,
				Ranged(bullet, ERangedAttackLocomotion.LINE, 25f, 0.4f, 30f, 30f, 0f, Special(ESpecialType.FIRE, 0.2f), Special(ESpecialType.KNOCK_BACK, 0.2f)),
				Melee(30f, 5f, 60f, 1f, Special(ESpecialType.KNOCK_DOWN, 0.5f))),
			WeaponDefinition("Weapon_02", WeaponCategory.DEFAULT_GAME_WEAPON, StartingAvalibilty.NOT_OWNED_BY_DEFAULT, 120, 40f,
				Ranged(grenade, ERangedAttackLocomotion.ARC, 40f, 1.2f, 30f, 15f, 4f, Special(ESpecialType.KNOCK_DOWN, 0.5f)), Melee(30f, 5f, 60f, 1f)),
			WeaponDefinition("Weapon_03", WeaponCategory.SEASON_TWO_WEAPON, StartingAvalibilty.NOT_OWNED_BY_DEFAULT, 200, 60f,
				Ranged(bolt, ERangedAttackLocomotion.LAZER, 35f, 0.8f, 30f, 60f, 0f, Special(ESpecialType.SHORT_CIRCUIT, 0.3f)), Melee(40f, 5f, 60f, 1f)),
		};
		// The bonus ladder's fifth step lends one of these at random.
		loader.noveltyWeaponDefinitions = new WeaponDefinition[] {
			WeaponDefinition("NoveltyWeapon_01", WeaponCategory.DEFAULT_GAME_WEAPON, StartingAvalibilty.NOT_OWNED_BY_DEFAULT, 0, 30f,
				Ranged(bullet, ERangedAttackLocomotion.LINE, 20f, 0.3f, 30f, 30f, 0f, Special(ESpecialType.DANCE_FRENZY, 0.3f)), Melee(30f, 5f, 60f, 1f)),
		};

		List<AllyDefinition> allies = new List<AllyDefinition>();
		foreach (string ally in AllyManager.SEASON_ONE_ALLIES)
			allies.Add(AllyDefinition(ally, Ranged(bullet, ERangedAttackLocomotion.LINE, 15f, 0.6f, 30f, 30f, 0f,
				Special(ESpecialType.FREEZE, 0.2f), Special(ESpecialType.DANCE_FRENZY, 0.1f), Special(ESpecialType.KNOCK_BACK, 0.2f))));
		loader.allyDefinitions = allies.ToArray();

		loader.brainDefinitions = new EnemyDefinition[] {
			EnemyDefinition("Brain_Blue", true, 60, Ranged(null, ERangedAttackLocomotion.LINE, 0f, 1f, 0f, 1f, 0f), Melee(12f, 3f, 90f, 1f,
				Special(ESpecialType.VIRUS, 0.5f), Special(ESpecialType.STUN, 0.3f))),
		};
		loader.henchmenDefinitions = new EnemyDefinition[] {
			EnemyDefinition("Grunt", false, 100, Ranged(enemyBullet, ERangedAttackLocomotion.LINE, 8f, 1.5f, 24f, 20f, 0f,
				Special(ESpecialType.ACID, 0.2f), Special(ESpecialType.SHORT_CIRCUIT, 0.1f), Special(ESpecialType.KNOCK_DOWN, 0.1f)),
				Melee(10f, 3f, 60f, 1f, Special(ESpecialType.KNOCK_BACK, 0.5f))),
		};
		GameObject pyrox = EnemyPrefab("Pyrox", null, false, 500,
			Ranged(enemyBullet, ERangedAttackLocomotion.LINE, 12f, 1f, 24f, 20f, 0f, Special(ESpecialType.FIRE, 0.5f)), Melee(20f, 3f, 60f, 1f));
		pyrox.GetComponent<Enemy>().effectiveLevel = 3;
		HDModel("Pyrox_HD", "Pyrox_HD", true);
		loader.namedEnemies = new GameObject[] { pyrox };

		loader.heroDeathSounds = Sounds("Audio/hero_death");
		loader.heroExplodeSounds = Sounds("Audio/hero_explode");
		loader.enemyHenchmanDeathSounds = Sounds("Audio/henchman_death");
		loader.enemyHenchmanExplodeSounds = Sounds("Audio/henchman_explode");
		loader.brainDeathSounds = Sounds("Audio/brain_death");
		loader.infiniteBrainAttackMusic = Resources.Load("Audio/InfiniteBrainAttack", typeof(AudioClip)) as AudioClip;

		GameObject camAndPosition = Prefab("CamAndPosition", null);
		Child(camAndPosition, "Camera", Vector3.zero).AddComponent<Camera>();
		loader.camAndPosition = camAndPosition;
		loader.explodeFxPrefab = Prefab("Explosion", null);
		loader.explodeFxPrefab.AddComponent<ManagedSelfDestroy>().delay = 1f;
		loader.heroIndicator = Prefab("HeroIndicator", null);
		loader.heroIndicator.AddComponent<ShadowFollow>();
		loader.zibPrefab = Prefab("Zib", null);
		GameObject zibSpine = Child(Child(loader.zibPrefab, "root", Vector3.zero), "middleSpine", new Vector3(0f, 1f, 0f));
		Child(Child(zibSpine, "head", new Vector3(0f, 0.4f, 0f)), "headTip", new Vector3(0f, 0.3f, 0f));

		loader.heroLeadAwayBG = Resources.Load("LeadAway/heroLeadAwayBG", typeof(Texture2D)) as Texture2D;
		loader.enemyLeadAwayBG = Resources.Load("LeadAway/enemyLeadAwayBG", typeof(Texture2D)) as Texture2D;
		loader.zibLeadAwayBG = Resources.Load("LeadAway/zibLeadAwayBG", typeof(Texture2D)) as Texture2D;
		// The bonus screen finds its icons by texture name.
		List<Texture2D> icons = new List<Texture2D>();
		foreach (string icon in new string[] { "healthBonus", "speedBonus", "weaponPowerBonus", "airstrikeBonus", "turretBonus", "autofireBonus",
			"teamBonus", "armourBonus", "weaponBonus", "gamepointBonus", "x2Bonus", "damageBonus", "mysteryBonus" })
			icons.Add(Resources.Load(icon, typeof(Texture2D)) as Texture2D);
		loader.gameplayBonusIcons = icons.ToArray();

		// Loaded by path: the hero's body for each armour in the armour data, and the pickups.
		foreach (string armour in DataNames("Armours", "armour", "name"))
		{
			HeroPrefab(armour);
			HDModel(armour + "_HD", "Armours/" + armour + "_HD", true);
		}
		PickupPrefab("HealthPickup", ESpecialType.HEALING);
		PickupPrefab("PowerPickup", ESpecialType.POWER_BOOST);
		PickupPrefab("SpeedPickup", ESpecialType.SPEED_BOOST);
		PickupPrefab("InvincibilityPickup", ESpecialType.INVINCIBILITY);
		PickupPrefab("ItemPickup", null);
	}

	// What the menu scene holds for gameplay: the weapon preview of the customise and building screens.
	static void BuildMenuStage()
	{
		GameObject testFire = new GameObject("TestFireManager");
		testFire.transform.position = new Vector3(0f, -100f, 0f);
		TestFireManager manager = testFire.AddComponent<TestFireManager>();
		manager.firingPosition = Child(testFire, "FiringPosition", Vector3.zero).transform;
		manager.targetPosition = Child(testFire, "TargetPosition", new Vector3(0f, 0f, 10f)).transform;
		GameObject camera = Child(testFire, "TestFireCamera", new Vector3(3f, 1f, 5f));
		camera.transform.LookAt(testFire.transform.position + new Vector3(0f, 0f, 5f));
		manager.testFireCamera = camera.AddComponent<Camera>();
		manager.testFireCamera.enabled = false;
	}

	// "Loading" is the menu scene that a level returns to; each level of the level data is "Level_" and its name.
	static void RegisterGameplayLevels()
	{
		EnginePlayer.RegisterLevel("Loading", BuildMenuScene);
		foreach (string level in LevelNames())
		{
			string levelName = level;
			EnginePlayer.RegisterLevel("Level_" + levelName, delegate { BuildLevel(levelName); });
		}
	}

	static void BuildMenuScene()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<AudioListener>();
		new GameObject("LoadingScreenClearer").AddComponent<LoadingScreenClearer>();
		MenuScene.BuildStages();
		BuildMenuStage();
	}

	// A level: ground, the player start and LevelStarter, the camera that follows the hero, and the wave manager
	// with one entry point whose spawn points ring the start, used for enemies and pickups alike.
	static void BuildLevel(string levelName)
	{
		GameObject ground = new GameObject("Ground");
		ground.transform.position = new Vector3(0f, -0.5f, 0f);
		ground.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);

		GameObject playerStart = new GameObject("PlayerStart");

		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0f, 12.36f, -4.4f);
		camera.transform.LookAt(Vector3.zero);
		camera.AddComponent<Camera>();
		camera.AddComponent<AudioListener>();
		camera.AddComponent<CameraFollowScript>().cameraLimits = new CameraContainemntArea[0];

		GameObject entry = new GameObject("EntryPoint");
		PlayerRelativeEntryPoint entryPoint = entry.AddComponent<PlayerRelativeEntryPoint>();
		entryPoint.minDistanceFromPlayer = 5f;
		entryPoint.maxDistanceFromPlayer = 40f;
		entryPoint.entryPointBehavior = ESpawnBehaviour.STATIC;
		entryPoint.enemyDistribution = EDistributionMode.SCATTERED;
		List<SpawnPoint> spawnPoints = new List<SpawnPoint>();
		for (int i = 0; i < 8; i++)
		{
			float angle = i * Mathf.PI / 4f;
			SpawnPoint spawnPoint = new SpawnPoint();
			spawnPoint.spawnTransform = Child(entry, "SpawnPoint_" + (i + 1).ToString("D2"), new Vector3(Mathf.Sin(angle), 0f, Mathf.Cos(angle)) * 12f).transform;
			spawnPoints.Add(spawnPoint);
		}
		entryPoint.spawnPoints = spawnPoints.ToArray();

		EnemyWaveManager waveManager = new GameObject("EnemyWaveManager").AddComponent<EnemyWaveManager>();
		waveManager.levelName = levelName;
		waveManager.waveDefinitions = new EnemyWaveDefinition[0];
		waveManager.potentialEntryPoints = new WaveEntryPoint[] { entryPoint };

		LevelStarter starter = new GameObject("LevelStarter").AddComponent<LevelStarter>();
		starter.playerStart = playerStart;
		starter.levelMusic = Resources.Load("Audio/Music_" + levelName, typeof(AudioClip)) as AudioClip;

		new GameObject("LoadingScreenClearer").AddComponent<LoadingScreenClearer>();

		// One camera zone of each kind, a few units from the start: the plain zone hands the camera to its own
		// (east), the pivot turns from where it stands (west), the magnet pulls towards its centre (north) and the
		// tunnel rides its waypoints (south).
		CameraZone zone = Zone<CameraZone>("CameraZone", new Vector3(9f, 1f, 0f), new Vector3(6f, 2f, 6f));
		GameObject zoneCamera = Child(zone.gameObject, "ZoneCamera", new Vector3(0f, 8f, -8f));
		zoneCamera.transform.LookAt(zone.transform.position);
		zoneCamera.AddComponent<Camera>().enabled = false;
		zone.cameraTransform = zoneCamera.transform;
		CameraZonePivot pivot = Zone<CameraZonePivot>("CameraZonePivot", new Vector3(-9f, 1f, 0f), new Vector3(6f, 2f, 6f));
		pivot.cameraTransform = Child(pivot.gameObject, "Pivot", new Vector3(-6f, 6f, -6f)).transform;
		Zone<CameraZoneMagnet>("CameraZoneMagnet", new Vector3(0f, 1f, 9f), new Vector3(6f, 2f, 6f));
		CameraZoneTunnel tunnel = Zone<CameraZoneTunnel>("CameraZoneTunnel", new Vector3(2f, 1f, -11f), new Vector3(6f, 2f, 10f));
		tunnel.waypoints = new Transform[4];
		for (int i = 0; i < tunnel.waypoints.Length; i++)
			tunnel.waypoints[i] = Child(tunnel.gameObject, "Waypoint_" + (i + 1).ToString("D2"), new Vector3(0f, 3f, 4f - i * 8f / 3f)).transform;
	}

	// A trigger box, out of the rays' way like the pickups, that the hero's controller walks into.
	static T Zone<T>(string name, Vector3 position, Vector3 size) where T : CameraZone
	{
		GameObject zone = new GameObject(name);
		zone.transform.position = position;
		zone.layer = LayerMask.NameToLayer("Ignore Raycast");
		BoxCollider trigger = zone.AddComponent<BoxCollider>();
		trigger.isTrigger = true;
		trigger.size = size;
		return zone.AddComponent<T>();
	}

	// The level names, as the level data lists them.
	static List<string> LevelNames()
	{
		List<string> names = new List<string>();
		TextAsset brain = Resources.Load("Brain", typeof(TextAsset)) as TextAsset;
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(brain.text);
		foreach (XmlNode level in doc.SelectNodes("//LevelSettingsFacade/LevelSettings/*"))
			if (level.NodeType == XmlNodeType.Element) names.Add(level.Name);
		return names;
	}

	// The value of one attribute of each such element in a data file.
	static List<string> DataNames(string path, string element, string attribute)
	{
		List<string> names = new List<string>();
		TextAsset data = Resources.Load(path, typeof(TextAsset)) as TextAsset;
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(data.text);
		foreach (XmlElement e in doc.GetElementsByTagName(element))
			names.Add(e.GetAttribute(attribute));
		return names;
	}

	// A template outside the scene; with a path, Resources.Load finds it there.
	static GameObject Prefab(string name, string path)
	{
		GameObject prefab = EnginePlayer.CreatePrefab(name);
		if (path != null) EnginePlayer.RegisterPrefab(path, prefab);
		return prefab;
	}

	static GameObject Child(GameObject parent, string name, Vector3 localPosition)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		child.transform.localPosition = localPosition;
		child.transform.localRotation = Quaternion.identity;
		child.layer = parent.layer;
		return child;
	}

	// The standard rig, by the bone paths the game's code looks up, and the skinned body with the character's own material,
	// which ApplyCharacterMaterial swaps for the level's; gives the waist.
	static Transform Rig(GameObject body)
	{
		Child(body, "mesh", Vector3.zero).AddComponent<SkinnedMeshRenderer>().sharedMaterial = Resources.Load("Materials/" + body.name, typeof(Material)) as Material;
		body.AddComponent<ApplyCharacterMaterial>();
		GameObject root = Child(body, "root", Vector3.zero);
		GameObject waist = Child(root, "waist", new Vector3(0f, 1f, 0f));
		GameObject spine = Child(waist, "middleSpine", new Vector3(0f, 0.3f, 0f));
		Child(Child(spine, "head", new Vector3(0f, 0.4f, 0f)), "headTip", new Vector3(0f, 0.3f, 0f));
		GameObject rightElbow = Child(Child(spine, "rightArm", new Vector3(0.35f, 0.2f, 0f)), "rightElbow", new Vector3(0f, -0.3f, 0f));
		Child(rightElbow, "rightWrist", new Vector3(0f, -0.25f, 0.1f));
		Child(Child(spine, "leftArm", new Vector3(-0.35f, 0.2f, 0f)), "leftElbow", new Vector3(0f, -0.3f, 0f));
		foreach (string side in new string[] { "left", "right" })
		{
			GameObject hip = Child(root, side + "Hip", new Vector3(side == "left" ? -0.15f : 0.15f, 0.9f, 0f));
			Child(Child(hip, side + "Knee", new Vector3(0f, -0.45f, 0f)), side + "Foot", new Vector3(0f, -0.45f, 0f));
		}
		return waist.transform;
	}

	static Transform Wrist(GameObject body)
	{
		return body.transform.Find("root/waist/middleSpine/rightArm/rightElbow/rightWrist");
	}

	// Narrower than the half unit that a close-range enemy stops short of its target, so that its line of sight
	// starts outside the target's body.
	static void Capsule(GameObject body)
	{
		CapsuleCollider capsule = body.AddComponent<CapsuleCollider>();
		capsule.center = Vector3.up;
		capsule.radius = 0.3f;
		capsule.height = 2f;
		capsule.direction = 1;
	}

	// Each effect is what a hit may also do, at its chance.
	static RangedAttack Ranged(GameObject projectile, ERangedAttackLocomotion locomotion, float damage, float rateOfFire, float range, float speed, float radius, params SpecialEffect[] effects)
	{
		RangedAttack attack = new RangedAttack();
		attack.projectilePrefab = projectile;
		attack.locomotion = locomotion;
		attack.primaryDamage = damage;
		attack.secondaryDamage = damage / 2f;
		attack.rateOfFire = rateOfFire;
		attack.range = range;
		attack.projectileSpeed = speed;
		attack.primaryDamageRadius = radius;
		attack.secondaryDamageRadius = radius * 2f;
		attack.specialEffects = effects;
		attack.subProjectiles = new RangedAttack[0];
		return attack;
	}

	// The radii are distances, as Weapon.FireMeleeAttack and CombatAI measure them.
	static MeleeAttack Melee(float damage, float radius, float arc, float rateOfFire, params SpecialEffect[] effects)
	{
		MeleeAttack attack = new MeleeAttack();
		attack.primaryDamage = damage;
		attack.secondaryDamage = damage / 2f;
		attack.primaryDamageRadius = radius;
		attack.secondaryDamageRadius = radius * 1.5f;
		attack.primaryDamageArc = arc;
		attack.secondaryDamageArc = arc * 1.5f;
		attack.rateOfFire = rateOfFire;
		attack.specialEffects = effects;
		attack.soundEffects = new AudioAndVolume[0];
		return attack;
	}

	static SpecialEffect Special(ESpecialType type, float chance)
	{
		SpecialEffect effect = new SpecialEffect();
		effect.specialType = type;
		effect.decimalChance = chance;
		return effect;
	}

	static AudioAndVolume[] Sounds(string path)
	{
		AudioAndVolume sound = new AudioAndVolume();
		sound.soundEffect = Resources.Load(path, typeof(AudioClip)) as AudioClip;
		return new AudioAndVolume[] { sound };
	}

	static GameObject ProjectilePrefab(string name, bool isBolt)
	{
		GameObject prefab = Prefab(name, null);
		if (isBolt) prefab.AddComponent<Bolt>();
		else prefab.AddComponent<Projectile>();
		return prefab;
	}

	// A weapon on the body's right wrist, firing from half a unit ahead of it.
	static Weapon AddWeapon(GameObject holder, RangedAttack ranged, MeleeAttack melee)
	{
		Weapon weapon = holder.AddComponent<Weapon>();
		weapon.projectileSpawnpoint = Child(holder, "ProjectileSpawnPoint", new Vector3(0f, 0f, 0.5f)).transform;
		weapon.rangedAttack = ranged;
		weapon.meleeAttack = melee;
		return weapon;
	}

	// The game prefab at "Weapons/NAME" and its menu model at "Weapons/HDNAME".
	static WeaponDefinition WeaponDefinition(string name, WeaponCategory category, StartingAvalibilty availability, int currency, float power, RangedAttack ranged, MeleeAttack melee)
	{
		// On the hero's layer, so that its shots are the player's wherever it is held.
		GameObject prefab = Prefab(name, "Weapons/" + name);
		prefab.layer = LayerMask.NameToLayer("Player");
		Weapon weapon = AddWeapon(prefab, ranged, melee);
		weapon.weaponCategory = category;
		weapon.startingAvalibility = availability;
		weapon.currencyValue = currency;
		weapon.rangedAttackSoundEffects = Sounds("Audio/" + name);
		Prefab("HD" + name, "Weapons/HD" + name);

		WeaponDefinition definition = new WeaponDefinition();
		definition.weaponName = name;
		definition.prefabLocation = "Weapons/" + name;
		definition.hdPrefabLocation = "Weapons/HD" + name;
		definition.weaponCategoryName = Weapon.WEAPON_CATEGORY_STRINGS[(int)category];
		definition.powerLevel = power;
		definition.rateOfFire = ranged.rateOfFire;
		definition.primaryDamage = ranged.primaryDamage;
		definition.startingAvalibility = availability;
		definition.currencyValue = currency;
		definition.rangedAttack = ranged;
		return definition;
	}

	// A menu model on the rig, with the shop idles that the menu screens play.
	static GameObject HDModel(string name, string path, bool withShopIdles)
	{
		GameObject prefab = Prefab(name, path);
		Rig(prefab);
		if (withShopIdles)
		{
			Animation animation = prefab.AddComponent<Animation>();
			foreach (string clip in new string[] { "shop_idle", "shop_idle_robot", "shop_idle_samba", "look_around" })
				animation.AddClip(Resources.Load("CharacterAnimations/" + clip, typeof(AnimationClip)) as AnimationClip, clip);
		}
		return prefab;
	}

	// The hero's body for an armour: the PlayerController takes its health, speed and power from the player data.
	static void HeroPrefab(string armourName)
	{
		GameObject prefab = Prefab(armourName, "Armours/" + armourName);
		prefab.tag = "Player";
		prefab.layer = LayerMask.NameToLayer("Player");
		Transform waist = Rig(prefab);
		Armour armour = prefab.AddComponent<Armour>();
		armour.defenseProperties.specialResistances = new SpecialEffect[0];
		Capsule(prefab);
		// As narrow as the capsule; the controller that PlayerController adds itself is half a unit round.
		CharacterController body = prefab.AddComponent<CharacterController>();
		body.center = Vector3.up;
		body.radius = 0.3f;
		PlayerController hero = prefab.AddComponent<PlayerController>();
		hero.coreTransform = waist;
		hero.firingTargetTags = new string[] { "Enemy", "Brain" };
		hero.aimingParts = new AimingPart[] { new AimingPart(waist.gameObject, Vector3.zero, 0.1f) };
		hero.firingTargetUpdateTime = 0.5f;
	}

	// A named hero who fights beside the player, at "Allies/NAME", with its menu model at "Allies/NAME_HD".
	static AllyDefinition AllyDefinition(string name, RangedAttack ranged)
	{
		GameObject prefab = Prefab(name, "Allies/" + name);
		Transform waist = Rig(prefab);
		Capsule(prefab);
		prefab.AddComponent<NavMeshAgent>();
		PlayerAlly ally = prefab.AddComponent<PlayerAlly>();
		ally.coreTransform = waist;
		ally.aimTargetTransform = waist;
		ally.aimingParts = new AimingPart[] { new AimingPart(waist.gameObject, Vector3.zero, 0.2f) };
		ally.firingTargetTags = new string[] { "Enemy", "Brain" };
		ally.movementTargetTags = new string[] { "Player" };
		ally.attackType = EAttackType.RANGED_ONLY;
		ally.weaponScripts = new Weapon[] { AddWeapon(Child(Wrist(prefab).gameObject, "Weapon", Vector3.zero), ranged, Melee(0f, 0f, 0f, 1f)) };
		HDModel(name + "_HD", "Allies/" + name + "_HD", true);

		AllyDefinition definition = new AllyDefinition(name);
		definition.allyType = AllyType.SEASON_ONE_HERO;
		definition.hdAllyName = name + "_HD";
		definition.prefabLocation = "Allies/" + name;
		definition.hdPrefabLocation = "Allies/" + name + "_HD";
		definition.isNamedHero = true;
		definition.baseHealth = 100;
		definition.baseSpeed = 40;
		definition.baseWeaponPower = 10;
		return definition;
	}

	// An enemy on the Enemy layer, tagged Enemy, or Brain for the close-range brains, chasing and attacking the hero and ally.
	static GameObject EnemyPrefab(string name, string path, bool isBrain, int health, RangedAttack ranged, MeleeAttack melee)
	{
		GameObject prefab = Prefab(name, path);
		prefab.tag = isBrain ? "Brain" : "Enemy";
		prefab.layer = LayerMask.NameToLayer("Enemy");
		Transform waist = Rig(prefab);
		Capsule(prefab);
		prefab.AddComponent<NavMeshAgent>();
		Enemy enemy = isBrain ? prefab.AddComponent<CloseRangeEnemy>() : prefab.AddComponent<Enemy>();
		enemy.baseHealth = health;
		enemy.coreTransform = waist;
		enemy.aimTargetTransform = waist;
		enemy.aimingParts = new AimingPart[] { new AimingPart(waist.gameObject, Vector3.zero, 0.2f) };
		enemy.firingTargetTags = new string[] { "Player", "PlayerAlly" };
		enemy.movementTargetTags = new string[] { "Player", "PlayerAlly" };
		enemy.attackType = isBrain ? EAttackType.MELEE_ONLY : EAttackType.DISTANCE_DETERMINES;
		enemy.effectiveLevel = 1;
		// The statistics each kill counts, which the kill achievements read.
		enemy.statsToIncrementOnDeath = isBrain ? new string[] { "enemiesDefeated", "brainsDefeated" } : new string[] { "enemiesDefeated" };
		AddWeapon(Child(Wrist(prefab).gameObject, "Weapon", Vector3.zero), ranged, melee);
		return prefab;
	}

	static EnemyDefinition EnemyDefinition(string name, bool isBrain, int health, RangedAttack ranged, MeleeAttack melee)
	{
		EnemyPrefab(name, "Enemies/" + name, isBrain, health, ranged, melee);
		EnemyDefinition definition = new EnemyDefinition();
		definition.enemyName = name;
		definition.prefabLocation = "Enemies/" + name;
		definition.health = health;
		definition.effectiveLevel = 1;
		// On the scale of PlayerDataFacade.difficultyLevel's thresholds (about 260, 520, 1050 and 1570 for a new
		// save): City's wave select rates wave 01 trivial and wave 02 easy, its wave manager wave 06 above trivial.
		definition.powerLevels = new float[] { health * 0.85f, health * 1.05f, health * 1.4f, health * 2.1f };
		definition.primaryRangedAttack = ranged;
		return definition;
	}

	// A pickup at its name's path: a trigger above the ground that the hero walks into. Without an effect it is the item pickup.
	static void PickupPrefab(string name, ESpecialType? effect)
	{
		GameObject prefab = Prefab(name, name);
		prefab.tag = "Pickup";
		prefab.layer = LayerMask.NameToLayer("Ignore Raycast");
		BoxCollider trigger = prefab.AddComponent<BoxCollider>();
		trigger.isTrigger = true;
		trigger.center = new Vector3(0f, 1.5f, 0f);
		trigger.size = Vector3.one;
		if (effect == null)
		{
			prefab.AddComponent<ItemPickup>();
			return;
		}
		SpecialEffectPickup pickup = prefab.AddComponent<SpecialEffectPickup>();
		pickup.specialEffect = new SpecialEffect();
		pickup.specialEffect.specialType = effect.Value;
		pickup.specialEffect.decimalChance = 1f;
	}

	// The screen point (pixels, origin top left) at the centre of the on-screen GUI object at PATH
	// ("Dock/Object/Child"), or null when there is none.
	public static Vector2? FindScreenPoint(string path)
	{
		GUILayoutFacade layout = Facades<GUILayoutFacade>.Instance;
		return layout == null ? null : layout.GetScreenPoint(path);
	}

	// Prints each active screen and its visible objects with their text.
	public static void PrintScreen()
	{
		GUILayoutFacade layout = Facades<GUILayoutFacade>.Instance;
		System.Console.Write(layout == null ? "(no GUI yet)\n" : layout.DescribeScreen());
	}
}
