using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The units' weapons and moves: every unit in SaveManager.CharData is built by
/// GameManager.CreateAlien with the weapon its data names, the starter unit's EddieShoot hurts an
/// enemy in an endless run, the Cov and Goblyn weapons leave their growths and flames (Growth,
/// FlameSpawn), and a held jump fires the jetpack of the hero and its allies (CharControl.DoJumpHold).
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
	internal static string[] LoggedExceptions(Action frames)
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

	/// <summary>
	/// Starts a run with <paramref name="unit"/>, holds one of the room's enemies still in front of
	/// the hero and steps until the weapon has left a <typeparamref name="T"/> in play.
	/// </summary>
	static T FirstLeftBy<T>(int unit, out ShootBase weapon, out Entity target) where T : Component
	{
		GameObject hero = CombatTests.StartEndlessRoom(unit, 5);
		weapon = hero.GetComponent<ShootBase>();
		EngineLoop.Run(1f);
		GameObject enemy = GameObject.FindGameObjectsWithTag("Enemy").First();
		target = enemy.GetComponent<Entity>();
		enemy.transform.position = hero.transform.position + new Vector3(2.5f, 0.2f, 0f);
		enemy.GetComponent<EnemyAIBase>().enabled = false;
		enemy.GetComponent<CollisionControl2D>().setVelocityX(0f);
		T left = null;
		string[] errors = LoggedExceptions(() =>
		{
			for (int i = 0; i < 250 && left == null; i++)
			{
				EngineLoop.Step(0.02f);
				left = UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault();
			}
		});
		Assert.Empty(errors);
		Assert.NotNull(left);
		Assert.Equal(GameObject.Find("GameStage").transform, left.transform.parent);
		return left;
	}

	[Fact]
	public void CovBrickLeavesGrowthThatRisesAndFadesAway()
	{
		GrowPassive growth = FirstLeftBy<GrowPassive>((int)AttachColor.GROW, out ShootBase weapon, out Entity enemy);
		// The brick that hit the enemy grew it (GrowShoot.OnUnitHit).
		Assert.True(enemy.GetHealth() < enemy.GetMaxHealth());
		Assert.Same(weapon, growth.Source);
		// Shown by its delayed call, it is pushed up and falls back under gravity.
		CollisionControl2D body = growth.GetComponent<CollisionControl2D>();
		Assert.True(body.enabled);
		Assert.True(body.GetVelocity().y > 0f);
		Assert.True(body.UseGravity);
		Assert.True(growth.GetComponent<BoxCollider2D>().isTrigger);
		// With the weapon held, the growth brought onto the enemy hurts it once (1 damage), however
		// long it stays there (GrowPassive.OnTriggerEnter2D).
		weapon.enabled = false;
		int health = enemy.GetHealth();
		for (int i = 0; i < 10; i++)
		{
			growth.transform.position = enemy.transform.position;
			EngineLoop.Step(0.02f);
		}
		Assert.Equal(health - 1, enemy.GetHealth());
		// It lasts the weapon's GrowthDuration (1.5 s without upgrades).
		EngineLoop.Run(1.6f);
		Assert.True(growth == null);
	}

	[Fact]
	public void GoblynBounceLeavesFlameThatBurnsOut()
	{
		FlamePassive flame = FirstLeftBy<FlamePassive>((int)AttachColor.GOBLYN, out ShootBase weapon, out _);
		Assert.Same(weapon, flame.Source);
		Assert.True(flame.GetComponent<CollisionControl2D>().UseGravity);
		Assert.True(flame.GetComponent<BoxCollider2D>().isTrigger);
		// It burns for the weapon's FlameDuration (1.5 s without upgrades).
		EngineLoop.Run(1.6f);
		Assert.True(flame == null);
	}

	[Fact]
	public void HeldJumpFiresOneJetTrailOnHeroAndAlly()
	{
		// Seed 5 puts a rescued unit in the run; touching it opens the rescue popup, whose ally
		// choice joins the party (PowerUpScreenHandler.selectPower).
		GameObject hero = CombatTests.StartEndlessRoom(1, 5);
		hero.transform.position = UnityEngine.Object.FindObjectsOfType<PickUpSelection>().Single().transform.position;
		EngineLoop.Run(0.5f);
		string rescue = LocalizableText.getLocalTextAt("power_rescue");
		Enumerable.Range(1, 3).Select(i => GameObject.Find("CanvasTransition/Popup/PowerUpPopup/Selection" + i))
			.First(s => s.transform.Find("Text").GetComponent<Text>().text.StartsWith(rescue)).GetComponent<Button>().onClick.Invoke();
		EngineLoop.Run(0.5f);
		GameObject ally = Assert.Single(hero.GetComponent<CharControl>().CloneList);

		// Held past 0.1 s, the jump lights one jetpack trail on the hero, and through cloneJumpHold
		// one on the ally, drawn behind the characters.
		Input.Press(KeyCode.Space);
		string[] errors = LoggedExceptions(() => EngineLoop.Run(0.3f));
		Assert.Empty(errors);
		ParticleSystem[] trails = new[] { hero, ally }.Select(u => Assert.Single(u.transform.Cast<Transform>(), t => t.name == "PlayerJetTrail").GetComponent<ParticleSystem>()).ToArray();
		Assert.All(trails, t => Assert.True(t.isPlaying));
		Assert.All(trails, t => Assert.Equal(-10, t.GetComponent<Renderer>().sortingOrder));

		// Let go, the trails are left behind with their emission off and are gone a second later.
		Input.Release(KeyCode.Space);
		EngineLoop.Step(0.02f);
		Assert.All(trails, t => Assert.Null(t.transform.parent));
		Assert.All(trails, t => Assert.False(t.emission.enabled));
		EngineLoop.Run(1.1f);
		Assert.All(trails, t => Assert.True(t == null));
	}
}
