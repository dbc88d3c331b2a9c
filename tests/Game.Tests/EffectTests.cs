using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Special effects, expendable items, turrets and pickups in play. Most tests stand the hero and
/// Grunts, from the prefabs that the boot scene registers, on a ground as a level's; the pickup
/// test plays the first wave.
/// </summary>
public class EffectTests
{
	private const float FRAME_RATE = 30;

	/// <summary>
	/// Hit by an attack that carries the effect, as a weapon's shot applies it: it starts, ticks
	/// and ends at its time (a Grunt 40 units from the hero, or the hero for auto fire).
	/// </summary>
	[Theory]
	[InlineData(ESpecialType.FIRE, false, 3f, "lost 20", "lost 24")]
	[InlineData(ESpecialType.ACID, false, 6f, "lost 15", "lost 18")]
	[InlineData(ESpecialType.FREEZE, false, 3f, "speed x0.5, fire delay +0.5", "speed x1, fire delay +0")]
	[InlineData(ESpecialType.DANCE_FRENZY, false, 4f, "dancing True, held True", "dancing False, held False")]
	[InlineData(ESpecialType.AUTO_TARGETING, true, 15f, "auto fire True", "auto fire False")]
	public void AttackEffectStartsTicksAndEnds(ESpecialType type, bool onHero, float seconds, string during, string after)
	{
		using(GameHarness game = new GameHarness())
		{
			Actor hero = World(game);
			Actor target = onHero ? hero : Grunt(new Vector3(0, 0, 40));
			game.Frames(2);
			float speed = Speed(target);
			Hit(target, type, 20);
			int health = target.currentHealth;
			Vector3 position = target.transform.position;

			Seconds(game, seconds - 0.1f);
			Assert.Equal(during, Probe(type, target, health, speed, position));
			Seconds(game, 1.6f);
			Assert.Equal(after, Probe(type, target, health, speed, position));
		}
	}

	/// <summary>
	/// The same effect again does not stack: it carries on from its reset time, so it ends that
	/// much later (hit again at 2.5 s; acid keeps its tick's phase, the rest start again).
	/// </summary>
	[Theory]
	[InlineData(ESpecialType.FIRE, false, 5.5f)]
	[InlineData(ESpecialType.ACID, false, 8f)]
	[InlineData(ESpecialType.FREEZE, false, 5.5f)]
	[InlineData(ESpecialType.DANCE_FRENZY, false, 6.5f)]
	[InlineData(ESpecialType.AUTO_TARGETING, true, 17.5f)]
	public void EffectHitAgainRunsOnFromItsResetTime(ESpecialType type, bool onHero, float endSeconds)
	{
		using(GameHarness game = new GameHarness())
		{
			Actor hero = World(game);
			Actor target = onHero ? hero : Grunt(new Vector3(0, 0, 40));
			game.Frames(2);
			Hit(target, type, 1);
			Seconds(game, 2.5f);
			Hit(target, type, 1);

			Seconds(game, endSeconds - 2.6f);
			Assert.True(HasVisual(target, type), type + " ended early");
			Seconds(game, 0.4f);
			Assert.False(HasVisual(target, type), type + " still on");
		}
	}

	/// <summary>
	/// A grenade used by the hero is spent, flies and blows up on the Grunt it lands by, not on
	/// one further off. Used at zero, as from a pickup, it still works and the count stays 0.
	/// </summary>
	[Fact]
	public void ItemUsedIsSpentAndStillWorksAtZero()
	{
		using(GameHarness game = new GameHarness())
		{
			PlayerController hero = (PlayerController)World(game);
			// The hero aims at nothing in its first two seconds, so it throws 8 units ahead.
			Seconds(game, 1);
			Actor near = Grunt(hero.transform.forward * 8);
			Actor far = Grunt(hero.transform.forward * 20);
			game.Frames(1);
			int health = near.currentHealth;
			Facades<ExpendableItemFacade>.Instance.gainItem("Grenade");
			Assert.Equal(1, Owned("Grenade"));

			hero.useItem("Grenade");
			Assert.Equal(0, Owned("Grenade"));
			Seconds(game, 0.5f);
			hero.useItem("Grenade");
			Assert.Equal(0, Owned("Grenade"));
			Seconds(game, 0.7f);
			Assert.Equal(health - 60, near.currentHealth);
			Seconds(game, 0.5f);
			Assert.True(near.IsDead);
			Assert.Equal(health, far.currentHealth);
		}
	}

	/// <summary>
	/// A placed turret waits while the only Grunt is out of its weapon's range (30), then shoots
	/// one that comes close: the hero's shot (25), set alight, or a missile for double.
	/// </summary>
	[Theory]
	[InlineData("TurretGun", 25, false)]
	[InlineData("TurretFire", 25, true)]
	[InlineData("TurretMissile", 50, false)]
	public void TurretShootsItsKindOfShotAtAGruntInRangeOnly(string item, int damage, bool alight)
	{
		using(GameHarness game = new GameHarness())
		{
			PlayerController hero = (PlayerController)World(game);
			Actor far = Grunt(new Vector3(0, 0, -60));
			game.Frames(2);
			int health = far.currentHealth;
			hero.useItem(item);
			Transform turret = ((Turret)UnityEngine.Object.FindObjectOfType(typeof(Turret))).transform;
			Seconds(game, 2);
			Assert.DoesNotContain("Turret [" + item + "]: Targeting", game.Log);

			// Close by, where the shots' spread still hits.
			Actor near = Grunt(turret.position + new Vector3(0, 0, 4));
			game.Frames(1);
			for(int i = 0; i < 5 * FRAME_RATE && near.currentHealth == health; i++)
			{
				game.Frames(1);
			}
			Assert.Equal(health - damage, near.currentHealth);
			game.Frames(2);
			Assert.Equal(alight, HasVisual(near, ESpecialType.FIRE));
			Assert.Equal(health, far.currentHealth);
		}
	}

	/// <summary>
	/// In the first wave, the hero walks into a power pickup and uses it at once, as the HUD's item
	/// button does: the boost starts on the hero and ends six seconds later. (Here the Grunts also
	/// collect pickups, so the stored item can change from one frame to the next.)
	/// </summary>
	[Fact]
	public void PickupEffectStartsAndEndsOnTheHero()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Boot();
			StartFirstWave(game);
			PlayerController hero = PlayerController.Instance;
			float damage = hero.attackEffects.rangedAttackDamage;
			Vector3 spot = hero.transform.position + new Vector3(0, 0, 3);
			PrefabSpawner.Spawn(Resources.Load("PowerPickup") as GameObject, spot, Quaternion.identity);
			game.Frames(1);
			hero.transform.position = spot;
			game.Frames(1);
			Assert.Equal("PowerPickup", PickupManager.Instance.getCurrentItemName());

			PickupManager.Instance.useStoredItem(hero.gameObject);
			Assert.Equal(PickupManager.NO_ITEM_STORED, PickupManager.Instance.getCurrentItemName());
			game.Frames(1);
			Assert.Equal(damage + 1, hero.attackEffects.rangedAttackDamage, 3);
			Seconds(game, 6);
			Assert.Equal(damage, hero.attackEffects.rangedAttackDamage, 3);
			Assert.Empty(game.Errors);
		}
	}

	/// <summary>
	/// Walking into a pickup in the first wave plays the pickup sound on the interface sounds.
	/// </summary>
	[Fact]
	public void PickupPlaysItsSound()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Boot();
			StartFirstWave(game);
			PlayerController hero = PlayerController.Instance;
			AudioSource sounds = GUISounds.Instance.audio;
			Vector3 spot = hero.transform.position + new Vector3(0, 0, 3);
			PrefabSpawner.Spawn(Resources.Load("ItemPickup") as GameObject, spot, Quaternion.identity);
			game.Frames(1);
			Assert.False(sounds.isPlaying);
			hero.transform.position = spot;
			game.Frames(1);
			Assert.True(sounds.isPlaying);
			Assert.Empty(game.Errors);
		}
	}

	/// <summary>
	/// In the first wave, played again until each is seen, the attacks start their effects: the
	/// Grunts' shots and the brains' blows acid, virus, short circuit, stun and knock down on the
	/// hero or ally; the hero's and ally's shots fire, freeze, dance frenzy and knock back on the
	/// enemies. The hero lets them come for fifteen seconds, then holds fire to the wave's end.
	/// </summary>
	[Fact]
	public void AttackEffectsStartInTheFirstWave()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Boot();
			StartFirstWave(game);
			string[] expected = { "ACID on hero's side", "VIRUS on hero's side", "SHORT_CIRCUIT on hero's side", "STUN on hero's side",
				"KNOCK_DOWN on hero's side", "FIRE on enemy", "FREEZE on enemy", "DANCE_FRENZY on enemy", "KNOCK_BACK on enemy" };
			HashSet<string> seen = new HashSet<string>();
			for(int wave = 0; wave < 6 && !seen.IsSupersetOf(expected); wave++)
			{
				if(wave > 0)
				{
					game.Frames(15);
					if(Facades<FlowFacade>.Instance.CurrentLocation == "LeadAwayScreen")
					{
						game.Tap("LeadAwayScreen/RefuseButton");
						game.Frames(15);
					}
					game.Tap("EndOfWave/ReplayButton");
				}
				for(int i = 0; i < GameHarness.FRAME_LIMIT && Facades<FlowFacade>.Instance.CurrentLocation == "HUD"; i++)
				{
					EnginePlayer.SetKey(KeyCode.Space, i > 15 * FRAME_RATE);
					game.Frames(1);
					foreach(Actor actor in UnityEngine.Object.FindObjectsOfType(typeof(Actor)))
					{
						string side = actor is Enemy ? " on enemy" : " on hero's side";
						foreach(ESpecialType type in Enum.GetValues(typeof(ESpecialType)))
						{
							if(HasVisual(actor, type))
							{
								seen.Add(type + side);
							}
						}
						if(actor.animation != null && actor.animation.IsPlaying("fall_over"))
						{
							seen.Add("KNOCK_DOWN" + side);
						}
						else if(actor.transform.position.y > 0.1f)
						{
							seen.Add("KNOCK_BACK" + side);
						}
					}
				}
				EnginePlayer.SetKey(KeyCode.Space, false);
			}
			Assert.Superset(new HashSet<string>(expected), seen);
			Assert.Empty(game.Errors);
		}
	}

	/// <summary>
	/// A Grunt killed and put back in its cache, as its death ends, comes out of it again as new:
	/// alive and at full health.
	/// </summary>
	[Fact]
	public void GruntReusedFromItsCacheIsAliveAgain()
	{
		using(GameHarness game = new GameHarness())
		{
			World(game);
			Actor grunt = Grunt(new Vector3(0, 0, 40));
			game.Frames(2);
			int health = grunt.currentHealth;
			grunt.takeDamage(health);
			// Its death ends so, but outside a level it fails first on the level's statistics.
			PrefabSpawner.Destroy(grunt.gameObject);

			Assert.Same(grunt, Grunt(new Vector3(0, 0, 40)));
			game.Frames(1);
			Assert.False(grunt.IsDead);
			Assert.Equal(health, grunt.currentHealth);
		}
	}

	/// <summary>
	/// A blow reaches as far as its radii in units: primary damage within the primary radius (3),
	/// secondary damage out to the secondary one (5), nothing further (Grunts 2, 4 and 6 ahead).
	/// </summary>
	[Fact]
	public void MeleeHitsByItsRadiiInUnits()
	{
		using(GameHarness game = new GameHarness())
		{
			World(game);
			Actor[] grunts = { Grunt(new Vector3(0, 0, 2)), Grunt(new Vector3(0, 0, 4)), Grunt(new Vector3(0, 0, 6)) };
			game.Frames(2);
			int health = grunts[0].currentHealth;
			MeleeAttack blow = new MeleeAttack() { primaryDamage = 20, secondaryDamage = 10, primaryDamageRadius = 3, secondaryDamageRadius = 5,
				primaryDamageArc = 60, secondaryDamageArc = 60, specialEffects = new SpecialEffect[0] };

			Weapon.FireMeleeAttack(new GameObject("Origin"), blow, new string[] { "Enemy" });
			Assert.Equal(new int[] { 20, 10, 0 }, Array.ConvertAll(grunts, grunt => health - grunt.currentHealth));
		}
	}

	/// <summary>
	/// A push straight down (as from a blast right above) or with no force moves neither the hero
	/// nor a Grunt off to a position that is no number.
	/// </summary>
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void PushWithNoSidewaysForceMovesNobodyAway(bool onHero)
	{
		using(GameHarness game = new GameHarness())
		{
			Actor hero = World(game);
			Actor target = onHero ? hero : Grunt(new Vector3(0, 0, 40));
			game.Frames(2);
			Vector3 position = target.transform.position;
			target.applyForce(Vector3.down, 2, false);
			target.applyForce(Vector3.forward, 0, true);
			Seconds(game, 1);
			Assert.InRange(Vector3.Distance(position, target.transform.position), 0f, 5f);
		}
	}

	/// <summary>
	/// In the first wave, the sidekick asked for again while it fights is the one already
	/// fighting.
	/// </summary>
	[Fact]
	public void AllySpawnedAgainIsTheOneFighting()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Boot();
			StartFirstWave(game);
			GameObject ally = AllyManager.Instance.getAllyInstance();
			Assert.Same(ally, Facades<PlayerDataFacade>.Instance.spawnPlayerAlly());
			Assert.Empty(game.Errors);
		}
	}

	/// <summary>
	/// A shot that splits on collision flies alone from the gun and splits where it hits the
	/// Grunt, whom the split hits again.
	/// </summary>
	[Fact]
	public void ShotSplitsWhereItHits()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Boot();
			Actor grunt = Grunt(new Vector3(0, 0, 10));
			Weapon weapon = Facades<WeaponFacade>.Instance.GetWeapon("Weapon_01").getInstance().GetComponent<Weapon>();
			weapon.transform.position = Vector3.up;
			RangedAttack attack = weapon.generateBaseRangedAttack();
			attack.targetTags = new string[] { "Enemy" };
			attack.aimingAccuracy = 1000f;
			attack.specialEffects = new SpecialEffect[0];
			attack.subProjectileType = ESubProjectileType.SPLIT_ON_COLLISION;
			attack.numberOfSubProjectiles = 1;
			attack.subProjectiles = new RangedAttack[] { attack.GetClone() };
			game.Frames(2);
			grunt.enabled = false;
			int health = grunt.currentHealth;

			Weapon.FireRangedAttack(weapon, attack, grunt.transform, grunt.transform.position);
			Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(Projectile)));
			Seconds(game, 1);
			Assert.Equal(health - 2 * (int)attack.primaryDamage, grunt.currentHealth);
		}
	}

	/// <summary>
	/// Things shown in the menus and the view: a weapon's model stands where it is asked to; the
	/// culling follows the camera as it turns; a thruster flame stays upright above its turning
	/// parent; a vertex colour changed at run time is applied.
	/// </summary>
	[Fact]
	public void ShownThingsFollowWhatChanges()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Boot();
			GameObject model = Facades<WeaponFacade>.Instance.GetWeapon("Weapon_01").getHDInstance(new Vector3(1, 2, 3), Quaternion.Euler(0, 90, 0));
			Assert.Equal(0f, Vector3.Distance(new Vector3(1, 2, 3), model.transform.position), 3);
			Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(0, 90, 0), model.transform.rotation), 3);

			Transform view = Camera.main.transform;
			GameObject box = new GameObject("Box");
			box.transform.position = view.position + view.forward * 10;
			box.AddComponent<MeshRenderer>();
			new GameObject("Culling").AddComponent<frustrumCullView>();
			game.Frames(2);
			Assert.True(box.renderer.enabled);
			view.Rotate(0, 180, 0);
			game.Frames(1);
			Assert.False(box.renderer.enabled);

			Transform body = new GameObject("Body").transform;
			Transform flame = new GameObject("Flame").transform;
			flame.parent = body;
			flame.localPosition = Vector3.up;
			flame.gameObject.AddComponent<AlwaysPointUp>();
			game.Frames(1);
			body.eulerAngles = new Vector3(90, 0, 0);
			game.Frames(1);
			Assert.Equal(0f, Vector3.Distance(body.position + Vector3.up, flame.position), 3);
			Assert.Equal(0f, Vector3.Angle(Vector3.up, flame.up), 3);

			MeshFilter mesh = new GameObject("Painted").AddComponent<MeshFilter>();
			mesh.mesh.vertices = new Vector3[3];
			ChangeVertexColor paint = mesh.gameObject.AddComponent<ChangeVertexColor>();
			game.Frames(1);
			paint.newColor = Color.red;
			paint.forceApply = true;
			game.Frames(1);
			Assert.Equal(Color.red, mesh.mesh.colors[0]);
		}
	}

	/// <summary>
	/// The game booted, then a ground as a level's and the hero made as LevelStarter makes it.
	/// </summary>
	private static Actor World(GameHarness game)
	{
		game.Boot();
		GameObject ground = new GameObject("Ground");
		ground.transform.position = new Vector3(0, -0.5f, 0);
		ground.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
		return Facades<PlayerDataFacade>.Instance.getPlayer(new GameObject("PlayerStart").transform).GetComponent<Actor>();
	}

	private static Actor Grunt(Vector3 position)
	{
		return PrefabSpawner.Spawn(Resources.Load("Enemies/Grunt") as GameObject, position, Quaternion.identity).GetComponent<Actor>();
	}

	private static void Hit(Actor target, ESpecialType type, int damage)
	{
		RangedAttack attack = new RangedAttack();
		attack.primaryDamage = damage;
		attack.specialEffects = new SpecialEffect[] { new SpecialEffect() { specialType = type, decimalChance = 1 } };
		Weapon.rangedAttackHit(true, target.gameObject, attack, Vector3.forward);
	}

	/// <summary>
	/// What the effect changes on its target, as text.
	/// </summary>
	private static string Probe(ESpecialType type, Actor target, int health, float speed, Vector3 position)
	{
		switch(type)
		{
		case ESpecialType.FREEZE:
			return "speed x" + (Speed(target) / speed).ToString("0.##") + ", fire delay +" + target.attackEffects.rangedAttackRateOfFire;
		case ESpecialType.DANCE_FRENZY:
			return "dancing " + target.animation.IsPlaying("gangnam") + ", held " + (target.transform.position == position);
		case ESpecialType.AUTO_TARGETING:
			return "auto fire " + ((PlayerController)target).AutoFire;
		default:
			return "lost " + (health - target.currentHealth);
		}
	}

	private static float Speed(Actor actor)
	{
		NavMeshAgent agent = actor.GetComponent<NavMeshAgent>();
		return agent == null ? 0 : agent.speed;
	}

	/// <summary>
	/// SpecialEffect hangs the effect's visual (or its placeholder) on the target's core.
	/// </summary>
	private static bool HasVisual(Actor target, ESpecialType type)
	{
		return Array.Exists(target.coreTransform.GetComponentsInChildren<Transform>(), t => t.name.Contains(type.ToString()));
	}

	private static int Owned(string item)
	{
		return Facades<ExpendableItemFacade>.Instance.getItems().Find(i => i.GetName() == item).numberOwned;
	}

	private static void Seconds(GameHarness game, float seconds)
	{
		game.Frames(Mathf.RoundToInt(seconds * FRAME_RATE));
	}

	/// <summary>
	/// From the intro menu to the first wave of the first level, by the buttons.
	/// </summary>
	private static void StartFirstWave(GameHarness game)
	{
		game.Until(() => Facades<FlowFacade>.Instance.CurrentLocation == "IntroMenu");
		game.Frames(5);
		game.TapToWaveOne();
		game.Tap("GameplayBonusScreen/NextBonusButton");
		game.ContinueWhenLoaded();
		game.Until(() => PlayerController.Instance != null);
	}
}
