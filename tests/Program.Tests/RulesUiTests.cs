using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Rules of the UI and scene handlers: the first visit of the campaign map (intro movie, controls
/// choice, tutorial), the end-of-level stars and their bonus (PostStoryHandler), the game-over
/// popup that banks a run and keeps the best (GameOverHandler), the daily wheel (RoulleteAnimator),
/// the half-hour free-coins button (AdHalfHour), continue tickets (PopupContinueHandler) and the pause of the stage (GamePauseHandler).
/// </summary>
public class RulesUiTests
{
	const float Frame = 1f / 60f;

	// ---- set-up ----

	/// <summary>A fresh program start on its own prefs folder.</summary>
	static void Begin(string name)
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "ui-" + name + "-" + Guid.NewGuid().ToString("N")));
		EngineLoop.Reset();
		SaveManager.Instance.SelfDestruct();
		SagaMapManager.Instance.SelfDestruct();
		GameManager.Instance.SelfDestruct();
	}

	/// <summary>A scene of the given name with the menu's camera, canvases, selector and a working
	/// loading transition.</summary>
	static void Scene(string name)
	{
		SceneManager.LoadScene(name);
		EngineLoop.Step(Frame);
		ShopTests.StartMenu(null);
		LoadingTransition transition = GameObject.Find("CanvasTransition").AddComponent<LoadingTransition>();
		transition.InitialOut = false;
		transition.DoorLeft = ShopTests.Ui("CanvasTransition/DoorLeft", typeof(Image));
		transition.DoorRight = ShopTests.Ui("CanvasTransition/DoorRight", typeof(Image));
		foreach (string part in new[] { "Bar", "BarBG", "Dim", "Text" })
			ShopTests.Ui("CanvasTransition/LoadingFade/" + part, typeof(Image));
		transition.FadeLoad = ShopTests.Ui("CanvasTransition/LoadingFade", typeof(Image));
		EngineLoop.Step(Frame);
	}

	/// <summary>A level's popup container and the pause handler's parts; the handler T on CanvasUI.</summary>
	static T LevelPopups<T>(params string[] texts) where T : MonoBehaviour
	{
		foreach (string panel in new[] { "PowerUpPopup", "PausePopup", "GameOverPopup", "PostStoryPopup", "PreAchievements", "Ehdi", "Links" })
			ShopTests.Ui("CanvasTransition/Popup/" + panel);
		ShopTests.Ui("CanvasTransition/Popup/PausePopup/Image/Sound/Image", typeof(Image));
		ShopTests.Ui("CanvasTransition/Popup/PausePopup/Image/Controls/Image", typeof(Image));
		ShopTests.Ui("CanvasGamepad/Joy");
		ShopTests.Ui("CanvasGamepad/Controls", typeof(VirtualPadHandler));
		foreach (string text in texts)
			ShopTests.Ui("CanvasTransition/Popup/" + text, typeof(Image), typeof(Text));
		ShopTests.Ui("CanvasTransition/Popup").SetActive(false);
		T handler = ShopTests.Ui("CanvasUI", typeof(Canvas), typeof(GamePauseHandler), typeof(T)).GetComponent<T>();
		EngineLoop.Step(Frame);
		return handler;
	}

	static bool Logged(string ftueStep)
	{
		return Analytics.Events.Any(e => e.Key == "FTUE" && (string)e.Value["step"] == ftueStep);
	}

	// ---- tests ----

	[Fact]
	public void FirstMapVisitPlaysTheIntroThenAsksForControlsAndStartsTheTutorial()
	{
		Begin("intro");
		Scene("MapScreen");
		new GameObject("Map").AddComponent<SagaMapHandler>();
		EngineLoop.Run(4f);

		// The intro ran to its end (the first-time funnel logs both ends) and the choice is asked.
		Assert.True(Logged("Start Ehdi Animation"));
		Assert.True(Logged("End Ehdi Animation"));
		Assert.Null(GameObject.Find("Canvas/0_Intro"));
		GameObject.Find("CanvasTransition/PopupControls").GetComponent<PopupControlsHandler>().UseTouch();
		EngineLoop.Run(1f);
		Assert.False(SaveManager.Instance.FirstPlay());
		Assert.False(SaveManager.Instance.GetGamepad());
		Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);

		// Back on the map the intro is not played again.
		Scene("MapScreen");
		new GameObject("Map").AddComponent<SagaMapHandler>();
		EngineLoop.Run(1f);
		Assert.Empty(GameObject.Find("Canvas").GetComponentsInChildren<PopupMovieHandler>(true));
	}

	[Fact]
	public void ThreeStarsPayTheSectorBonusOnceAndTheBestIsKept()
	{
		Begin("stars");
		Scene("S2L4");
		DailyManager.Instance.DidDailyStory = 2;
		string[] parts = { "1", "2", "3", "Bonus", "Score/Level", "Score/Coins", "Best/Level", "Best/Coins", "Quit", "Restart", "Next", "Share", "Replay" };
		PostStoryHandler post = LevelPopups<PostStoryHandler>(parts.Select(p => "PostStoryPopup/" + p).Concat(new[] { "PostStoryPopup/1/Text", "PostStoryPopup/2/Text", "PostStoryPopup/3/Text", "PostStoryPopup/Bonus/Text" }).ToArray());
		GameManager gm = GameManager.Instance;
		gm.Mode = GameMode.CAMPAIGN;
		gm.CurrentSector = 2;
		gm.CurrentLevel = 4;

		// No continue and no one left to rescue: three stars and the sector's 200 bonus.
		gm.SetCurrentScore(420);
		post.OpenPopup(null, true);
		EngineLoop.Run(3f);
		Assert.Equal(200, SaveManager.Instance.GetCoins());
		Assert.Equal((3, 420), (SagaMapManager.Instance.Sectors[1].levels[3].stars, SagaMapManager.Instance.Sectors[1].levels[3].score));
		Assert.Equal(5, SagaMapManager.Instance.Sectors[1].lastLevel);

		// Three stars again pay nothing more; a worse run (a unit left behind) keeps the best.
		post.OpenPopup(null, true);
		EngineLoop.Run(3f);
		new GameObject("Left behind").tag = "Rescue";
		gm.SetCurrentScore(100);
		post.OpenPopup(null, true);
		EngineLoop.Run(3f);
		Assert.Equal(200, SaveManager.Instance.GetCoins());
		Assert.Equal((3, 420), (SagaMapManager.Instance.Sectors[1].levels[3].stars, SagaMapManager.Instance.Sectors[1].levels[3].score));
		Assert.Equal("000420", GameObject.Find("CanvasTransition/Popup/PostStoryPopup/Best/Coins").GetComponent<Text>().text);
	}

	[Fact]
	public void GameOverBanksTheRunOnceAndKeepsTheBest()
	{
		Begin("gameover");
		string[] texts = { "GameOverPopup/Score/Level", "GameOverPopup/Score/Coins", "GameOverPopup/Best/Level", "GameOverPopup/Best/Coins", "GameOverPopup/Restart", "GameOverPopup/Quit" };
		Scene("RandomMission");
		GameOverHandler over = LevelPopups<GameOverHandler>(texts);
		GameManager gm = GameManager.Instance;
		gm.Mode = GameMode.ENDLESS;
		gm.CurrentLevel = 4;
		gm.SetCurrentScore(300);

		// Several units dying open it once; the run's coins are banked.
		over.OpenPopup(null);
		over.OpenPopup(null);
		Assert.Equal(300, SaveManager.Instance.GetCoins());
		Assert.Equal("000300", GameObject.Find("CanvasTransition/Popup/GameOverPopup/Best/Coins").GetComponent<Text>().text);

		// A worse run later banks its coins but leaves the record.
		Scene("RandomMission");
		over = LevelPopups<GameOverHandler>(texts);
		gm.CurrentLevel = 2;
		gm.SetCurrentScore(120);
		over.OpenPopup(null);
		Assert.Equal(420, SaveManager.Instance.GetCoins());
		Assert.Equal((300, 4), (SaveManager.Instance.GetHighScoreEndless(), SaveManager.Instance.GetHighLvlEndless()));
		Assert.Equal("000300", GameObject.Find("CanvasTransition/Popup/GameOverPopup/Best/Coins").GetComponent<Text>().text);
		Assert.Equal("000120", GameObject.Find("CanvasTransition/Popup/GameOverPopup/Score/Coins").GetComponent<Text>().text);
	}

	/// <summary>Coins, continue tickets and unit tickets held.</summary>
	static (int, int, int) Holdings()
	{
		int units = Enumerable.Range(0, 14).Sum(i => SaveManager.Instance.GetTicketsAlien(i));
		return (SaveManager.Instance.GetCoins(), SaveManager.Instance.TicketsContinue, units);
	}

	[Fact]
	public void WheelPaysWhatThePieceItStopsOnShows()
	{
		Begin("wheel");
		Scene("MainMenu");
		var pieces = new System.Collections.Generic.HashSet<int>();
		for (int seed = 1; seed <= 8; seed++)
		{
			DailyManager.Instance.CurrentRoulette = 3;
			UnityEngine.Random.InitState(seed);
			DailyManager.Instance.RouletteShow();
			EngineLoop.Step(Frame);
			RoulleteAnimator wheel = GameObject.Find("CanvasTransition").GetComponentInChildren<RoulleteAnimator>();
			(int coins, int continues, int units) before = Holdings();
			wheel.DoSpin();
			EngineLoop.Run(5f);

			int piece = (int)wheel.SpinSelect;
			pieces.Add(piece);
			string label = wheel.transform.Find("Wheel/" + piece + "/Coins").GetComponent<Text>().text;
			var match = System.Text.RegularExpressions.Regex.Match(label, @"^\+(\d+)");
			int shown = match.Success ? int.Parse(match.Groups[1].Value) : 1;
			(int coins, int continues, int units) after = Holdings();
			if (label.Contains("Continue"))
				Assert.Equal((before.coins, before.continues + shown, before.units), after);
			else if (label.Contains("Coins"))
				Assert.Equal((before.coins + shown, before.continues, before.units), after);
			else
				Assert.Equal((before.coins, before.continues, before.units + 1), after);
			Assert.Equal(2, DailyManager.Instance.CurrentRoulette);

			// The same button then reads Ok and closes the wheel.
			wheel.DoSpin();
			EngineLoop.Run(0.5f);
			Assert.True(wheel == null);
		}
		Assert.True(pieces.Count >= 3);
	}

	/// <summary>The menu's half-hour free-coins button with its ad parts, after its first look for an ad.</summary>
	static AdHalfHour HalfHourButton()
	{
		GameObject go = ShopTests.Ui("Canvas/UIFreeCoins/Video", typeof(Image), typeof(Button), typeof(GenericButton), typeof(AppAds), typeof(NotifIconHandler));
		ShopTests.Ui("Canvas/UIFreeCoins/Video/Text", typeof(Text));
		AdHalfHour button = go.AddComponent<AdHalfHour>();
		EngineLoop.Run(2.5f);
		return button;
	}

	[Fact]
	public void HalfHourButtonPaysAFinishedAdOnceThenWaits()
	{
		Begin("halfhour");
		Scene("MainMenu");
		Advertisement.MakeReady(AppAdsSettings.RewardedZoneIdUnity, ShowResult.Skipped);
		AdHalfHour button = HalfHourButton();

		// A skipped ad pays nothing and leaves the button usable.
		button.DoActivateHalfAds();
		EngineLoop.Run(0.5f);
		Assert.Equal(0, SaveManager.Instance.GetCoins());
		Assert.False(DailyManager.Instance.IsHalfAdsWaiting());

		Advertisement.MakeReady(AppAdsSettings.RewardedZoneIdUnity, ShowResult.Finished);
		EngineLoop.Run(5.5f);
		button.DoActivateHalfAds();
		EngineLoop.Run(0.5f);
		Assert.Equal(100, SaveManager.Instance.GetCoins());
		Assert.True(DailyManager.Instance.IsHalfAdsWaiting());
		Assert.False(button.GetComponent<Button>().interactable);

		// While the wait runs, even a ready ad pays nothing, also on the next visit of the menu.
		Advertisement.MakeReady(AppAdsSettings.RewardedZoneIdUnity, ShowResult.Finished);
		EngineLoop.Run(5.5f);
		button.DoActivateHalfAds();
		EngineLoop.Run(0.5f);
		SaveManager.Instance.SelfDestruct();
		Scene("MainMenu");
		button = HalfHourButton();
		Assert.False(button.GetComponent<Button>().interactable);
		button.DoActivateHalfAds();
		EngineLoop.Run(0.5f);
		Assert.Equal(100, SaveManager.Instance.GetCoins());
	}

	/// <summary>The continue offer as GameEventManager opens it after a death.</summary>
	static PopupContinueHandler OpenContinue(Action onContinue)
	{
		GameObject obj = (GameObject)GameObject.Instantiate(AssetManager.Instance.Load("UI/Popup/PopupContinue"), Vector3.zero, default(Quaternion));
		obj.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
		obj.GetComponent<PopupContinueHandler>().SetCallBacks(onContinue, null);
		EngineLoop.Step(Frame);
		return obj.GetComponent<PopupContinueHandler>();
	}

	[Fact]
	public void AContinueTicketIsSpentOnceAndHiddenWhenNoneAreLeft()
	{
		Begin("ticket");
		Scene("RandomMission");
		int continued = 0;
		SaveManager.Instance.TicketsContinue = 1;
		PopupContinueHandler popup = OpenContinue(() => continued++);
		Transform ticket = popup.transform.Find("Image/Ticket");
		Assert.True(ticket.gameObject.activeSelf);
		Assert.EndsWith("x1", ticket.GetComponentInChildren<Text>().text);

		popup.OnTicket();
		EngineLoop.Run(0.5f);
		Assert.Equal((1, 0, 0), (continued, SaveManager.Instance.TicketsContinue, SaveManager.Instance.GetCoins()));
		Assert.True(popup == null);

		popup = OpenContinue(() => continued++);
		Assert.False(popup.transform.Find("Image/Ticket").gameObject.activeSelf);
	}

	[Fact]
	public void PauseFreezesTheStageAndResumeWakesOnlyWhatItFroze()
	{
		Begin("pause");
		Scene("RandomMission");
		GamePauseHandler pause = LevelPopups<GamePauseHandler>();
		GameObject stage = new GameObject("GameStage");
		GameObject unit = new GameObject("Unit");
		unit.transform.SetParent(stage.transform, false);
		UpgradeSlotHandler idle = unit.AddComponent<UpgradeSlotHandler>();
		CharacterButtonHandler off = unit.AddComponent<CharacterButtonHandler>();
		off.enabled = false;
		GameObject mover = new GameObject("Mover");
		LeanTween.move(mover, new Vector3(10f, 0f, 0f), 1f);

		// Before the game starts nothing is frozen.
		pause.PauseGameTime(true);
		Assert.True(idle.enabled);

		pause.DidGameStart = true;
		pause.PauseGameTime(true);
		pause.PauseGameTime(true);
		EngineLoop.Run(2f);
		Assert.False(idle.enabled);
		Assert.Equal(0f, mover.transform.position.x);

		// One resume undoes a doubled pause; what was off before stays off.
		pause.PauseGameTime(false);
		EngineLoop.Run(2f);
		Assert.True(idle.enabled);
		Assert.False(off.enabled);
		Assert.Equal(10f, mover.transform.position.x, 2);
	}
}
