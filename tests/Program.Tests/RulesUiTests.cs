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
/// the half-hour free-coins button (AdHalfHour), continue tickets (PopupContinueHandler), the pause of the stage (GamePauseHandler),
/// the unit screen's portraits and unit tickets (CharacterScrollerHandler) and the rate popup (PopupRateHandler).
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

	/// <summary>A level scene of the given name, its UI made by RandomMissionUILoader as the level
	/// builds it; returns the handler T on CanvasUI.</summary>
	static T Level<T>(string name) where T : MonoBehaviour
	{
		SceneManager.LoadScene(name);
		EngineLoop.Step(Frame);
		CombatTests.BuildLevel(false);
		return GameObject.Find("CanvasUI").GetComponent<T>();
	}

	/// <summary>The unit screen's scroller as its scene holds it, one portrait button per unit, with
	/// the info panels, the hidden start popup and the back button it looks up.</summary>
	static void UnitScreen(int units)
	{
		const string content = "Canvas/Character Scroller/Scroll View/Viewport/Content/";
		GameObject view = ShopTests.Ui("Canvas/Character Scroller/Scroll View");
		view.SetActive(false);
		GameObject[] buttons = new GameObject[units];
		for (int i = 0; i < units; i++)
		{
			buttons[i] = ShopTests.Ui(content + i, typeof(Image));
			ShopTests.Ui(content + i + "/Image", typeof(Image));
		}
		ShopTests.Ui("Canvas/Character Info");
		ShopTests.Ui("Canvas/Upgrade Info");
		ShopTests.Ui("Canvas/Popup", typeof(SkipStageHandler)).SetActive(false);
		ShopTests.Ui("Canvas/UIBackButton/Button", typeof(Button));
		view.AddComponent<CharacterScrollerHandler>().CharButtons = buttons;
		view.SetActive(true);
		EngineLoop.Step(Frame);
	}

	static PopupRateHandler RatePopup()
	{
		return GameObject.Find("CanvasTransition").GetComponentInChildren<PopupRateHandler>(true);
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
		PostStoryHandler post = Level<PostStoryHandler>("S2L4");
		DailyManager.Instance.DidDailyStory = 2;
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
		GameOverHandler over = Level<GameOverHandler>("RandomMission");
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
		over = Level<GameOverHandler>("RandomMission");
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
		GamePauseHandler pause = Level<GamePauseHandler>("RandomMission");
		GameObject stage = GameObject.Find("GameStage");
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

	[Fact]
	public void AHeldUnitTicketShowsOnItsPortraitAndReturnStillStarts()
	{
		Begin("unitticket");
		Scene("CharacterSelect");
		GameManager.Instance.Mode = GameMode.CAMPAIGN;
		// A ticket for the locked unit 2, won on the wheel.
		DailyManager.Instance.RouletteReward(0, 2);
		UnitScreen(3);
		Transform content = GameObject.Find("Canvas/Character Scroller/Scroll View/Viewport/Content").transform;
		Assert.Equal("x1", content.Find("2/Image/AlienTicket(Clone)").GetComponent<Text>().text);
		Assert.NotNull(content.Find("1/?"));
		Assert.Null(content.Find("0/Image/AlienTicket(Clone)"));
		// Refreshed as an unlock refreshes it (CharInfoHandler), each portrait keeps one ticket or help mark.
		content.parent.parent.GetComponent<CharacterScrollerHandler>().UpdateLocked();
		EngineLoop.Step(Frame);
		Assert.Single(content.Find("2/Image").Cast<Transform>(), t => t.name == "AlienTicket(Clone)");
		Assert.Single(content.Find("1").Cast<Transform>(), t => t.name == "?");

		// Return (UIStart) starts the chosen unit's campaign: back to the map.
		Input.Press(KeyCode.Return);
		EngineLoop.Step(Frame);
		Input.Release(KeyCode.Return);
		EngineLoop.Run(1f);
		Assert.Equal("MapScreen", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void RatePopupAsksAfterFifteenPlaysUntilRated()
	{
		Begin("rate");
		SaveManager.Instance.SetRatingPlays(15);
		Scene("CharacterSelect");
		UnitScreen(1);
		Assert.True(RatePopup().gameObject.activeSelf);
		RatePopup().OnLater();
		EngineLoop.Run(0.5f);
		Assert.Null(RatePopup());
		Assert.Equal((0, 1), (SaveManager.Instance.GetRatingPlays(), SaveManager.Instance.GetRatingPending()));

		// The menu's Rate Us shows it whatever the count; Rate opens the store.
		Scene("MainMenu");
		Camera.main.GetComponent<UISceneHandler>().RateUsButton();
		EngineLoop.Step(Frame);
		RatePopup().OnRate();
		EngineLoop.Run(0.5f);
		Assert.Null(RatePopup());
		Assert.Contains("http://play.google.com/store/apps/details?id=com.example.app", Application.OpenedURLs);
		Assert.Equal(2, SaveManager.Instance.GetRatingPending());

		// Once rated the unit screen does not ask again, however many plays follow.
		SaveManager.Instance.SetRatingPlays(15);
		Scene("CharacterSelect");
		UnitScreen(1);
		Assert.False(RatePopup().gameObject.activeSelf);
	}
}
