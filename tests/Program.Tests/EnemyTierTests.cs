using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The higher enemy tiers that GameManager's level settings bring into endless runs past the first
/// levels: each fights the hero in a generated room without an error and can be killed.
/// </summary>
public class EnemyTierTests
{
	/// <summary>
	/// Brings the enemy at <paramref name="path"/> into the hero's room as
	/// RoomBehaviour.teleportEnemy does, told the room's player as its target.
	/// </summary>
	static GameObject SpawnInHeroRoom(string path, GameObject hero, Vector3 offset)
	{
		Collider2D room = Physics2D.OverlapPoint(hero.transform.position, 1 << LayerMask.NameToLayer("Rooms"));
		GameObject o = (GameObject)UnityEngine.Object.Instantiate(AssetManager.Instance.Load(path));
		o.GetComponent<Entity>().timeOut = -1;
		o.transform.SetParent(room.transform);
		o.transform.position = hero.transform.position + offset;
		o.GetComponent<CollisionControl2D>().AddVelocity(new Vector3(0, -1, 0));
		o.GetComponent<EnemyAIBase>().SetCurrentTarget(hero);
		return o;
	}

	[Fact]
	public void HigherTiersFightTheHeroAndCanBeKilled()
	{
		foreach (string path in new[] { "Enemies/SoldierHunter", "Enemies/Tank", "Enemies/ScoutHelicopter",
			"Enemies/Helicopter", "Enemies/ShieldSpec", "Enemies/SwordSpec" })
		{
			// An endless run started at level 12 as the skip-stage popup starts it: the level
			// settings stepped up to there list every higher tier. The menu has set up the ad
			// services (UISceneHandler.initAds), which the continue offer asks once the hero falls.
			GameObject hero = CombatTests.StartEndlessRoom(0, 6, () =>
			{
				AdHandlerFuse.Instance.Initialize();
				AdHandlerUnityAds.Instance.Initialize();
				GameManager.Instance.SkippedLevels = 12;
			});
			Assert.Equal(12, GameManager.Instance.CurrentLevel);
			Assert.Contains(GameManager.Instance.EnemyList, e => e.path == path);

			GameObject enemy = null;
			Entity life = null;
			bool shotAtHero = false;
			string[] errors = UnitWeaponTests.LoggedExceptions(() =>
			{
				// The room's own spawns come in; then the enemy joins beside the hero and fights.
				EngineLoop.Run(1f);
				enemy = SpawnInHeroRoom(path, hero, new Vector3(-3f, 0.2f, 0f));
				life = enemy.GetComponent<Entity>();
				for (int i = 0; i < 100; i++)
				{
					EngineLoop.Step(0.02f);
					shotAtHero |= UnityEngine.Object.FindObjectsOfType<Bullet>().Any(b => b.Source == enemy && b.Target == hero);
				}
				Assert.False(life.IsDead(), path);
				if (path == "Enemies/ScoutHelicopter")
				{
					// Set off by the hero's shots, the scout counts 5 s down and calls its room's
					// spawns, after which the room lists soldiers in place of scouts.
					for (int i = 0; i < 300 && GameManager.Instance.EnemyList.Any(e => e.path.Contains("Scout")); i++)
						EngineLoop.Step(0.02f);
					Assert.DoesNotContain(GameManager.Instance.EnemyList, e => e.path.Contains("Scout"));
					Assert.Contains(GameManager.Instance.EnemyList, e => e.path == "Enemies/Soldier");
				}

				GameObject hitter = new GameObject("Hitter");
				life.TakeDamage(1000, ShootBase.CreateDummy(hitter), hitter);
				Assert.True(life.IsDead(), path);
				Assert.False(enemy.GetComponent<EnemyAIBase>().enabled, path);
				EngineLoop.Run(1f);
			});
			Assert.True(errors.Length == 0, path + ": " + string.Join("\n", errors));
			Assert.True(shotAtHero == (path != "Enemies/ScoutHelicopter"), path);
			// Removed from the room 0.85 s after death.
			Assert.True(enemy == null, path);
		}
	}
}
