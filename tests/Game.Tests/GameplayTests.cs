using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Played from the intro menu by the buttons to City wave 01 (the shortest wave in the level data),
/// then frames, held keys and taps; the fights' rules on actors placed in the boot scene.
/// </summary>
public class GameplayTests
{
	private const string RESULTS = "EndOfWave/BackgroundHolder/Background/";

	/// <summary>
	/// A shot from the hero's weapon flies to the enemy, takes its primary damage off and goes back
	/// to the cache; it passes its own side, stops at scenery and spares what it does not target.
	/// </summary>
	[Fact]
	public void ShotDamagesOnlyTheEnemyItReaches()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Boot();
			Enemy enemy = Henchman(10f);
			enemy.enabled = false;
			PlayerController hero = Hero(new Vector3(0f, 0f, 5f));
			hero.enabled = false;
			Weapon weapon = Facades<WeaponFacade>.Instance.GetWeapon("Weapon_01").getInstance().GetComponent<Weapon>();
			weapon.transform.position = Vector3.up;
			RangedAttack attack = weapon.generateBaseRangedAttack();
			attack.targetTags = hero.firingTargetTags;
			// Spot on, without the spread of a real aim.
			attack.aimingAccuracy = 1000f;

			Shoot(game, weapon, attack, enemy);
			int health = enemy.startingHealth - (int)attack.primaryDamage;
			Assert.Equal(health, enemy.currentHealth);
			Assert.Equal(hero.startingHealth, hero.currentHealth);

			GameObject wall = new GameObject("Wall");
			wall.transform.position = new Vector3(0f, 1f, 8f);
			wall.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 0.5f);
			Shoot(game, weapon, attack, enemy);
			Assert.Equal(health, enemy.currentHealth);

			GameObject.Destroy(wall);
			attack.targetTags = new string[] { "Brain" };
			Shoot(game, weapon, attack, enemy);
			Assert.Equal(health, enemy.currentHealth);
		}
	}

	/// <summary>
	/// Within melee reach a fighter strikes, further off it shoots (told apart by the damage dealt):
	/// the enemy's AI as it fights the hero, and the hero's held fire.
	/// </summary>
	[Fact]
	public void MeleeWithinReachShotsBeyond()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Boot();
			GameObject ground = new GameObject("Ground");
			ground.transform.position = new Vector3(0f, -0.5f, 0f);
			ground.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
			PlayerController hero = Hero(Vector3.zero);
			Enemy enemy = Henchman(1f);
			// After its first frame, whose init lets it move again.
			game.Frames(1);
			enemy.setCanMove(false);

			Assert.Equal(Damage(enemy, true), Hurt(game, hero));
			enemy.transform.position = new Vector3(0f, 0f, 6f);
			Assert.Equal(Damage(enemy, false), Hurt(game, hero));

			enemy.enabled = false;
			EnginePlayer.SetKey(KeyCode.Space, true);
			Assert.NotEqual(Damage(hero, true), Hurt(game, enemy));
			hero.transform.position = new Vector3(0f, 0f, 5f);
			game.Until(() => Shots == 0, 60, "the shots to land");
			Assert.Equal(Damage(hero, true), Hurt(game, enemy));
		}
	}

	/// <summary>
	/// With fire held the hero and ally clear the wave. Each enemy killed counts, on the HUD and in
	/// the statistics; the wave ends only when none is left, in the results with the ranks and
	/// currency it earned, and "Next Wave" plays the next.
	/// </summary>
	[Fact]
	public void WaveEndsWhenItsEnemiesAreDeadWithTheRanksItEarned()
	{
		using(GameHarness game = new GameHarness())
		{
			game.StartWave();
			float begun = Time.time;
			EnemyWaveManager waves = EnemyWaveManager.Instance;
			PlayerController hero = PlayerController.Instance;
			int currency = 0, left = 0;
			string hud = null;
			EnginePlayer.SetKey(KeyCode.Space, true);
			for(int i = 0; i < GameHarness.FRAME_LIMIT && Location == "HUD"; i++)
			{
				currency = Currency;
				hud = game.Shown;
				left = 0;
				foreach(Enemy enemy in GameObject.FindObjectsOfType(typeof(Enemy)))
				{
					left += enemy.IsDead ? 0 : 1;
				}
				game.Frames(1);
			}
			EnginePlayer.SetKey(KeyCode.Space, false);
			game.Frames(1);

			Assert.Equal("EndOfWave", Location);
			Assert.Equal(0, left);
			int total = waves.totalNumber;
			Assert.Contains("HUD/AllyBackground/enemyCountLbl \"" + total + "/" + total + "\"", hud);
			Assert.Contains("HUD/WaveInfoPanel/NumberLabel \"Complete\"", hud);
			Assert.Equal(total, Stat("Global", "enemiesDefeated"));

			float health = (float)hero.currentHealth / hero.startingHealth;
			int survival = health >= 0.75f ? 3 : health >= 0.5f ? 2 : health >= 0.25f ? 1 : 0;
			int pickups = Mathf.Min(3, Stat("City", "pickupsCollected"));
			Assert.True(Time.time - begun < 90f, "a wave under 90 seconds has the best time rank");
			int[] ranks = { survival, 3, pickups, (survival + 3 + pickups) / 3 };
			Assert.Equal(ranks, Ranks);
			List<string> medals = new List<string>();
			string[] names = { "Survival", "Time", "Pickup", "Overall" };
			for(int i = 0; i < ranks.Length; i++)
			{
				if(ranks[i] > 0)
				{
					medals.Add(RESULTS + names[i] + "Medal_0" + ranks[i]);
				}
			}
			Assert.Equal(medals, Paths(game.Shown, RESULTS, "Medal_"));
			Assert.Equal(currency + 8 + ranks[3], Currency);

			game.Frames(15);
			game.Tap("EndOfWave/NextLevelButton");
			Assert.Equal("HUD", Location);
			Assert.Contains("HUD/WaveInfoPanel/NumberLabel \"02\"", game.Shown);
			game.Until(() => waves.isActive && waves.currentWaveTime > 1f, 300, "wave 02 to run");
			Assert.Equal(1, waves.currentWaveIdx);
		}
	}

	/// <summary>
	/// A won wave's time medal comes from the time the wave took: the log gives the wave's own
	/// finish time, and the time rank is the one that time reaches.
	/// </summary>
	[Fact]
	public void TimeMedalComesFromTheWavesFinishTime()
	{
		using(GameHarness game = new GameHarness())
		{
			game.StartWave();
			float begun = Time.time;
			EnginePlayer.SetKey(KeyCode.Space, true);
			game.Until(() => Location != "HUD", GameHarness.FRAME_LIMIT, "the wave to end");
			float took = Time.time - begun;

			Match finish = Regex.Match(game.Log, @"Speed rank acheieved \[\d\]\. Finish time \[([0-9.]+)\]");
			Assert.True(finish.Success, "no finish time in the log");
			float time = float.Parse(finish.Groups[1].Value, CultureInfo.InvariantCulture);
			Assert.InRange(time, took - 5f, took + 1f);
			Assert.Equal(time < 90f ? 3 : time < 110f ? 2 : 1, Facades<GameFacade>.Instance.lastTimeRank);
		}
	}

	/// <summary>
	/// The hero's death fails the wave: the HUD says so, a hint leads away, and the results show
	/// no ranks, pay nothing and leave the next wave locked.
	/// </summary>
	[Fact]
	public void HerosDeathLosesTheWaveWithoutRanks()
	{
		using(GameHarness game = new GameHarness())
		{
			game.StartWave();
			game.Frames(30);
			int currency = Currency;
			PlayerController.Instance.takeDamage(PlayerController.Instance.currentHealth);
			game.Frames(1);
			Assert.Contains("HUD/WaveInfoPanel/NumberLabel \"Failed\"", game.Shown);
			game.Until(() => Location != "HUD", 300, "the lost wave to end");
			game.Frames(1);

			Assert.Equal("LeadAwayScreen", Location);
			Assert.Equal(new int[] { -1, -1, -1, -1 }, Ranks);
			game.Tap("LeadAwayScreen/RefuseButton");
			Assert.Equal("EndOfWave", Location);
			string results = game.Shown;
			Assert.Empty(Paths(results, RESULTS, "Medal_"));
			Assert.Contains("EndOfWave/NextLevelDisabledButton", results);
			Assert.Equal(currency, Currency);
			Assert.True(Facades<PlayerDataFacade>.Instance.getIsWaveLocked(2, "City"));
		}
	}

	/// <summary>
	/// Job 9: a key moves the hero to the right of the view, at a running pace, and the camera
	/// follows.
	/// </summary>
	[Fact]
	public void HeroMovesWithTheKeysAndTheCameraFollows()
	{
		using(GameHarness game = new GameHarness())
		{
			game.StartWave();
			Transform hero = PlayerController.Instance.transform, view = Camera.main.transform;
			Vector3 start = hero.position, seen = view.position, right = view.right;
			Hold(game, KeyCode.D, 15);
			Vector3 moved = hero.position - start;
			moved.y = 0f;
			Assert.True(moved.magnitude > 1f && Vector3.Angle(moved, right) < 30f, "D moved the hero by " + moved);
			Assert.True(Vector3.Distance(view.position, seen) > moved.magnitude / 2f, "the camera stayed at " + seen);
		}
	}

	/// <summary>
	/// Job 9 after job 14: resumed from a pause, the keys still move the hero along the view and
	/// the camera still follows.
	/// </summary>
	[Fact]
	public void CameraStillFollowsAfterAPause()
	{
		using(GameHarness game = new GameHarness())
		{
			game.StartWave();
			game.Tap("HUD/PauseButton");
			game.Frames(5);
			game.Tap("PauseMenu/Background/ContinueButton");
			Transform hero = PlayerController.Instance.transform, view = Camera.main.transform;
			Vector3 start = hero.position, seen = view.position, right = view.right;
			Hold(game, KeyCode.D, 15);
			Vector3 moved = hero.position - start;
			moved.y = 0f;
			Assert.True(moved.magnitude > 1f && Vector3.Angle(moved, right) < 30f, "D moved the hero by " + moved + ", the view's right " + right);
			Assert.True(Vector3.Distance(view.position, seen) > moved.magnitude / 2f, "the camera stayed at " + seen);
		}
	}

	/// <summary>
	/// Job 10: enemies, henchman and brain alike, come in at the entry point's spawn points away
	/// from the hero, and close in.
	/// </summary>
	[Fact]
	public void EnemiesSpawnAtTheEntryPointsAndChase()
	{
		using(GameHarness game = new GameHarness())
		{
			game.StartWave();
			PlayerRelativeEntryPoint entry = (PlayerRelativeEntryPoint)GameObject.FindObjectOfType(typeof(PlayerRelativeEntryPoint));
			Vector3 hero = PlayerController.Instance.transform.position;
			Dictionary<string, Enemy> first = new Dictionary<string, Enemy>();
			Dictionary<Enemy, float> spawned = new Dictionary<Enemy, float>(), closest = new Dictionary<Enemy, float>();
			for(int i = 0, end = 600; i < end; i++)
			{
				game.Frames(1);
				foreach(Enemy enemy in GameObject.FindObjectsOfType(typeof(Enemy)))
				{
					if(!first.ContainsKey(enemy.tag))
					{
						SpawnPoint point = Array.Find(entry.spawnPoints, p => p.objectsSpawned.Contains(enemy.gameObject));
						Assert.Equal(point.spawnTransform.position, enemy.transform.position);
						first[enemy.tag] = enemy;
						spawned[enemy] = closest[enemy] = Vector3.Distance(hero, enemy.transform.position);
						Assert.InRange(spawned[enemy], entry.minDistanceFromPlayer, entry.maxDistanceFromPlayer);
						end = first.Count == 2 ? i + 90 : end;
					}
				}
				foreach(Enemy enemy in first.Values)
				{
					closest[enemy] = Mathf.Min(closest[enemy], Vector3.Distance(hero, enemy.transform.position));
				}
			}
			Assert.Equal(2, first.Count);
			foreach(Enemy enemy in first.Values)
			{
				Assert.True(closest[enemy] < spawned[enemy] - 1f, enemy.tag + " stayed away");
			}
		}
	}

	/// <summary>
	/// Job 10: the wave select rates each open wave against the new hero by its enemies' power, so
	/// the later waves of a level show harder than its first.
	/// </summary>
	[Fact]
	public void LaterWavesRateHarderInTheWaveSelect()
	{
		using(GameHarness game = new GameHarness())
		{
			ToWaveSelect(game, 19);
			string waves = game.Shown;
			// Trivial, easy, normal, difficult and, for the endless last wave, hard.
			string[] rated = { "Button01/Difficulty_01", "Button02/Difficulty_02", "Button07/Difficulty_03", "Button16/Difficulty_04", "Button20/Difficulty_05" };
			foreach(string wave in rated)
			{
				string button = "WaveSelect/Background/" + wave.Split('/')[0] + "/";
				Assert.Equal(new List<string> { "WaveSelect/Background/" + wave }, Paths(waves, button, "Difficulty_"));
			}
		}
	}

	/// <summary>
	/// Job 10: from wave 06, which rates above trivial, a named enemy joins the wave while the hero
	/// stays unhurt (kept at full health here).
	/// </summary>
	[Fact]
	public void NamedEnemyComesInWaveSix()
	{
		using(GameHarness game = new GameHarness())
		{
			ToWaveSelect(game, 5);
			game.Tap("WaveSelect/Background/Button06");
			game.Tap("GameplayBonusScreen/NextBonusButton");
			game.ContinueWhenLoaded();
			EnginePlayer.SetKey(KeyCode.Space, true);
			bool named = false;
			for(int i = 0; i < GameHarness.FRAME_LIMIT && Location == "HUD" && !named; i++)
			{
				game.Frames(1);
				PlayerController.Instance.currentHealth = PlayerController.Instance.startingHealth;
				named = GameObject.Find("Pyrox(Clone)") != null;
			}
			Assert.True(named, "no named enemy in wave 06");
		}
	}

	/// <summary>
	/// Job 12: the ally keeps its place at the hero's side as the hero walks, and while the hero
	/// holds fire it fights and kills.
	/// </summary>
	[Fact]
	public void AllyFightsBesideTheHero()
	{
		using(GameHarness game = new GameHarness())
		{
			game.StartWave();
			PlayerController hero = PlayerController.Instance;
			Transform ally = AllyManager.Instance.getAllyInstance().transform;
			Hold(game, KeyCode.D, 90);
			game.Until(() => EnemyWaveManager.Instance.numSpawnedDead > 0, 900, "the ally's first kill");
			game.Until(() => Array.Exists(hero.allyPositions, place => Vector3.Distance(place.allyPositionTransform.position, ally.position) < 0.5f), 300, "the ally at the hero's side");
		}
	}

	/// <summary>
	/// In City the hero, the ally and the Grunts wear City's character material and the brains its
	/// HD form; back in the menu, a scene with no material of its own, the models keep their own.
	/// </summary>
	[Fact]
	public void CharactersWearTheLevelsMaterial()
	{
		using(GameHarness game = new GameHarness())
		{
			game.StartWave();
			game.Until(() => Worn().Exists(w => w.StartsWith("Grunt")) && Worn().Exists(w => w.StartsWith("Brain_Blue")), 600, "both kinds of enemy");
			List<string> worn = Worn();
			Assert.Contains(PlayerController.Instance.name + " character_texture_CITY", worn);
			Assert.Contains(AllyManager.Instance.getAllyInstance().name + " character_texture_CITY", worn);
			Assert.All(worn, w => Assert.EndsWith(w.StartsWith("Brain") ? " character_texture_CITY_HD" : " character_texture_CITY", w));

			game.Tap("HUD/PauseButton");
			game.Tap("PauseMenu/Background/MenuButton");
			game.ContinueWhenLoaded();
			Assert.NotEmpty(Worn());
			Assert.All(Worn(), w => Assert.Equal(w.Split(' ')[0].Replace("(Clone)", ""), w.Split(' ')[1].Replace("Materials/", "")));
		}
	}

	/// <summary>
	/// Job 13: the HUD shows the hero's and ally's health in chevrons (one for each fifteenth).
	/// </summary>
	[Fact]
	public void HudShowsHealth()
	{
		using(GameHarness game = new GameHarness())
		{
			game.StartWave();
			string start = game.Shown;
			Assert.Equal(15, Paths(start, "HUD/Background/", "Chevron").Count);
			Assert.Equal(15, Paths(start, "HUD/AllyBackground/", "Chevron").Count);
			PlayerController hero = PlayerController.Instance;
			hero.takeDamage(hero.startingHealth * 2 / 5);
			game.Frames(1);
			Assert.Equal(9, Paths(game.Shown, "HUD/Background/", "Chevron").Count);
		}
	}

	/// <summary>
	/// Job 13: an enemy off the view has its icon at the screen's edge.
	/// </summary>
	[Fact]
	public void HudShowsEdgeIconsForEnemiesOffTheView()
	{
		using(GameHarness game = new GameHarness())
		{
			game.StartWave();
			game.Until(() => Paths(game.Shown, "HUD/", "IconHenchman").Count + Paths(game.Shown, "HUD/", "IconBrain").Count > 0, 300, "an edge icon");
		}
	}

	/// <summary>
	/// Job 13: "Wave 01" shows as the first wave starts and goes after its time; a resume from a
	/// pause later does not bring it back.
	/// </summary>
	[Fact]
	public void WaveBannerShowsAtTheStartOnly()
	{
		using(GameHarness game = new GameHarness())
		{
			game.StartWave();
			game.Frames(1);
			Assert.Contains("HUD/WaveInfoPanel/NumberLabel \"01\"", game.Shown);
			game.Frames(90);
			Assert.DoesNotContain("HUD/WaveInfoPanel/", game.Shown);
			game.Tap("HUD/PauseButton");
			game.Tap("PauseMenu/Background/ContinueButton");
			game.Frames(1);
			Assert.DoesNotContain("HUD/WaveInfoPanel/", game.Shown);
		}
	}

	/// <summary>
	/// Job 14: the HUD's pause button stops the wave; the pause menu's buttons resume it, and quit
	/// to the menu.
	/// </summary>
	[Fact]
	public void PauseStopsTheWaveUntilResumedOrQuit()
	{
		using(GameHarness game = new GameHarness())
		{
			game.StartWave();
			EnemyWaveManager waves = EnemyWaveManager.Instance;
			game.Frames(30);
			game.Tap("HUD/PauseButton");
			Assert.Equal("PauseMenu", Location);
			float time = waves.currentWaveTime;
			game.Frames(30);
			Assert.Equal(time, waves.currentWaveTime);

			game.Tap("PauseMenu/Background/ContinueButton");
			Assert.Equal("HUD", Location);
			game.Frames(30);
			Assert.True(waves.currentWaveTime > time + 0.5f, "the wave stayed paused");

			game.Tap("HUD/PauseButton");
			game.Tap("PauseMenu/Background/MenuButton");
			game.ContinueWhenLoaded();
			Assert.Equal("GameMenu", Location);
			Assert.Equal("Loading", Application.loadedLevelName);
		}
	}

	/// <summary>
	/// Job 24: a trigger placed in a scene signals its receivers when something on its layer
	/// enters, one at once and one after its delay (as the building screen starts each level).
	/// </summary>
	[Fact]
	public void TriggerSignalsItsReceiversWhenThePlayerEnters()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Setup(GameHarness.ResourcesFolder, game.NewFolder());
			TimedDestroyer door = new GameObject("Door").AddComponent<TimedDestroyer>();
			TimedDestroyer light = new GameObject("Light").AddComponent<TimedDestroyer>();
			door.time = 0.5f;
			GameObject template = EnginePlayer.CreatePrefab("Trigger");
			template.AddComponent<BoxCollider>().isTrigger = true;
			SendSignalsOnTrigger trigger = template.AddComponent<SendSignalsOnTrigger>();
			trigger.layer = "Player";
			trigger.signals = new SignalSender();
			trigger.signals.receivers = new ReceiverItem[] {
				new ReceiverItem { receiver = door.gameObject, action = "startTimer" },
				new ReceiverItem { receiver = light.gameObject, action = "startTimer", delay = 1f } };
			GameObject.Instantiate(template, new Vector3(5f, 0f, 0f), Quaternion.identity);

			GameObject walker = new GameObject("Walker");
			walker.AddComponent<BoxCollider>();
			walker.AddComponent<Rigidbody>().isKinematic = true;
			walker.layer = LayerMask.NameToLayer("Enemy");
			walker.transform.position = new Vector3(5f, 0f, 0f);
			game.Frames(40);
			Assert.True(door != null && light != null, "signalled when an enemy entered");
			walker.transform.position = Vector3.zero;
			game.Frames(1);
			walker.layer = LayerMask.NameToLayer("Player");
			walker.transform.position = new Vector3(5f, 0f, 0f);
			game.Frames(10);
			Assert.True(door != null && light != null, "signalled too early");
			game.Frames(10);
			Assert.True(door == null && light != null, "the door went early or late");
			game.Frames(15);
			Assert.True(light == null, "the delayed signal was not sent");
		}
	}

	/// <summary>
	/// Job 9: a zone with its own camera fades scenery that hides the hero there; leaving the zone
	/// in control for an earlier one without a camera of its own hands the view back to the main
	/// camera.
	/// </summary>
	[Fact]
	public void CameraZonesHandTheViewOnAndBack()
	{
		using(GameHarness game = new GameHarness())
		{
			game.StartWave();
			Vector3 hero = PlayerController.Instance.transform.position;
			CameraZone pivot = (CameraZone)GameObject.FindObjectOfType(typeof(CameraZonePivot));
			CameraZone zone = GameObject.Find("CameraZone").GetComponent<CameraZone>();
			pivot.transform.position = hero;
			game.Frames(2);
			zone.transform.position = hero;
			game.Frames(2);
			Assert.Same(zone.zoneCamera, CameraFollowScript.CurrentCamera);
			Transform view = Camera.main.transform;
			GameObject wall = new GameObject("Wall");
			wall.layer = LayerMask.NameToLayer("Scenery");
			wall.transform.position = Vector3.Lerp(view.position, hero, 0.5f);
			wall.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 4f);
			wall.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
			game.Frames(5);
			Assert.Equal("Custom/FadeOut", wall.renderer.materials[0].shader.name);
			wall.transform.position = new Vector3(-50f, 0f, -50f);
			game.Frames(30);
			Assert.Equal("Diffuse", wall.renderer.materials[0].shader.name);

			zone.transform.position = new Vector3(50f, 1f, 50f);
			game.Frames(2);
			Assert.Same(pivot, Camera.main.GetComponent<CameraFollowScript>().currentCameraZone);
			Assert.Same(Camera.main, CameraFollowScript.CurrentCamera);
			game.Frames(30);
			Assert.Empty(game.Errors);
		}
	}

	/// <summary>
	/// Job 9: in the UP avoid mode a camera mirrored to the hero's other side rises over a roof
	/// between it and the hero, and comes down again on the same side.
	/// </summary>
	[Fact]
	public void MirroredCameraRisesOverARoof()
	{
		using(GameHarness game = new GameHarness())
		{
			game.StartWave();
			GameObject view = Camera.main.gameObject;
			GameObject.Destroy(view.GetComponent<CameraFollowScript>());
			CameraFollowScript follow = view.AddComponent<CameraFollowScript>();
			follow.cameraLimits = new CameraContainemntArea[0];
			follow.doInvertX = true;
			follow.avoidType = EAvoidType.UP;
			GameObject roof = new GameObject("Roof");
			roof.layer = LayerMask.NameToLayer("Scenery");
			roof.transform.position = PlayerController.Instance.transform.position + new Vector3(0f, 6f, 0f);
			roof.AddComponent<BoxCollider>().size = new Vector3(60f, 0.5f, 60f);
			roof.AddComponent<MeshRenderer>();
			game.Frames(30);
			Assert.True(follow.heightAndLateralDistance.y > 13f, "the camera stayed at " + follow.heightAndLateralDistance);

			GameObject.Destroy(roof);
			game.Frames(30);
			Assert.True(Vector3.Distance(follow.heightAndLateralDistance, follow.initHeightAndLateralDistance) < 0.2f, "the camera came down to " + follow.heightAndLateralDistance);
			Assert.True(follow.initHeightAndLateralDistance.x > 0f);
		}
	}

	/// <summary>
	/// Job 9: a tunnel zone entered before the hero is there follows the hero once spawned; ahead
	/// of the hero its camera keeps one segment further on, a waypoint reached as much as between.
	/// </summary>
	[Fact]
	public void TunnelCameraFollowsTheHeroOneSegmentAhead()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Boot();
			game.Until(() => Scenes.FindScreenPoint("IntroMenu/PlayButton") != null, 600, "the intro menu");
			game.TapToWaveOne();
			game.Tap("GameplayBonusScreen/NextBonusButton");
			game.Until(() => GameObject.FindObjectOfType(typeof(CameraZoneTunnel)) != null, 600, "the level");
			CameraZoneTunnel tunnel = (CameraZoneTunnel)GameObject.FindObjectOfType(typeof(CameraZoneTunnel));
			GameObject crate = new GameObject("Crate");
			crate.transform.position = tunnel.transform.position;
			crate.AddComponent<BoxCollider>();
			crate.AddComponent<Rigidbody>().isKinematic = true;
			game.ContinueWhenLoaded();
			game.Frames(30);
			Assert.True(game.Errors.Length == 0, string.Join("\n", game.Errors));
			Assert.Same(tunnel, Camera.main.GetComponent<CameraFollowScript>().currentCameraZone);

			Transform hero = PlayerController.Instance.transform;
			Vector3[] waypoints = Array.ConvertAll(tunnel.waypoints, w => new Vector3(w.position.x, hero.position.y, w.position.z));
			hero.position = waypoints[3];
			game.Frames(2);
			hero.position = Vector3.Lerp(waypoints[1], waypoints[2], 0.99f);
			Vector3 before = tunnel.getCameraTransform().position;
			hero.position = waypoints[2];
			Vector3 at = tunnel.getCameraTransform().position;
			Assert.True(Vector3.Distance(tunnel.waypoints[3].position, at) < 0.01f, "the camera is at " + at);
			Assert.True(Vector3.Distance(before, at) < 0.1f, "the camera jumped from " + before + " to " + at);
		}
	}

	/// <summary>
	/// Job 10: the enemy lookups answer before any wave loaded them and with no enemy near the
	/// level asked for; a definition whose prefab has no Enemy script, and one with no power
	/// levels, still load and spawn.
	/// </summary>
	[Fact]
	public void EnemyLookupsWithoutAMatchOrAnEnemyScript()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Boot();
			Assert.NotNull(EnemyManager.Instance.getNamedEnemy());
			Assert.NotNull(EnemyManager.Instance.getEnemyRelativeToLevel(1));
			Assert.Null(EnemyManager.Instance.getEnemyRelativeToLevel(100));

			GameObject brain = EnginePlayer.CreatePrefab("Brain_Bare");
			brain.AddComponent<Actor>();
			EnginePlayer.RegisterPrefab("Enemies/Brain_Bare", brain);
			EnginePlayer.RegisterPrefab("Enemies/Brain_Bare_Destroyed", EnginePlayer.CreatePrefab("Brain_Bare_Destroyed"));
			EnemyDefinition definition = new EnemyDefinition();
			definition.prefabLocation = "Enemies/Brain_Bare";
			definition.powerLevels = new float[0];
			Assert.Equal(0f, definition.powerLevel);
			Assert.NotNull(definition.getInstance());
		}
	}

	/// <summary>
	/// Job 10: a named enemy called while no spawn point is in range of the hero does not come;
	/// back in range it does.
	/// </summary>
	[Fact]
	public void NamedEnemyComesOnlyWithASpawnPointInRange()
	{
		using(GameHarness game = new GameHarness())
		{
			game.StartWave();
			Transform hero = PlayerController.Instance.transform;
			Vector3 start = hero.position;
			hero.position = start + new Vector3(80f, 0f, 80f);
			EnemyWaveManager.Instance.SpawnNamedEnemy("Pyrox");
			Assert.Null(GameObject.Find("Pyrox(Clone)"));
			hero.position = start;
			EnemyWaveManager.Instance.SpawnNamedEnemy("Pyrox");
			Assert.NotNull(GameObject.Find("Pyrox(Clone)"));
		}
	}

	/// <summary>
	/// Job 10: a level run by itself, without the game's facades, starts and its starter goes.
	/// </summary>
	[Fact]
	public void LevelStartsWithoutTheGame()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Setup(GameHarness.ResourcesFolder, game.NewFolder());
			Application.LoadLevel("Level_City");
			game.Frames(2);
			LevelStarter starter = (LevelStarter)GameObject.FindObjectOfType(typeof(LevelStarter));
			starter.startLevel();
			game.Frames(1);
			Assert.True(starter == null, "the starter stayed");
		}
	}

	private static string Location
	{
		get { return Facades<FlowFacade>.Instance.CurrentLocation; }
	}

	private static int Currency
	{
		get { return Facades<PlayerDataFacade>.Instance.getCurrency(); }
	}

	private static int Shots
	{
		get { return GameObject.FindObjectsOfType(typeof(Projectile)).Length; }
	}

	// Survival, time, pickup and overall, as the wave's end left them.
	private static int[] Ranks
	{
		get
		{
			GameFacade facade = Facades<GameFacade>.Instance;
			return new int[] { facade.lastSurvivalRank, facade.lastTimeRank, facade.lastPickupRank, facade.lastOverallRank };
		}
	}

	private static void Hold(GameHarness game, KeyCode key, int frames)
	{
		EnginePlayer.SetKey(key, true);
		game.Frames(frames);
		EnginePlayer.SetKey(key, false);
	}

	// The hero, made as the level starter makes it.
	private static PlayerController Hero(Vector3 position)
	{
		GameObject start = new GameObject("PlayerStart");
		start.transform.position = position;
		PlayerController hero = Facades<PlayerDataFacade>.Instance.getPlayer(start.transform).GetComponent<PlayerController>();
		hero.init();
		return hero;
	}

	// The henchman of the enemy data, on the z axis facing the origin.
	private static Enemy Henchman(float distance)
	{
		Facades<GameFacade>.Instance.setLevelName("City");
		return ResourceLoader.Instance.henchmenDefinitions[0].getInstance(new Vector3(0f, 0f, distance), Quaternion.LookRotation(Vector3.back)).GetComponent<Enemy>();
	}

	private static void Shoot(GameHarness game, Weapon weapon, RangedAttack attack, Actor target)
	{
		Weapon.FireRangedAttack(weapon, attack, target.transform, target.transform.position);
		Assert.Equal(1, Shots);
		game.Frames(30);
		Assert.Equal(0, Shots);
	}

	// Frames until the actor is hurt; by how much.
	private static int Hurt(GameHarness game, Actor actor)
	{
		int health = actor.currentHealth;
		for(int i = 0; i < 300 && actor.currentHealth == health; i++)
		{
			game.Frames(1);
		}
		Assert.True(actor.currentHealth < health, actor.name + " was not hurt");
		return health - actor.currentHealth;
	}

	// A fighter's melee or ranged damage, boosted as its weapon deals it.
	private static int Damage(Actor actor, bool melee)
	{
		Weapon weapon = actor.weaponScripts[0];
		return (int)(melee ? actor.applyMeleeAttackBoosts(weapon.generateBaseMeleeAttack()).primaryDamage : actor.applyRangedAttackBoosts(weapon.generateBaseRangedAttack()).primaryDamage);
	}

	private static int Stat(string level, string stat)
	{
		return (int)Facades<StatisticsFacade>.Instance.getStatisticForCurrentPlayer(level, stat).StatValue;
	}

	// Boots on a fresh save with that much of City's progress and taps from the intro menu to its wave select.
	private static void ToWaveSelect(GameHarness game, int progress)
	{
		game.Boot();
		game.Until(() => Scenes.FindScreenPoint("IntroMenu/PlayButton") != null, 600, "the intro menu");
		Facades<StatisticsFacade>.Instance.modifyStat("City", "progress", progress);
		game.Tap("IntroMenu/PlayButton");
		game.Tap("GameMenu/PlayButton");
		game.Tap("LevelSelect/CityButton");
	}

	// Each character shown and the material it wears: "Grunt(Clone) character_texture_CITY".
	private static List<string> Worn()
	{
		List<string> worn = new List<string>();
		foreach(SkinnedMeshRenderer body in GameObject.FindObjectsOfType(typeof(SkinnedMeshRenderer)))
		{
			worn.Add(body.transform.parent.name + " " + body.sharedMaterial.name);
		}
		return worn;
	}

	// The shown objects right under the root whose names hold the stem.
	private static List<string> Paths(string screen, string root, string stem)
	{
		List<string> paths = new List<string>();
		foreach(string line in screen.Split('\n'))
		{
			string path = line.Trim().Split(' ')[0];
			if(path.StartsWith(root) && path.IndexOf('/', root.Length) < 0 && path.IndexOf(stem, root.Length) >= 0)
			{
				paths.Add(path);
			}
		}
		return paths;
	}
}
