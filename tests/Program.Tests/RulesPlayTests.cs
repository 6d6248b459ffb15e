using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules of play that the run's jobs rest on: damage and regeneration (Entity), the party of
/// rescued allies (CharControl), checkpoints and continues, coins (GameManager.SpawnCoins,
/// PickUpCoin, CoinMagnet) and power-up pickups (PickupPowerup).
/// </summary>
public class RulesPlayTests
{
	/// <summary>A program start with its own player prefs and no game singletons left over.</summary>
	static void FreshStart(int seed)
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "rulesplay-" + Guid.NewGuid().ToString("N")));
		EngineLoop.Reset();
		UnityEngine.Random.InitState(seed);
		SaveManager.Instance.SelfDestruct();
		GameManager.Instance.SelfDestruct();
	}

	/// <summary>A rescued ally joins the hero's party as PowerUpScreenHandler.selectPower does it.</summary>
	static GameObject AddAlly(GameObject owner, int index)
	{
		GameObject ally = GameManager.Instance.CreateAlien(index);
		GOMacros.SetVisible(ally, true);
		ally.SetActive(true);
		ally.transform.SetParent(GameObject.Find("GameStage").transform);
		ally.transform.position = owner.transform.position;
		ally.GetComponent<CharControl>().ReceivePlayerInput = false;
		ally.GetComponent<PlayerControl>().TouchInput = false;
		ally.GetComponent<CharControl>().CloneNumber = 0;
		owner.GetComponent<CharControl>().CloneAdd(ally);
		ally.GetComponent<Entity>().ResetEntity();
		return ally;
	}

	/// <summary>A hit as the game's own hazards deal it (ObstacleDamage): a dummy bullet from the source.</summary>
	static void Hit(Entity target, int damage, GameObject source)
	{
		target.TakeDamage(damage, ShootBase.CreateDummy(source), source);
	}

	[Fact]
	public void ShieldTakesHitsFirstAndRegenRefillsItBeforeHealth()
	{
		FreshStart(3);
		// A level scene and a room to stand in.
		GameObject stage = CombatTests.BuildLevel(false);
		GameObject room = new GameObject("Room");
		room.layer = LayerMask.NameToLayer("Rooms");
		room.AddComponent<BoxCollider2D>().size = new Vector2(40f, 40f);

		GameObject unit = new GameObject("Guard");
		unit.SetActive(false);
		unit.transform.SetParent(stage.transform);
		unit.AddComponent<SpriteRenderer>();
		unit.AddComponent<BoxCollider2D>();
		unit.AddComponent<CollisionControl2D>();
		Entity life = unit.AddComponent<Entity>();
		life.health = 20;
		life.shield = 10;
		life.shield_regen = 4;
		life.health_regen = 3;
		life.timeOut = -1;
		unit.SetActive(true);
		EngineLoop.Step(0.02f);
		int shieldHits = 0, healthHits = 0;
		life.EntityOnShieldDamage += b => shieldHits++;
		life.EntityOnHealthDamage += b => healthHits++;

		// A hit the shield holds leaves health alone; the overflow of the next goes into health.
		Hit(life, 6, stage);
		Assert.Equal((4, 20), (life.GetShield(), life.GetHealth()));
		Assert.Equal((1, 0), (shieldHits, healthHits));
		Hit(life, 12, stage);
		Assert.Equal((0, 12), (life.GetShield(), life.GetHealth()));
		Assert.Equal((1, 1), (shieldHits, healthHits));

		// Once a second the shield regains 4 up to full, and health only on ticks after that.
		int prevShield = life.GetShield(), prevHealth = life.GetHealth();
		for (int i = 0; i < 8 * 50; i++)
		{
			EngineLoop.Step(0.02f);
			if (life.GetHealth() != prevHealth)
				Assert.Equal(life.GetMaxShield(), prevShield);
			Assert.True(life.GetShield() - prevShield <= 4 && life.GetHealth() - prevHealth <= 3);
			prevShield = life.GetShield();
			prevHealth = life.GetHealth();
		}
		Assert.Equal((10, 20), (life.GetShield(), life.GetHealth()));

		// A hit past health kills once, with a death event that carries no bullet.
		int deaths = 0;
		life.EntityOnDeath += b => { deaths++; Assert.Null(b); };
		Hit(life, 40, stage);
		Hit(life, 5, stage);
		Assert.True(life.IsDead());
		Assert.Equal(1, deaths);
	}

	[Fact]
	public void LeaderDeathHandsControlToTheFirstAlly()
	{
		GameObject hero = CombatTests.StartEndlessRoom(1, 5);
		GameObject first = AddAlly(hero, 0);
		GameObject second = AddAlly(hero, 4);
		EngineLoop.Run(0.2f);
		Assert.Equal(new[] { first, second }, hero.GetComponent<CharControl>().CloneList);

		Hit(hero.GetComponent<Entity>(), 1000, hero);
		Assert.True(hero.GetComponent<Entity>().IsDead());

		// The first ally leads now, with the second following it; the camera follows the new leader.
		CharControl lead = first.GetComponent<CharControl>();
		Assert.True(lead.ReceivePlayerInput);
		Assert.Null(lead.CloneParent);
		Assert.Equal(-1, lead.CloneNumber);
		Assert.Equal(new[] { second }, lead.CloneList);
		Assert.Equal(first, second.GetComponent<CharControl>().CloneParent);
		Assert.Equal(1, second.GetComponent<CharControl>().CloneNumber);
		Assert.Equal(first, Camera.main.GetComponent<CameraTarget>().TargetObject);

		// The run goes on: the dead leader is removed and no continue is offered.
		EngineLoop.Run(3f);
		Assert.True(hero == null);
		Assert.Null(GameObject.Find("PopupContinue(Clone)"));
		Assert.Equal(2, GameObject.FindGameObjectsWithTag("Player").Length);
	}

	[Fact]
	public void CheckpointIsWhereTheContinuedHeroComesBack()
	{
		GameObject hero = CombatTests.StartEndlessRoom(1, 5);
		Vector3 entrance = GameManager.Instance.LastCheckpoint;
		Assert.Equal(GameObject.Find("Entrance").transform.position, entrance);

		// A checkpoint in the room is taken once, when the hero reaches it.
		GameObject room = GameObject.Find("GameStage/ROOM_1");
		GameObject point = new GameObject("Checkpoint");
		point.transform.SetParent(room.transform, false);
		point.AddComponent<SpriteRenderer>();
		point.AddComponent<PickUpCheckpoint>();
		EngineLoop.Step(0.02f);
		Assert.Equal(entrance, GameManager.Instance.LastCheckpoint);
		hero.transform.position = point.transform.position;
		EngineLoop.Run(0.1f);
		Assert.Equal(point.transform.position, GameManager.Instance.LastCheckpoint);
		Assert.Equal(new Vector3(2f, 2f, 2f), point.transform.localScale);

		// After the last hero's death, a continue (GameOverHandler.OnContinue) brings a fresh starter
		// back at the checkpoint with full health.
		Hit(hero.GetComponent<Entity>(), 1000, hero);
		GameManager.Instance.ContinueAlien();
		GameObject back = Assert.Single(GameObject.FindGameObjectsWithTag("Player"));
		Assert.NotEqual(hero, back);
		Assert.Equal(point.transform.position, back.transform.position);
		Assert.Equal(new[] { 1 }, GameManager.Instance.AlienIndices());
		EngineLoop.Run(0.1f);
		Entity life = back.GetComponent<Entity>();
		Assert.False(life.IsDead());
		Assert.Equal(life.GetMaxHealth(), life.GetHealth());
		Assert.Equal(back, Camera.main.GetComponent<CameraTarget>().TargetObject);
	}

	[Fact]
	public void DroppedCoinsSplitTheirValueCountOnceAndExpire()
	{
		GameObject hero = CombatTests.StartEndlessRoom(1, 5);
		Vector3 far = hero.transform.position + new Vector3(0f, 40f, 0f);

		// 23 over at most 5 coins: three worth 5 and two worth 4; 1 over 2 coins: one coin worth 1.
		GameManager.Instance.SpawnCoins(23, 5, far);
		PickUpCoin[] coins = UnityEngine.Object.FindObjectsOfType<PickUpCoin>();
		Assert.Equal(new[] { 4, 4, 5, 5, 5 }, coins.Select(c => c.Value).OrderBy(v => v));
		Assert.All(coins, c => Assert.True(c.Temporary));

		GameManager.Instance.SpawnCoins(1, 2, hero.transform.position);
		PickUpCoin near = UnityEngine.Object.FindObjectsOfType<PickUpCoin>().Single(c => !coins.Contains(c));
		Assert.Equal(1, near.Value);

		// A coin is worth nothing until it has settled (0.5 s), then counts once.
		int score = GameManager.Instance.GetCurrentScore();
		EngineLoop.Run(0.3f);
		near.transform.position = hero.transform.position;
		EngineLoop.Step(0.02f);
		Assert.True(near != null);
		Assert.Equal(score, GameManager.Instance.GetCurrentScore());
		for (int i = 0; i < 50 && near != null; i++)
		{
			LeanTween.cancel(near.gameObject);
			near.transform.position = hero.transform.position;
			EngineLoop.Step(0.02f);
		}
		Assert.True(near == null);
		Assert.Equal(score + 1, GameManager.Instance.GetCurrentScore());

		// Coins left lying flash after 7 s and are gone 1 s later.
		EngineLoop.Run(6.5f);
		Assert.All(coins, c => Assert.True(c != null && c.GetComponent<FlashSprite>() != null));
		EngineLoop.Run(1.3f);
		Assert.All(coins, c => Assert.True(c == null));
		Assert.Equal(score + 1, GameManager.Instance.GetCurrentScore());
	}

	[Fact]
	public void CoinMagnetPullsSettledCoinsToTheHero()
	{
		GameObject hero = CombatTests.StartEndlessRoom(1, 5);
		// The rescue popup's magnet choice (PowerUpScreenHandler.selectPower) adds a CoinMagnet of
		// radius 5.
		hero.AddComponent<CoinMagnet>();
		Vector3 spot = hero.transform.position;
		GameManager.Instance.SpawnCoins(6, 3, spot + new Vector3(0f, 4f, 0f));
		PickUpCoin[] coins = UnityEngine.Object.FindObjectsOfType<PickUpCoin>();
		int score = GameManager.Instance.GetCurrentScore();

		for (int i = 0; i < 150 && coins.Any(c => c != null); i++)
		{
			hero.transform.position = spot;
			EngineLoop.Step(0.02f);
		}
		Assert.All(coins, c => Assert.True(c == null));
		Assert.Equal(score + 6, GameManager.Instance.GetCurrentScore());
	}

	[Fact]
	public void RegenPowerUpHealsThePartyAndRapidFireArmsTheLeaderOnly()
	{
		GameObject hero = CombatTests.StartEndlessRoom(1, 5);
		GameObject ally = AddAlly(hero, 0);
		EngineLoop.Run(0.2f);
		Entity heroLife = hero.GetComponent<Entity>(), allyLife = ally.GetComponent<Entity>();

		// Power-ups as an enemy's death drops them, each rolling its kind; the icon names it.
		PickupPowerup Drop(string icon)
		{
			for (int tries = 0; tries < 40; tries++)
			{
				GameObject o = (GameObject)UnityEngine.Object.Instantiate(AssetManager.Instance.Load("PowerUp"));
				o.transform.SetParent(GameObject.Find("GameStage").transform);
				o.transform.position = hero.transform.position + new Vector3(0f, 30f, 0f);
				EngineLoop.Step(0.02f);
				if (o.transform.Find("Icon").GetComponent<SpriteRenderer>().sprite.name == icon)
					return o.GetComponent<PickupPowerup>();
				UnityEngine.Object.DestroyImmediate(o);
			}
			throw new Exception("no " + icon + " rolled");
		}
		void Take(PickupPowerup p)
		{
			for (int i = 0; i < 60 && p != null; i++)
			{
				LeanTween.cancel(p.gameObject);
				p.transform.position = hero.transform.position;
				EngineLoop.Step(0.02f);
			}
			Assert.True(p == null);
		}

		Hit(heroLife, 6, hero);
		Hit(allyLife, 6, hero);
		Assert.True(heroLife.GetHealth() < heroLife.GetMaxHealth() && allyLife.GetHealth() < allyLife.GetMaxHealth());
		int mods = AchievementManager.Instance.GetAchievements()[AchievementManager.ACHIEVEMENT_MODS].progress;
		Take(Drop("asset_regen"));
		// For its half second the HUD's power list shows the leader's regen, with its icon and text.
		EngineLoop.Step(0.02f);
		Transform entry = GameObject.Find("CanvasUI/Power List").transform.GetChild(1);
		Assert.Equal(("asset_regen", "100"), (entry.Find("Icon").GetComponent<Image>().sprite.name, entry.Find("Ammo/Text").GetComponent<Text>().text));
		EngineLoop.Run(0.6f);
		Assert.Equal(heroLife.GetMaxHealth(), heroLife.GetHealth());
		Assert.Equal(allyLife.GetMaxHealth(), allyLife.GetHealth());

		Take(Drop("asset_rapid"));
		Assert.NotNull(hero.GetComponent<RapidFireBuff>());
		Assert.Null(ally.GetComponent<RapidFireBuff>());
		Assert.Equal(mods + 2, AchievementManager.Instance.GetAchievements()[AchievementManager.ACHIEVEMENT_MODS].progress);
	}

	[Fact]
	public void AlliesTakeTheLeadersFacingWhenItMeetsAWall()
	{
		GameObject hero = CombatTests.StartEndlessRoom(1, 5);
		GameObject ally = AddAlly(hero, 0);
		EngineLoop.Run(0.2f);
		CharControl lead = hero.GetComponent<CharControl>();
		SpriteRenderer allySprite = ally.GetComponent<CharControl>().AlienRig.SprRenderer;
		lead.AlienRig.SprRenderer.flipX = true;
		allySprite.flipX = false;

		// A wall met in the air while standing still (CollisionControl2D's CCWallJump): the allies
		// copy the leader's facing 0.1 s later.
		lead.CCWallJump(null);
		EngineLoop.Run(0.2f);
		Assert.True(allySprite.flipX);
	}

	[Fact]
	public void RunEndBanksTheScoreOnceOutsideTheTutorial()
	{
		GameObject hero = CombatTests.StartEndlessRoom(1, 5);
		GameManager gm = GameManager.Instance;
		SaveManager save = SaveManager.Instance;

		// The run's coins (GameManager.AddScore, as PickUpCoin calls it) are banked when it ends
		// (OnGameOver, as the game-over popup calls it), with the last and best score and level.
		gm.AddScore(37);
		gm.OnGameOver();
		Assert.Equal(37, save.GetCoins());
		Assert.Equal((37, 1), (save.GetLastScore(), save.GetLastLvl()));
		Assert.Equal((37, 1), (save.GetHighScoreEndless(), save.GetHighLvlEndless()));
		Assert.Equal(0, gm.GetCurrentScore());
		Assert.Empty(gm.AlienIndices());
		EngineLoop.Step(0.02f);
		Assert.True(hero == null);

		// A deeper run with fewer coins still replaces the best pair; an empty run changes nothing.
		gm.CurrentLevel = 3;
		gm.AddScore(20);
		gm.OnGameOver();
		gm.OnGameOver();
		Assert.Equal(57, save.GetCoins());
		Assert.Equal((20, 3), (save.GetLastScore(), save.GetLastLvl()));
		Assert.Equal((20, 3), (save.GetHighScoreEndless(), save.GetHighLvlEndless()));

		// The tutorial's coins are not banked.
		UnityEngine.SceneManagement.SceneManager.LoadScene("Tutorial");
		EngineLoop.Step(0.02f);
		CombatTests.BuildLevel(false);
		gm.AddScore(15);
		gm.OnGameOver();
		Assert.Equal(57, save.GetCoins());
		Assert.Equal(0, gm.GetCurrentScore());
	}
}
