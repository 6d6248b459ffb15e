using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The enemies of the first tier fight back: in a generated endless room they walk, see the hero,
/// stop and shoot it with real bullets, and each kind answers a shot in the back as its AI says.
/// </summary>
public class EnemyTests
{
	[Fact]
	public void FirstTierEnemyWalksUpToHeroStopsAndShootsItShieldFirst()
	{
		// The starter with one "Shield Up" (its upgrade 4), bought as the shop buys it: 3 shield.
		GameObject hero = CombatTests.StartEndlessRoom(0, 5, () => SaveManager.Instance.AddUpgradeForUnit(0, 4));
		EngineLoop.Run(1f);
		Entity heroLife = hero.GetComponent<Entity>();
		int health = heroLife.GetHealth();
		Assert.Equal(3, heroLife.GetShield());

		// A first-tier enemy of the room, walking right, is brought 4 units behind the hero (who
		// holds fire that way) on the same floor.
		GameObject enemy = GameObject.FindGameObjectsWithTag("Enemy").First();
		Assert.Contains(GameManager.Instance.EnemyList, e => enemy.name == e.path.Substring("Enemies/".Length) + "(Clone)");
		enemy.transform.position = hero.transform.position + new Vector3(-4f, 0.2f, 0f);
		float start = enemy.transform.position.x;

		// It walks on toward the hero, stops once the hero is in its rifle's reach and fires a
		// real bullet at it, of the soldier damage (5 at soldier level 0).
		Bullet shot = null;
		for (int i = 0; i < 100 && shot == null; i++)
		{
			EngineLoop.Step(0.02f);
			shot = UnityEngine.Object.FindObjectsOfType<Bullet>().FirstOrDefault(b => b.Source == enemy);
		}
		Assert.NotNull(shot);
		Assert.Equal(hero, shot.Target);
		Assert.Equal(5, shot.Damage);
		float stoppedAt = enemy.transform.position.x;
		Assert.True(stoppedAt > start + 0.2f);

		// The hit takes the hero's 3 shield first and the other 2 from its health; the enemy
		// stands still while it fires.
		for (int i = 0; i < 100 && heroLife.GetHealth() == health; i++)
			EngineLoop.Step(0.02f);
		Assert.Equal(0, heroLife.GetShield());
		Assert.Equal(health - 2, heroLife.GetHealth());
		Assert.Equal(stoppedAt, enemy.transform.position.x);
	}

	/// <summary>
	/// Brings in the enemy at <paramref name="path"/> as RoomBehaviour.teleportEnemy builds a
	/// room's spawn (here under GameStage, with no target told).
	/// </summary>
	static GameObject Spawn(string path, Vector3 position)
	{
		GameObject o = (GameObject)UnityEngine.Object.Instantiate(AssetManager.Instance.Load(path));
		o.GetComponent<Entity>().timeOut = -1;
		o.transform.SetParent(GameObject.Find("GameStage").transform);
		o.transform.position = position;
		o.GetComponent<CollisionControl2D>().AddVelocity(new Vector3(0, -1, 0));
		return o;
	}

	[Fact]
	public void ShotInTheBackOnlyTheCarefulSoldierTurnsAbout()
	{
		// Each first-tier kind walks off ahead of the hero, who shoots it in the back. Not having
		// seen the hero yet, the careful soldier (EnemyAIRunaway) turns about at the hit and takes
		// aim at it; the soldier (EnemyAIWalk) and the swarm leader (EnemyAIChase) walk on.
		foreach (var (path, turns) in new[] { ("Enemies/Soldier", false), ("Enemies/SoldierCareful", true), ("Enemies/SwarmLeader", false) })
		{
			GameObject hero = CombatTests.StartEndlessRoom(1, 5);
			EngineLoop.Run(1f);
			// The west end of the entrance room's floor, facing east along it.
			hero.transform.position = new Vector3(-7f, -2.4f, 0f);
			EngineLoop.Step(0.02f);
			GameObject enemy = Spawn(path, hero.transform.position + new Vector3(2.5f, 0.2f, 0f));
			Entity life = enemy.GetComponent<Entity>();
			EngineLoop.Step(0.02f);
			Assert.False(enemy.GetComponent<SpriteRenderer>().flipX);

			for (int i = 0; i < 100 && life.GetHealth() == life.GetMaxHealth(); i++)
				EngineLoop.Step(0.02f);
			Assert.True(life.GetHealth() < life.GetMaxHealth(), path);
			// The hit runs its course past the AI's damage handler: the sprite flashes.
			Assert.NotNull(enemy.GetComponent<FlashSprite>());
			EngineLoop.Run(0.2f);
			Assert.Equal(turns, enemy.GetComponent<SpriteRenderer>().flipX);
			Assert.Equal(turns ? hero : null, enemy.GetComponent<ShootBase>().GetCurrentTarget());
		}
	}
}
