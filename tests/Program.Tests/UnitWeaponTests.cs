using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The units' weapons: every unit in SaveManager.CharData is built by GameManager.CreateAlien with
/// the weapon its data names, and the starter unit's EddieShoot hurts an enemy in an endless run.
/// </summary>
public class UnitWeaponTests
{
	/// <summary>A program start with its own player prefs and no game singletons left over.</summary>
	static void FreshStart(string name)
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N")));
		EngineLoop.Reset();
		UnityEngine.Random.InitState(7);
		SaveManager.Instance.SelfDestruct();
		GameManager.Instance.SelfDestruct();
	}

	/// <summary>Runs the frames and returns the exceptions the engine logged meanwhile.</summary>
	static string[] LoggedExceptions(Action frames)
	{
		TextWriter original = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try { frames(); }
		finally { Console.SetOut(original); }
		// Each logged exception with the first lines of its stack.
		string[] lines = log.ToString().Split('\n');
		return lines.Select((l, n) => (l, n)).Where(x => x.l.StartsWith("Exception: "))
			.Select(x => string.Join("\n", lines.Skip(x.n).Take(4))).ToArray();
	}

	[Fact]
	public void EveryUnitIsBuiltWithTheWeaponItsDataNames()
	{
		FreshStart("weapons-all");
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<CameraTarget>();
		camera.AddComponent<AudioManager>();
		GameObject stage = new GameObject("GameStage");
		// A unit outside every room dies at once (Entity.Update).
		GameObject room = new GameObject("Room");
		room.layer = LayerMask.NameToLayer("Rooms");
		room.AddComponent<BoxCollider2D>().size = new Vector2(40f, 40f);
		EngineLoop.Step(0.02f);

		var data = SaveManager.Instance.CharData;
		Assert.Equal(15, data.Count);
		for (int i = 0; i < data.Count; i++)
		{
			GameObject unit = null;
			string[] errors = LoggedExceptions(() =>
			{
				// As a rescued ally joins the run (PowerUpScreenHandler.selectPower).
				unit = GameManager.Instance.CreateAlien(i);
				unit.SetVisible(true);
				unit.SetActive(true);
				unit.transform.SetParent(stage.transform);
				unit.GetComponent<Entity>().ResetEntity();
				EngineLoop.Run(0.2f);
			});
			Assert.True(errors.Length == 0, "unit " + i + ": " + string.Join("\n", errors));
			ShootBase weapon = Assert.Single(unit.GetComponents<ShootBase>());
			Assert.Equal(data[i].components[0], weapon.GetType().Name);
			// Start ran: the weapon hung its cooldown bar under the unit.
			Assert.NotNull(unit.transform.Find("CooldownBar"));
			UnityEngine.Object.Destroy(unit);
		}
	}

	[Fact]
	public void StarterUnitShootsAndHurtsFirstTierEnemy()
	{
		// Two levels of the unit's "Damage Up" (upgrade 3), bought as the shop buys them.
		GameObject hero = CombatTests.StartEndlessRoom(0, 5, () =>
		{
			SaveManager.Instance.AddUpgradeForUnit(0, 3);
			SaveManager.Instance.AddUpgradeForUnit(0, 3);
		});
		Assert.IsType<EddieShoot>(hero.GetComponent<ShootBase>());

		// Once the room's first enemies are in, one of them is brought in front of the hero.
		EngineLoop.Run(1f);
		GameObject enemy = GameObject.FindGameObjectsWithTag("Enemy").First();
		Entity life = enemy.GetComponent<Entity>();
		int full = life.GetHealth() + life.GetShield();
		enemy.transform.position = hero.transform.position + new Vector3(2.5f, 0.2f, 0f);

		bool sawBullet = false;
		string[] errors = LoggedExceptions(() =>
		{
			for (int i = 0; i < 150 && life.GetHealth() + life.GetShield() == full; i++)
			{
				EngineLoop.Step(0.02f);
				sawBullet |= UnityEngine.Object.FindObjectsOfType<Bullet>().Any(b => b.Source == hero && b.GetComponent<BoxCollider2D>().enabled);
			}
		});
		Assert.Empty(errors);
		Assert.True(sawBullet);
		// One bolt: the blaster's 3 damage plus 2 per level.
		Assert.Equal(full - 7, life.GetHealth() + life.GetShield());
	}
}
