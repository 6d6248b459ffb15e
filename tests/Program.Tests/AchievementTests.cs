using System;
using System.IO;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The jobs "achievements" (progress counted as the game reports it, unlocked and paid once at a
/// tier, kept across a restart, shown in the achievements list) and "game-service sign-in" (signed out until the player signs in;
/// only then does progress reach the service).
/// </summary>
public class AchievementTests
{
	/// <summary>A (re)start of the program on the given prefs folder: the achievements are read
	/// anew from the saved progress. Its notices pop up on a level's CanvasUI (every caller that
	/// counts progress is level play; menus have no CanvasUI), so a level scene is built.</summary>
	static void Start(string folder)
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
		EngineLoop.Reset();
		SaveManager.Instance.SelfDestruct();
		AchievementManager.Instance.init();
		CombatTests.BuildLevel(false);
	}

	static string Shown(string child)
	{
		return GameObject.Find("CanvasUI").transform.Find("AchievementNotif/" + child).GetComponent<Text>().text;
	}

	static bool UnlockedShown()
	{
		return GameObject.Find("CanvasUI").transform.Find("AchievementUnlocked").gameObject.activeSelf;
	}

	/// <summary>As Entity.kill, PickUpCivilian ... report each one.</summary>
	static void Report(string id, int times)
	{
		for (int i = 0; i < times; i++)
			AchievementManager.Instance.AddAchievementCounter(id, 1);
	}

	[Fact]
	public void KillsUnlockPayOnceAndSurviveRestart()
	{
		string folder = Path.Combine(Path.GetTempPath(), "achiev-" + Guid.NewGuid().ToString("N"));
		Start(folder);
		string kills = AchievementManager.ACHIEVEMENT_ELIMINATE;

		Report(kills, 149);
		Assert.Equal("140/150", Shown("Progress"));
		Assert.False(UnlockedShown());

		// The 150th kill reaches the first tier: the banner shows, the notice moves to the next tier.
		Report(kills, 1);
		Assert.True(UnlockedShown());
		Assert.Equal("150/300", Shown("Progress"));
		Assert.Equal("500", Shown("Coins"));

		// The run's end (GameManager.EndScores) pays the tier's 250 coins, a second save nothing.
		AchievementManager.Instance.SaveAchievements();
		AchievementManager.Instance.SaveAchievements();
		Assert.Equal(250, SaveManager.Instance.GetCoins());

		// After a restart the count goes on from 150 to the last tier, which pays once too.
		Start(folder);
		Report(kills, 151);
		AchievementManager.Instance.SaveAchievements();
		Assert.Equal(250 + 500, SaveManager.Instance.GetCoins());
		Start(folder);
		Assert.Equal(301, AchievementManager.Instance.GetAchievements()[kills].progress);
	}

	[Fact]
	public void ListShowsTheMostAdvancedFirstWithNameAndProgress()
	{
		Start(Path.Combine(Path.GetTempPath(), "achiev-list-" + Guid.NewGuid().ToString("N")));
		Report(AchievementManager.ACHIEVEMENT_ELIMINATE, 20);

		// The achievements list (AchievementLoader on its scroll view) sorted by progress: three
		// slots (UI/AchievementSlot), the 20 kills first.
		GameObject list = ShopTests.Ui("Canvas/Achievements/Scroll View", typeof(ScrollRect), typeof(ScrollFilmLayer));
		Transform content = ShopTests.Ui("Canvas/Achievements/Scroll View/Viewport/Content").transform;
		list.AddComponent<AchievementLoader>().SortingType = 1;
		EngineLoop.Run(0.1f);
		Assert.Equal(3, content.childCount);
		Transform slot = content.GetChild(0);
		Assert.Equal("Eliminator", slot.Find("Name").GetComponent<Text>().text);
		Assert.Equal("20/150", slot.Find("Progress").GetComponent<Text>().text);
		Assert.Equal("250", slot.Find("Coins").GetComponent<Text>().text);
		Assert.Equal(20f / 150f, slot.Find("Bar").localScale.x, 3);
	}

	[Fact]
	public void ProgressReachesTheServiceOnlyWhenSignedIn()
	{
		Start(Path.Combine(Path.GetTempPath(), "signin-" + Guid.NewGuid().ToString("N")));
		string rescues = AchievementManager.ACHIEVEMENT_CIVILIANS;
		Achievement onService = PlayGamesPlatform.Instance.GetAchievement("YOUR_ACHIEVEMENT_ID_2");

		// The services' start (UISceneHandler.InitializeServices): the service answers no.
		GamesServicesManager.Instance.Initialize();
		GamesServicesManager.Instance.TryAuthenticate();
		Report(rescues, 10);
		Assert.Equal(0, onService.CurrentSteps);

		// The player signs in: the next notice sends the whole progress.
		Social.SignInNext();
		GamesServicesManager.Instance.TryAuthenticate();
		Report(rescues, 10);
		Assert.Equal(20, onService.CurrentSteps);

		// Signed out again, and a sign-in that the service refuses: nothing more is sent.
		GamesServicesManager.Instance.ManualSignOut();
		GamesServicesManager.Instance.ManualSignIn();
		Report(rescues, 10);
		Assert.Equal(20, onService.CurrentSteps);
	}
}
