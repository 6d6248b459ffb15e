using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The job "bosses" for the boss rush's other four bosses (Drone, Gunship, Hunter, Mech; X-Male is
/// BossTests'): each, loaded from its prefab under Enemies/Bosses, waits hidden in a boss room
/// until BossRoomLock locks the room on the hero's entry and spawns it; its weapons then fire at
/// the hero on the frame loop, and its death (Entity.TakeDamage) leaves BossDeathDrops' coins, a
/// boss kill and a wreck, and the room unlocks. Also: a minion a boss calls in keeps the room
/// locked after the boss's death, the phases switch on each boss's other weapons, and the
/// hunter's phase-3 minion fires the shotgun it is given.
/// </summary>
public class BossRushTests
{
	/// <summary>
	/// The boss scene's pregenerated boss room, away from the generated chain: an arena whose local
	/// frame has the room's centre at (28, 5), the bosses' default RoomCenter; a floor; the boss
	/// loaded from <paramref name="path"/> into the arena; a BossRoomLock over the room holding
	/// it. Returns the room.
	/// </summary>
	static BossRoomLock BuildBossRoom(string path, Vector3 bossAt, out GameObject boss)
	{
		GameObject arena = new GameObject("BossArena");
		arena.transform.SetParent(GameObject.Find("GameStage").transform);
		arena.transform.position = new Vector3(-400f, -400f, 0f);
		GameObject room = new GameObject("BossRoom");
		room.layer = LayerMask.NameToLayer("Rooms");
		room.transform.SetParent(arena.transform);
		room.transform.localPosition = new Vector3(28f, 5f, 0f);
		room.AddComponent<BoxCollider2D>().size = new Vector2(40f, 14f);
		room.AddComponent<RoomBehaviour>().Size = new Vector2(40f, 14f);
		GameObject floor = new GameObject("Floor");
		floor.layer = LayerMask.NameToLayer("Obstacles");
		floor.transform.SetParent(arena.transform);
		floor.transform.localPosition = new Vector3(28f, -1.5f, 0f);
		floor.AddComponent<BoxCollider2D>().size = new Vector2(40f, 1f);
		// A ledge that lifts the hero above the bosses' guns: they aim at its sprite offset, the top
		// edge of its box, which a line of sight from above only grazes.
		GameObject ledge = new GameObject("Ledge");
		ledge.layer = LayerMask.NameToLayer("Obstacles");
		ledge.transform.SetParent(arena.transform);
		ledge.transform.localPosition = new Vector3(31f, 1.5f, 0f);
		ledge.AddComponent<BoxCollider2D>().size = new Vector2(2f, 1f);

		boss = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(path));
		boss.name = path.Substring(path.LastIndexOf('/') + 1);
		boss.transform.SetParent(arena.transform);
		boss.transform.localPosition = bossAt;
		BossRoomLock roomLock = room.AddComponent<BossRoomLock>();
		roomLock.BossUnits.Add(boss);
		return roomLock;
	}

	/// <summary>
	/// An endless run's hero (its own weapon off, its health out of reach) carried into a boss rush
	/// boss room holding the boss from <paramref name="path"/>; runs until the room's lock has
	/// spawned the boss, with no exception logged on the way.
	/// </summary>
	static BossRoomLock EnterBossRoom(string path, Vector3 bossAt, out GameObject boss, out GameObject hero)
	{
		hero = CombatTests.StartEndlessRoom(1, 7);
		GameManager.Instance.Mode = GameMode.BOSSRUSH;
		hero.GetComponent<ShootBase>().enabled = false;
		Entity heroLife = hero.GetComponent<Entity>();
		heroLife.health = 100000;
		heroLife.ResetEntity();

		BossRoomLock roomLock = BuildBossRoom(path, bossAt, out boss);
		GameObject bossLife = GameObject.Find("CanvasUI").transform.Find("BossLife").gameObject;
		string[] errors = UnitWeaponTests.LoggedExceptions(() => EngineLoop.Step(0.02f));
		Assert.True(errors.Length == 0, path + ": " + string.Join("\n", errors));
		// Hidden until the lock spawns it.
		Assert.False(boss.activeSelf);
		Assert.False(bossLife.activeSelf);

		// The hero steps onto the ledge; the lock polls after 3 s, then warning, doors, spawn
		// effect and the boss follow 5.5 s later.
		hero.transform.position = roomLock.transform.position + new Vector3(3f, -2.3f, 0f);
		Camera.main.transform.position = hero.transform.position + new Vector3(0f, 0f, -10f);
		errors = UnitWeaponTests.LoggedExceptions(() => EngineLoop.Run(9.5f));
		Assert.True(errors.Length == 0, path + ": " + string.Join("\n", errors));
		Assert.True(boss.activeSelf, path);
		Assert.True(bossLife.activeSelf, path);
		Assert.Equal(boss.name, bossLife.transform.Find("Window/Name").GetComponent<Text>().text);
		return roomLock;
	}

	[Fact]
	public void EachBossSpawnsOnRoomLockFiresAndDiesIntoUnlock()
	{
		foreach (var (path, bossAt) in new[] {
			("Enemies/Bosses/Drone", new Vector3(36f, 1f, 0f)),
			("Enemies/Bosses/Gunship", new Vector3(36f, 1f, 0f)),
			("Enemies/Bosses/Hunter", new Vector3(24f, 2.5f, 0f)),
			("Enemies/Bosses/Mech", new Vector3(24f, 0.6f, 0f)) })
		{
			BossRoomLock roomLock = EnterBossRoom(path, bossAt, out GameObject boss, out GameObject hero);
			GameObject bossLife = GameObject.Find("CanvasUI").transform.Find("BossLife").gameObject;
			Entity life = boss.GetComponent<Entity>();

			// Five seconds of fight: the boss's weapons fire at the hero.
			bool sawBullet = false;
			string[] errors = UnitWeaponTests.LoggedExceptions(() =>
			{
				for (int i = 0; i < 250; i++)
				{
					EngineLoop.Step(0.02f);
					sawBullet |= UnityEngine.Object.FindObjectsOfType<Bullet>().Any(b => b.Source == boss);
				}
			});
			Assert.True(errors.Length == 0, path + ": " + string.Join("\n", errors));
			Assert.True(sawBullet, path);

			// Death: BossDeathDrops' 5 x (int)(1.5 x CoinSpawnRate) coins beside any enemy's drop,
			// a boss kill, slow motion and a wreck on the Doodads layer.
			int kills = AchievementManager.Instance.GetAchievements()[AchievementManager.ACHIEVEMENT_BOSSES].progress;
			int rate = GameManager.Instance.CoinSpawnRate(boss.transform.position);
			int coinsBefore = UnityEngine.Object.FindObjectsOfType<PickUpCoin>().Sum(c => c.Value);
			int powerUpsBefore = UnityEngine.Object.FindObjectsOfType<PickupPowerup>().Length;
			errors = UnitWeaponTests.LoggedExceptions(() =>
			{
				life.TakeDamage(100000, ShootBase.CreateDummy(hero), hero);
				Assert.True(life.IsDead(), path);
				bool powerUp = UnityEngine.Object.FindObjectsOfType<PickupPowerup>().Length > powerUpsBefore;
				Assert.Equal(5 * (int)(rate * 1.5f) + (powerUp ? 0 : rate), UnityEngine.Object.FindObjectsOfType<PickUpCoin>().Sum(c => c.Value) - coinsBefore);
				Assert.Equal(kills + 1, AchievementManager.Instance.GetAchievements()[AchievementManager.ACHIEVEMENT_BOSSES].progress);
				Assert.Equal(0.5f, Time.timeScale);
				Assert.Equal(LayerMask.NameToLayer("Doodads"), boss.layer);

				// The next poll finds no boss alive and unlocks the room: the boss bar goes.
				EngineLoop.Run(5f);
			});
			Assert.True(errors.Length == 0, path + ": " + string.Join("\n", errors));
			Assert.Empty(roomLock.BossUnits);
			Assert.False(bossLife.activeSelf, path);
			Assert.Equal(1f, Time.timeScale);
			// The wreck stays, its Entity switched off.
			Assert.True(boss != null);
			Assert.False(life.enabled);
		}
	}

	[Fact]
	public void BossMinionKeepsRoomLockedAfterBossDies()
	{
		BossRoomLock roomLock = EnterBossRoom("Enemies/Bosses/Drone", new Vector3(36f, 1f, 0f), out GameObject boss, out GameObject hero);
		GameObject bossLife = GameObject.Find("CanvasUI").transform.Find("BossLife").gameObject;
		Entity life = boss.GetComponent<Entity>();
		DroneBossPhases phases = boss.GetComponent<DroneBossPhases>();

		// Below 13/15 of its health the drone enters phase 2 and, 0.6 s on, calls an alarm laser
		// into the room.
		string[] errors = UnitWeaponTests.LoggedExceptions(() =>
		{
			life.TakeDamage(life.GetMaxHealth() / 5, ShootBase.CreateDummy(hero), hero);
			Assert.Equal(2, phases.Phase);
			EngineLoop.Run(1f);
		});
		Assert.True(errors.Length == 0, string.Join("\n", errors));
		GameObject minion = UnityEngine.Object.FindObjectsOfType<AlarmLaserShoot>().Single().gameObject;
		Assert.Equal(boss.transform.parent, minion.transform.parent);
		Assert.Equal(-1f, minion.GetComponent<Entity>().timeOut);

		// The boss dies, but the room stays locked (the boss bar up) while the minion lives.
		errors = UnitWeaponTests.LoggedExceptions(() =>
		{
			life.TakeDamage(100000, ShootBase.CreateDummy(hero), hero);
			EngineLoop.Run(5f);
		});
		Assert.True(errors.Length == 0, string.Join("\n", errors));
		Assert.Empty(roomLock.BossUnits);
		Assert.True(bossLife.activeSelf);

		// Its death clears the room, and the lock opens.
		minion.GetComponent<Entity>().TakeDamage(1000, ShootBase.CreateDummy(hero), hero);
		EngineLoop.Run(5f);
		Assert.True(minion == null);
		Assert.False(bossLife.activeSelf);
	}

	/// <summary>
	/// Hits that take each boss down through its health thresholds (13/15, 11/15, 8/15, 5/15, 3/15;
	/// the gunship only to its second phase, whose later phases call soldiers in) switch on the
	/// weapons its first phase leaves off, which then fire without exceptions.
	/// </summary>
	[Fact]
	public void PhasesSwitchOnEachBossesOtherWeapons()
	{
		FieldInfo shooter = typeof(Bullet).GetField("_shoot", BindingFlags.NonPublic | BindingFlags.Instance);
		foreach (var (path, bossAt, down, weapons) in new[] {
			("Enemies/Bosses/Drone", new Vector3(36f, 1f, 0f), new[] { 0.8f, 0.7f, 0.5f, 0.3f }, new[] { "DroneBossAllDir" }),
			("Enemies/Bosses/Gunship", new Vector3(36f, 1f, 0f), new[] { 0.8f }, new[] { "GunshipBossHMissiles" }),
			("Enemies/Bosses/Hunter", new Vector3(24f, 2.5f, 0f), new[] { 0.8f, 0.7f, 0.5f, 0.3f }, new[] { "HunterBossSMissiles" }),
			("Enemies/Bosses/Mech", new Vector3(24f, 0.6f, 0f), new[] { 0.8f, 0.7f, 0.5f, 0.3f, 0.15f }, new[] { "MechBossRockets", "MechBossVMissiles" }) })
		{
			EnterBossRoom(path, bossAt, out GameObject boss, out GameObject hero);
			Entity life = boss.GetComponent<Entity>();
			var fired = new System.Collections.Generic.HashSet<string>();
			string[] errors = UnitWeaponTests.LoggedExceptions(() =>
			{
				foreach (float fraction in down)
				{
					life.TakeDamage(life.GetHealth() - (int)(life.GetMaxHealth() * fraction), ShootBase.CreateDummy(hero), hero);
					for (int i = 0; i < 250; i++)
					{
						EngineLoop.Step(0.02f);
						// The boss's bullets with the weapon that shot them (its blasts' dummies have none).
						foreach (Bullet b in UnityEngine.Object.FindObjectsOfType<Bullet>().Where(b => b.Source == boss))
							fired.Add(shooter.GetValue(b)?.GetType().Name);
					}
				}
			});
			Assert.True(errors.Length == 0, path + ": " + string.Join("\n", errors));
			foreach (string weapon in weapons)
				Assert.True(fired.Contains(weapon), path + " " + weapon);
			// The drone's fourth phase switches on its beam, an ObstacleLaser that cycles on its own.
			if (path.EndsWith("Drone"))
				Assert.True(boss.transform.Find("LaserVariable").gameObject.activeSelf && boss.transform.Find("LaserVariable/Beam").localScale.x > 0f);
		}
	}

	[Fact]
	public void HuntersPhaseThreeMinionFiresItsShotgun()
	{
		EnterBossRoom("Enemies/Bosses/Hunter", new Vector3(24f, 2.5f, 0f), out GameObject boss, out GameObject hero);
		Entity life = boss.GetComponent<Entity>();

		// One hit to 7/10 of its health crosses 13/15 and 11/15: phase 3, and 0.6 s later minions
		// with the shotgun (HunterBossPhases.summonHunter), which the hero then stands beside.
		life.TakeDamage(life.GetHealth() - (int)(life.GetMaxHealth() * 0.7f), ShootBase.CreateDummy(hero), hero);
		Assert.Equal(3, boss.GetComponent<HunterBossPhases>().Phase);
		EngineLoop.Run(1f);
		GameObject minion = UnityEngine.Object.FindObjectsOfType<XMaleBossShotgun>().First().gameObject;
		hero.transform.position = minion.transform.position + new Vector3(3f, 0f, 0f);
		Camera.main.transform.position = hero.transform.position + new Vector3(0f, 0f, -10f);

		// Each shot stops the minion's AI, marks the hero's spot and blasts it a second later.
		bool blasted = false;
		string[] errors = UnitWeaponTests.LoggedExceptions(() =>
		{
			for (int i = 0; i < 200; i++)
			{
				EngineLoop.Step(0.02f);
				blasted |= GameObject.Find("EnergyBlastParticle") != null;
			}
		});
		Assert.True(errors.Length == 0, string.Join("\n", errors));
		Assert.True(blasted);
	}
}
