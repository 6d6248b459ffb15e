using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The job "daily rewards and quests": a new day (by the network clock UTime answers with) resets
/// the quests and the login and counts the login; the login popup and the quest popup pay once;
/// the roulette pays and uses its spins.
/// </summary>
public class DailyTests
{
	/// <summary>A (re)start of the program on the given prefs folder.</summary>
	static void Start(string folder)
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
		EngineLoop.Reset();
		SaveManager.Instance.SelfDestruct();
		AchievementManager.Instance.init();
	}

	static string NewFolder()
	{
		return Path.Combine(Path.GetTempPath(), "daily-" + Guid.NewGuid().ToString("N"));
	}

	/// <summary>What a scene holds for the popups: the main camera's UISceneHandler, the popup
	/// canvas and the coin counter.</summary>
	internal static void BuildScene()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<UISceneHandler>();
		new GameObject("CanvasTransition").AddComponent<Canvas>();
		GameObject canvas = new GameObject("Canvas");
		GameObject uiCoins = new GameObject("UICoins");
		uiCoins.transform.SetParent(canvas.transform);
		new GameObject("Coins").AddComponent<Text>().transform.SetParent(uiCoins.transform);
	}

	/// <summary>The Daily screen: its handler, the last-online text and the two buttons with
	/// notice icons.</summary>
	internal static DailyScreenHandler OpenDailyScreen()
	{
		GameObject screen = new GameObject("Daily");
		screen.AddComponent<RectTransform>();
		screen.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
		new GameObject("Last").AddComponent<Text>().transform.SetParent(screen.transform, false);
		foreach (string button in new[] { "DailyLogin", "DailyQuests" })
		{
			GameObject b = new GameObject(button);
			b.AddComponent<RectTransform>();
			b.AddComponent<NotifIconHandler>();
			b.transform.SetParent(screen.transform, false);
		}
		DailyScreenHandler handler = screen.AddComponent<DailyScreenHandler>();
		EngineLoop.Run(0.5f);
		return handler;
	}

	/// <summary>The day key as the previous day's check left it.</summary>
	static void DayPassed()
	{
		DataMaskManager.SetEncryptedString("DAILY_RESET", DateTime.Now.AddDays(-1).Ticks.ToString());
	}

	[Fact]
	public void NewDayResetsQuestsAndPaysTheLoginOnce()
	{
		string folder = NewFolder();
		Start(folder);
		DailyManager daily = DailyManager.Instance;
		// The first day (a first check resets nothing): the login and a quest paid, the wheel used.
		daily.CheckDailyResets();
		Assert.Equal(1, daily.CurrentLogins);
		daily.DidDailyLogin = 2;
		daily.DidDailyEndless = 2;
		daily.CurrentCoins = 320;
		daily.CurrentRoulette = 0;
		DayPassed();

		Start(folder);
		BuildScene();
		OpenDailyScreen();
		Assert.Equal(2, daily.CurrentLogins);
		Assert.Equal(0, daily.DidDailyEndless);
		Assert.Equal(0, daily.CurrentCoins);
		Assert.Equal(3, daily.CurrentRoulette);
		// The second day's prize, paid by the login popup the screen opened.
		Assert.Equal(2, daily.DidDailyLogin);
		Assert.Equal(250, SaveManager.Instance.GetCoins());

		// Opened again the same day, after a restart: no second count, no second prize.
		Start(folder);
		BuildScene();
		OpenDailyScreen();
		Assert.Equal(2, daily.CurrentLogins);
		Assert.Equal(250, SaveManager.Instance.GetCoins());
	}

	[Fact]
	public void EndlessAndCollectQuestsPayOnce()
	{
		string folder = NewFolder();
		Start(folder);
		GameManager.Instance.SelfDestruct();
		BuildScene();
		DailyManager daily = DailyManager.Instance;
		daily.CheckDailyResets();

		// An endless stage cleared (GameEventManager's stage-clear end): the quest popup pays.
		DailyService.Manager.UpdateDailyEndless();
		DailyService.Manager.PopupDailyQuests(false);
		EngineLoop.Run(0.5f);
		Assert.Equal(2, daily.DidDailyEndless);
		Assert.Equal(150, SaveManager.Instance.GetCoins());

		// A second clear the same day shows and pays nothing.
		DailyService.Manager.UpdateDailyEndless();
		DailyService.Manager.PopupDailyQuests(false);
		EngineLoop.Run(0.5f);
		Assert.Equal(150, SaveManager.Instance.GetCoins());

		// Runs that end with 320 and then 250 coins (GameManager.EndScores): the day's 500 is
		// reached by the second one only.
		GameManager.Instance.Mode = GameMode.ENDLESS;
		GameManager.Instance.SetCurrentScore(320);
		GameManager.Instance.EndScores();
		Assert.Equal(0, daily.DidDailyCollect);
		GameManager.Instance.SetCurrentScore(250);
		GameManager.Instance.EndScores();
		Assert.Equal(1, daily.DidDailyCollect);
		Assert.Equal(150 + 570, SaveManager.Instance.GetCoins());

		// The quests button opens the popup, which pays the collect quest once.
		daily.PopupDailyQuests(true);
		EngineLoop.Run(0.5f);
		daily.PopupDailyQuests(true);
		EngineLoop.Run(0.5f);
		Assert.Equal(2, daily.DidDailyCollect);
		Assert.Equal(2, daily.DidDailyEndless);
		Assert.Equal(0, daily.DidDailyStory);
		Assert.Equal(150 + 570 + 150, SaveManager.Instance.GetCoins());
	}

	[Fact]
	public void RouletteSpinsPayAndRunOut()
	{
		Start(NewFolder());
		BuildScene();
		DailyManager daily = DailyManager.Instance;
		Assert.Equal(3, daily.CurrentRoulette);
		Assert.Equal(0, daily.RouletteTimeLeft().Ticks);

		// The wheel's stops as RoulleteAnimator hands them on: 700 coins, one continue, three.
		daily.RouletteReward(1, -1);
		Assert.Equal(700, SaveManager.Instance.GetCoins());
		Assert.Equal(2, daily.CurrentRoulette);
		// The next spin waits four hours.
		Assert.InRange(daily.RouletteTimeLeft().TotalHours, 3.9, 4.0);

		daily.RouletteReward(2, -1);
		daily.RouletteReward(5, -1);
		Assert.Equal(4, SaveManager.Instance.TicketsContinue);
		Assert.Equal(0, daily.CurrentRoulette);
		Assert.Equal(700, SaveManager.Instance.GetCoins());

		// With no spins left the Daily screen's wheel button shows the no-spins notice instead.
		daily.RouletteShow();
		Assert.NotNull(GameObject.Find("CanvasTransition/PopupNotif(Clone)"));
		Assert.Null(GameObject.Find("CanvasTransition/PopupRoullete(Clone)"));
	}
}
