using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The job "bosses": the X-Male boss of its boss scene takes hits through its Entity; the boss bar
/// (BossLifeHandler) follows its health, XMaleBossPhases changes phase at 80%, 60% and a third,
/// and at zero BossDeathDrops leaves coins and a wreck that stays in the room.
/// </summary>
public class BossTests
{
	[Fact]
	public void XMaleBossBarPhasesAndDeath()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "boss-" + Guid.NewGuid().ToString("N")));
		EngineLoop.Reset();
		UnityEngine.Random.InitState(3);
		SaveManager.Instance.SelfDestruct();
		GameManager.Instance.SelfDestruct();
		GameManager.Instance.Mode = GameMode.BOSSRUSH;

		// The boss scene, with the boss bar in its in-game canvas.
		GameObject stage = CombatTests.BuildLevel(false);
		Camera.main.transform.position = new Vector3(28f, 3f, -10f);
		GameObject bossLife = GameObject.Find("CanvasUI/BossLife");
		Transform window = bossLife.transform.Find("Window");
		// The arena: a room (for Entity's in-room check) with a floor.
		GameObject room = new GameObject("Room");
		room.layer = LayerMask.NameToLayer("Rooms");
		room.transform.SetParent(stage.transform);
		room.transform.position = new Vector3(28f, 5f, 0f);
		room.AddComponent<BoxCollider2D>().size = new Vector2(40f, 14f);
		GameObject floor = new GameObject("Floor");
		floor.layer = LayerMask.NameToLayer("Obstacles");
		floor.transform.SetParent(stage.transform);
		floor.transform.position = new Vector3(28f, -1.5f, 0f);
		floor.AddComponent<BoxCollider2D>().size = new Vector2(40f, 1f);

		GameObject boss = new GameObject("X-Male");
		boss.SetActive(false);
		boss.tag = "Enemy";
		boss.layer = LayerMask.NameToLayer("Enemies");
		boss.transform.SetParent(stage.transform);
		boss.transform.position = new Vector3(28f, 0.5f, 0f);
		boss.AddComponent<SpriteRenderer>();
		boss.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 2f);
		boss.AddComponent<CollisionControl2D>().CollisionMask = (1 << LayerMask.NameToLayer("Obstacles")) | (1 << LayerMask.NameToLayer("Destructibles"));
		Entity life = boss.AddComponent<Entity>();
		life.health = 300;
		life.timeOut = -1;
		boss.AddComponent<AnimatorBase>();
		boss.AddComponent<BuffList>();
		boss.AddComponent<BossForceField>();
		boss.AddComponent<XMaleBossAI>();
		boss.AddComponent<XMaleBossSMG>();
		boss.AddComponent<XMaleBossShotgun>();
		boss.AddComponent<XMaleBossMissile>();
		XMaleBossPhases phases = boss.AddComponent<XMaleBossPhases>();
		boss.SetActive(true);
		EngineLoop.Run(0.5f);

		Assert.False(bossLife.activeSelf);
		Assert.Equal(1, phases.Phase);

		// A hit (the game's dummy bullet, as Entity uses for its own damage) shows the bar with the
		// boss's name and its health; the boss's own small bar is removed.
		GameObject hitter = new GameObject("Hitter");
		life.TakeDamage(30, ShootBase.CreateDummy(hitter), hitter);
		EngineLoop.Step(0.02f);
		Assert.True(bossLife.activeSelf);
		Assert.Equal("X-Male", window.Find("Name").GetComponent<Text>().text);
		Assert.Equal(0.9f, window.Find("HP").localScale.x, 3);
		Assert.Null(boss.transform.Find("EntityLife"));
		Assert.Equal(1, phases.Phase);

		// 80% is phase 2; one hit from there to below a third passes phases 3 and 4 at once.
		life.TakeDamage(30, ShootBase.CreateDummy(hitter), hitter);
		Assert.Equal(2, phases.Phase);
		life.TakeDamage(150, ShootBase.CreateDummy(hitter), hitter);
		Assert.Equal(4, phases.Phase);

		// Death: slow motion, the coins of any enemy (CoinSpawnRate) plus the boss's 5 x (int)(1.5
		// x CoinSpawnRate), a kill for the boss achievement, and the wreck stays as a doodad with
		// its Entity switched off.
		int bossKills = AchievementManager.Instance.GetAchievements()[AchievementManager.ACHIEVEMENT_BOSSES].progress;
		int rate = GameManager.Instance.CoinSpawnRate(boss.transform.position);
		life.TakeDamage(1000, ShootBase.CreateDummy(hitter), hitter);
		Assert.True(life.IsDead());
		Assert.Equal(0.5f, Time.timeScale);
		Assert.Equal(rate + 5 * (int)(rate * 1.5f), UnityEngine.Object.FindObjectsOfType<PickUpCoin>().Sum(c => c.Value));
		Assert.Equal(bossKills + 1, AchievementManager.Instance.GetAchievements()[AchievementManager.ACHIEVEMENT_BOSSES].progress);
		Assert.Equal(LayerMask.NameToLayer("Doodads"), boss.layer);
		Assert.False(phases.enabled);
		EngineLoop.Run(3f);
		Assert.True(boss != null);
		Assert.False(life.enabled);
	}
}
