using System;
using System.IO;
using System.Linq;
using Rewired.Integration.UnityUI;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Rules of the save, purchase and mode managers that the jobs rest on: modes bought for coins or
/// earned in the story (GamesModesHandler, GameEventManager, SaveManager), the rewarded coin boost
/// that lasts three runs (DailyBoostHandler, DailyManager, GameManager.CoinSpawnRate), bundles that
/// grant once whether bought or restored (PopupShopHandler, IAPManager, IAPActions), the wheel's
/// unit ticket (DailyManager, SkipStageHandler), timed buffs and stat picks (BuffBase, BuffList,
/// PowerUpScreenHandler).
/// </summary>
public class RulesSaveTests
{
	const float Frame = 1f / 60f;

	[Fact]
	public void ModesAreBoughtOnlyWithEnoughCoins()
	{
		Menu("modes-buy");
		GamesModesHandler modes = ModeScreen();
		Assert.Equal((true, true, false), (Locked(modes, 1), Locked(modes, 3), Locked(modes, 2)));

		// Too few coins: confirming opens the coin shop and charges nothing.
		SaveManager.Instance.AddCoins(4999);
		modes.DoCheckEndlessUnlock();
		Confirm();
		Assert.NotNull(GameObject.Find("CanvasTransition/PopupShop"));
		Assert.False(SaveManager.Instance.GetEndlessUnlocked());
		Assert.Equal(4999, SaveManager.Instance.GetCoins());

		SaveManager.Instance.AddCoins(1);
		modes.DoCheckEndlessUnlock();
		Confirm();
		Assert.True(SaveManager.Instance.GetEndlessUnlocked());
		Assert.Equal(0, SaveManager.Instance.GetCoins());
		Assert.Equal(GameMode.ENDLESS, GameManager.Instance.Mode);
		Assert.Equal("CharacterSelect", SceneAfterTransition());

		// Boss rush costs 12000 the same way.
		Menu(null);
		modes = ModeScreen();
		Assert.False(Locked(modes, 1));
		SaveManager.Instance.AddCoins(12000);
		modes.DoCheckBossRushUnlock();
		Confirm();
		Assert.True(SaveManager.Instance.GetBossRushUnlocked());
		Assert.Equal(0, SaveManager.Instance.GetCoins());
		Assert.Equal(GameMode.BOSSRUSH, GameManager.Instance.Mode);
	}

	[Fact]
	public void StoryProgressOpensEndlessAndBossRushForFree()
	{
		Menu("modes-earn");
		// Stars on level 1-3 (as PostStoryHandler stores them) open endless, and it stays open.
		SagaMapManager.SectorData sector = SagaMapManager.Instance.Sectors[0];
		SagaMapManager.LevelData level = sector.levels[2];
		level.stars = 1;
		sector.levels[2] = level;
		SagaMapManager.Instance.Sectors[0] = sector;
		SagaMapManager.Instance.SaveSectors();
		Restart();
		Menu(null);
		GamesModesHandler modes = ModeScreen();
		Assert.False(Locked(modes, 1));
		SagaMapManager.Instance.ResetSectors();
		Assert.True(SaveManager.Instance.GetEndlessUnlocked());
		modes.DoCheckEndlessUnlock();
		Assert.Equal("CharacterSelect", SceneAfterTransition());
		Assert.Equal(GameMode.ENDLESS, GameManager.Instance.Mode);

		// The level after 5-11 (GameManager.OnSceneEnd hands on sector 6) ends the story: boss rush opens.
		Menu(null);
		int nextMap = 0;
		GameEventManager.Instance.EndCampaignLevel(6, () => nextMap++);
		Assert.Equal(0, nextMap);
		Assert.True(SaveManager.Instance.GetBossRushUnlocked());
		Assert.True(SagaMapManager.Instance.TriggerEpilogue);
		modes = ModeScreen();
		Assert.False(Locked(modes, 3));
		Assert.Equal(0, SaveManager.Instance.GetCoins());
	}

	[Fact]
	public void RewardedBoostDoublesCoinDropsForThreeRuns()
	{
		Menu("boost");
		new GameObject("GameStage");
		GameManager gm = GameManager.Instance;
		gm.Mode = GameMode.CAMPAIGN;
		gm.CurrentSector = 3;
		Assert.Equal(4, gm.CoinSpawnRate(Vector3.zero));

		// A skipped ad gives no boost; a finished one does.
		DailyBoostHandler boost = BoostButton();
		Advertisement.MakeReady(AppAdsSettings.RewardedZoneIdUnity, ShowResult.Skipped);
		EngineLoop.Run(3.5f);
		boost.DoActivateBoost();
		EngineLoop.Run(0.5f);
		Assert.Equal(4, gm.CoinSpawnRate(Vector3.zero));

		Advertisement.MakeReady(AppAdsSettings.RewardedZoneIdUnity, ShowResult.Finished);
		EngineLoop.Run(6f);
		boost.DoActivateBoost();
		EngineLoop.Run(0.5f);
		Assert.Equal(8, gm.CoinSpawnRate(Vector3.zero));
		Assert.Equal(3, DailyManager.Instance.GetRemainingGameBoosts());

		// Each run's end (GameManager.EndScores) uses one; after the third, drops are normal again.
		for (int run = 0; run < 3; run++)
		{
			Assert.Equal(8, gm.CoinSpawnRate(Vector3.zero));
			gm.SetCurrentScore(10);
			gm.EndScores();
		}
		Assert.Equal(4, gm.CoinSpawnRate(Vector3.zero));
		Assert.Equal(30, SaveManager.Instance.GetCoins());
	}

	[Fact]
	public void BundlesGrantOnceWhetherBoughtOrRestored()
	{
		UISceneHandler ui = Menu("bundles");
		ui.BuyCoins();
		EngineLoop.Step(Frame);
		PopupShopHandler shop = GameObject.Find("CanvasTransition/PopupShop").GetComponent<PopupShopHandler>();

		UnityPurchasing.SucceedNextPurchase();
		shop.OnBuyBundle3();
		EngineLoop.Run(0.5f);
		Assert.Equal(50000, SaveManager.Instance.GetCoins());
		Assert.True(SaveManager.Instance.GetStoryPurchased());
		for (int unit = 0; unit <= 5; unit++)
		{
			Assert.True(SaveManager.Instance.GetUnitUnlocked(unit));
			Assert.All(Enumerable.Range(0, 7), up => Assert.Equal(5, SaveManager.Instance.GetUpgradeForUnit(unit, up)));
		}

		// The store hands the bought bundle back on a restore (IAPUnity.ProcessPurchase): nothing more.
		Assert.False(IAPManager.Instance.RestoreProductAction(IAPManager.Bundle3));
		Assert.Equal(50000, SaveManager.Instance.GetCoins());

		// On a new device the restored season bundle grants its units and coins once.
		Menu("bundles-restore");
		Assert.True(IAPManager.Instance.RestoreProductAction(IAPManager.Bundle4));
		Assert.False(IAPManager.Instance.RestoreProductAction(IAPManager.Bundle4));
		Assert.Equal(50000, SaveManager.Instance.GetCoins());
		Assert.True(SaveManager.Instance.GetStoryPurchased());
		Assert.All(Enumerable.Range(0, 12), unit => Assert.True(SaveManager.Instance.GetUnitUnlocked(unit)));
		Assert.Equal(5, SaveManager.Instance.GetUpgradeForUnit(5, 6));
		Assert.Equal(0, SaveManager.Instance.GetUpgradeForUnit(6, 0));
	}

	[Fact]
	public void WheelTicketIsUsedByTheRunOfItsLockedUnit()
	{
		Menu("ticket");
		// The wheel's unit slot (RoulleteAnimator hands on a locked unit) and its coin form.
		DailyManager.Instance.RouletteReward(0, 3);
		DailyManager.Instance.RouletteReward(0, -1);
		Assert.Equal(1, SaveManager.Instance.GetTicketsAlien(3));
		Assert.Equal(1500, SaveManager.Instance.GetCoins());
		Assert.False(SaveManager.Instance.GetUnitUnlocked(3));

		// The run started with it uses the ticket, and only that one.
		GameManager.Instance.SetStarter(3);
		SkipStageHandler skip = SkipPopup();
		skip.OnStartGame();
		Assert.Equal(0, SaveManager.Instance.GetTicketsAlien(3));
		Assert.Equal(1500, SaveManager.Instance.GetCoins());
		Assert.Equal("RandomMission", SceneAfterTransition());
		Assert.False(SaveManager.Instance.GetUnitUnlocked(3));
	}

	[Fact]
	public void TimedBuffsStackAndRunOutWhileOpenEndedOnesStay()
	{
		Menu("buffs");
		GameObject unit = new GameObject("Unit");
		BuffList list = unit.AddComponent<BuffList>();
		EngineLoop.Step(Frame);

		// As AbsorbEnergy does on each hit taken: -0.5 cooldown for 2 s; as RapidFireBuff: -99, open-ended.
		for (int hit = 0; hit < 2; hit++)
		{
			BuffBase absorb = new BuffBase();
			absorb.AddCooldown(-0.5f);
			absorb.Apply(unit, unit, 2f);
			EngineLoop.Run(0.5f);
		}
		BuffBase rapid = new BuffBase();
		rapid.AddCooldown(-99f);
		rapid.Apply(unit, unit, -1f);
		Assert.Equal(-100f, list.TotalCooldown(), 3);

		EngineLoop.Run(1.2f);
		Assert.Equal(-99.5f, list.TotalCooldown(), 3);
		EngineLoop.Run(0.5f);
		Assert.Equal(-99f, list.TotalCooldown(), 3);
		Assert.Single(list._list);

		// Out of ammo (RapidFireBuff.DidConsumeAmmo) the open-ended one goes too.
		rapid.ForceRemove();
		EngineLoop.Step(Frame);
		Assert.Equal(0f, list.TotalCooldown());
		Assert.Empty(list._list);
	}

	[Fact]
	public void RepeatedStatPicksBuildOneBuffLevelAndRaiseTheStat()
	{
		Menu("powerups");
		GameObject hero = LevelWithHero();
		PowerUpScreenHandler screen = GameObject.Find("CanvasUI").GetComponent<PowerUpScreenHandler>();
		ShootBase weapon = hero.GetComponent<ShootBase>();
		int damage = weapon.Damage;
		string damageName = LocalizableText.getLocalTextAt("power_damage");

		// The rescue popup (every fourth endless level) offered until damage was picked twice.
		int picked = 0;
		for (int show = 0; show < 60 && picked < 2; show++)
		{
			screen.ShowPopUp(hero);
			EngineLoop.Step(Frame);
			Button choice = Enumerable.Range(1, 3)
				.Select(i => GameObject.Find("CanvasTransition/Popup/PowerUpPopup/Selection" + i))
				.FirstOrDefault(c => c.transform.Find("Text").GetComponent<Text>().text == damageName)?.GetComponent<Button>();
			if (choice != null) { choice.onClick.Invoke(); picked++; }
			else screen.ClosePopUp();
			EngineLoop.Run(0.3f);
		}
		Assert.Equal(2, picked);
		Assert.Equal(damage + 4, weapon.Damage);
		BuffBase level = Assert.Single(hero.GetComponent<BuffList>()._list, b => b.GenericName == damageName);
		Assert.Equal(2, level.GenericBonus);
		Assert.Equal(LocalizableText.getLocalTextAt("game_lvl") + 2, level.DisplayText);
		Assert.Equal(damage + 4, weapon.TotalDamage());
	}

	// ---- set-up ----

	static void Restart()
	{
		SaveManager.Instance.SelfDestruct();
		SagaMapManager.Instance.SelfDestruct();
		EngineLoop.Reset();
	}

	/// <summary>
	/// A menu scene: the camera's UISceneHandler, the canvases with the loading transition, the coin
	/// counter, the selector popups use, and the services the splash starts. A name gives a fresh
	/// prefs folder and fresh game singletons.
	/// </summary>
	static UISceneHandler Menu(string name)
	{
		if (name != null)
		{
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N")));
			EngineLoop.Reset();
			UnityEngine.Random.InitState(5);
			SaveManager.Instance.SelfDestruct();
			SagaMapManager.Instance.SelfDestruct();
			GameManager.Instance.SelfDestruct();
		}
		SceneManager.LoadScene("MainMenu");
		EngineLoop.Step(Frame);
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		UISceneHandler ui = camera.AddComponent<UISceneHandler>();
		camera.AddComponent<AudioManager>();
		GameObject canvas = ShopTests.Ui("CanvasTransition", typeof(Canvas));
		GameObject fade = ShopTests.Ui("CanvasTransition/LoadingFade", typeof(Image));
		foreach (string part in new[] { "Bar", "BarBG", "Dim", "Text" })
			ShopTests.Ui("CanvasTransition/LoadingFade/" + part, typeof(Image));
		LoadingTransition transition = canvas.AddComponent<LoadingTransition>();
		transition.InitialOut = false;
		transition.DoorLeft = ShopTests.Ui("CanvasTransition/DoorLeft", typeof(Image));
		transition.DoorRight = ShopTests.Ui("CanvasTransition/DoorRight", typeof(Image));
		transition.FadeLoad = fade;
		ShopTests.Ui("Canvas", typeof(Canvas));
		ShopTests.Ui("Canvas/UICoins/Coins", typeof(Text));
		ShopTests.Ui("EventSystem", typeof(EventSystem), typeof(RewiredStandaloneInputModule), typeof(UISelector));
		UISceneHandler.DidInitServices = false;
		ui.InitializeServices();
		EngineLoop.Step(Frame);
		return ui;
	}

	/// <summary>The mode select screen: its three slots (endless, survival, boss rush) with their locks.</summary>
	static GamesModesHandler ModeScreen()
	{
		GameObject screen = ShopTests.Ui("Canvas/Modes");
		screen.SetActive(false);
		for (int slot = 1; slot <= 3; slot++)
			ShopTests.Ui("Canvas/Modes/Scroll View/Viewport/Content/ModeSlot" + slot + "/Button/Lock", typeof(Image));
		GamesModesHandler modes = screen.AddComponent<GamesModesHandler>();
		screen.SetActive(true);
		EngineLoop.Step(Frame);
		return modes;
	}

	static bool Locked(GamesModesHandler modes, int slot)
	{
		return modes.transform.Find("Scroll View/Viewport/Content/ModeSlot" + slot + "/Button/Lock").gameObject.activeSelf;
	}

	/// <summary>Ok on the newest confirm popup.</summary>
	static void Confirm()
	{
		PopupConfirmHandler[] popups = GameObject.Find("CanvasTransition").GetComponentsInChildren<PopupConfirmHandler>();
		EngineLoop.Step(Frame);
		popups[popups.Length - 1].OnConfirm();
		EngineLoop.Run(0.3f);
	}

	/// <summary>Steps through the 0.7 s transition and the frame the scene load takes.</summary>
	static string SceneAfterTransition()
	{
		EngineLoop.Run(0.75f);
		EngineLoop.Step(Frame);
		return SceneManager.GetActiveScene().name;
	}

	/// <summary>The menu's coin boost button with its ad components.</summary>
	static DailyBoostHandler BoostButton()
	{
		GameObject go = ShopTests.Ui("Canvas/UIBoost/Boost", typeof(Image), typeof(Button), typeof(AppAds), typeof(NotifIconHandler));
		ShopTests.Ui("Canvas/UIBoost/Boost/Text", typeof(Text));
		DailyBoostHandler boost = go.AddComponent<DailyBoostHandler>();
		EngineLoop.Step(Frame);
		return boost;
	}

	/// <summary>
	/// A level scene with a room to stand in and the starter unit built by GameManager.CreateAlien
	/// in the stage; returns the unit.
	/// </summary>
	static GameObject LevelWithHero()
	{
		SceneManager.LoadScene("RandomMission");
		EngineLoop.Step(Frame);
		GameObject stage = CombatTests.BuildLevel(false);
		// A room to stand in: its area (units outside every room die) and its floor.
		GameObject room = new GameObject("Room");
		room.layer = LayerMask.NameToLayer("Rooms");
		room.AddComponent<BoxCollider2D>().size = new Vector2(40f, 20f);
		GameObject floor = new GameObject("Floor");
		floor.layer = LayerMask.NameToLayer("Obstacles");
		floor.AddComponent<BoxCollider2D>().size = new Vector2(40f, 1f);
		floor.transform.position = new Vector3(0f, -1f, 0f);

		GameObject hero = GameManager.Instance.CreateAlien(0);
		hero.transform.SetParent(stage.transform);
		hero.SetActive(true);
		EngineLoop.Step(Frame);
		return hero;
	}

	/// <summary>The skip-stage popup that starts an endless run.</summary>
	static SkipStageHandler SkipPopup()
	{
		ShopTests.Ui("CanvasTransition/PopupSkipStage/Image/Level", typeof(Text));
		ShopTests.Ui("CanvasTransition/PopupSkipStage/Image/Coins", typeof(Text));
		SkipStageHandler skip = GameObject.Find("CanvasTransition/PopupSkipStage").AddComponent<SkipStageHandler>();
		EngineLoop.Step(Frame);
		return skip;
	}
}
