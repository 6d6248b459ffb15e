using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Rewired.Integration.UnityUI;
using Xunit;

/// <summary>
/// The job "story dialogs": opening a sector on the campaign map (LevelSelectHandler.PopUpLevels)
/// shows the sector's dialog from SagaMapManager once and saves its didDialog flag, so it is not
/// shown again, also after a restart; a level's dialog (GameEventManager.AddCampaignDialog, from
/// GameManager.OnSceneStart) shows the level's text and goes away by itself. A dialog left open by a
/// scene change must not hold back the dialogs after it in DialogManager's stack. Also the job
/// "story movies": a sector's end plays its movie popup (PopupMovieHandler), which the gallery
/// replays once the sector's boss level has a star.
/// </summary>
public class StoryTests
{
	static void Start(string name)
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N")));
		EngineLoop.Reset();
		SaveManager.Instance.SelfDestruct();
		SagaMapManager.Instance.SelfDestruct();
		GameManager.Instance.SelfDestruct();
		DialogManager.Instance.Destroy();
	}

	/// <summary>The map screen after the tutorial: camera, UI selector, the dialog and transition
	/// canvases, the map, its coin counter and spinner, and its closed level popup.</summary>
	static LevelSelectHandler MapScene()
	{
		GameManager.Instance.FirstTutorial = true;
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<UISceneHandler>();
		GameObject events = new GameObject("EventSystem");
		events.AddComponent<EventSystem>();
		events.AddComponent<RewiredStandaloneInputModule>();
		events.AddComponent<UISelector>();
		new GameObject("CanvasDialog").AddComponent<Canvas>();
		new GameObject("CanvasTransition").AddComponent<Canvas>();
		GameObject canvas = new GameObject("Canvas");
		canvas.AddComponent<Canvas>();
		GameObject uiCoins = new GameObject("UICoins");
		uiCoins.transform.SetParent(canvas.transform, false);
		GameObject coins = new GameObject("Coins");
		coins.AddComponent<Text>();
		coins.transform.SetParent(uiCoins.transform, false);
		new GameObject("Spinner").transform.SetParent(canvas.transform, false);
		new GameObject("Map").AddComponent<SagaMapHandler>();
		GameObject popup = new GameObject("LevelSelect");
		GameObject levels = new GameObject("Levels");
		levels.transform.SetParent(popup.transform, false);
		new GameObject("Level1").transform.SetParent(levels.transform, false);
		LevelSelectHandler handler = popup.AddComponent<LevelSelectHandler>();
		popup.SetActive(false);
		EngineLoop.Step(1f / 60f);
		return handler;
	}

	static void LoadScene(string path)
	{
		SceneManager.LoadScene(path);
		EngineLoop.Step(1f / 60f);
	}

	static DialogBoxHandler[] Dialogs()
	{
		return GameObject.Find("CanvasDialog").GetComponentsInChildren<DialogBoxHandler>(true);
	}

	static string Shown(DialogBoxHandler dialog)
	{
		return dialog.transform.Find("Box/Text").GetComponent<Text>().text;
	}

	[Fact]
	public void SectorDialogShowsOnceAndStaysDoneAfterARestart()
	{
		Start("story");
		LevelSelectHandler levelSelect = MapScene();
		Assert.False(SagaMapManager.Instance.Sectors[0].didDialog);

		levelSelect.PopUpLevels(1);
		EngineLoop.Run(0.5f);
		DialogBoxHandler dialog = Assert.Single(Dialogs());
		Assert.True(dialog.gameObject.activeSelf);
		Assert.Equal("Sector 1. Find the way out and\nrescue the aliens held here.\n", Shown(dialog));
		Assert.True(SagaMapManager.Instance.Sectors[0].didDialog);

		// Its box's button closes it on the last page.
		dialog.AdvanceText();
		EngineLoop.Run(0.5f);
		Assert.Empty(Dialogs());
		Assert.Empty(DialogManager.Instance.DialogStack);

		levelSelect.PopDown();
		levelSelect.PopUpLevels(1);
		EngineLoop.Run(0.5f);
		Assert.Empty(Dialogs());

		SagaMapManager.Instance.SelfDestruct();
		EngineLoop.Reset();
		Assert.True(SagaMapManager.Instance.Sectors[0].didDialog);
		MapScene().PopUpLevels(1);
		EngineLoop.Run(0.5f);
		Assert.Empty(Dialogs());
	}

	[Fact]
	public void LevelDialogShowsTheLevelsTextAndClosesItself()
	{
		Start("leveldialog");
		CombatTests.BuildLevel(false);
		GameEventManager.Instance.AddCampaignDialog(2, 5);
		EngineLoop.Run(0.5f);
		DialogBoxHandler dialog = Assert.Single(Dialogs());
		Assert.True(dialog.gameObject.activeSelf);
		Assert.Equal("Sector 2, level 5. Find the exit!\n", Shown(dialog));
		EngineLoop.Run(6f);
		Assert.Empty(Dialogs());
	}

	[Fact]
	public void NextSectorsDialogShowsAfterALevelWasStartedOverAnOpenDialog()
	{
		Start("sectordialog");
		LoadScene("MapScreen");
		LevelSelectHandler levelSelect = MapScene();
		levelSelect.PopUpLevels(1);
		EngineLoop.Run(0.5f);
		Assert.Single(Dialogs());

		// The player picks level 1 with the sector's dialog still open, then comes back to the map
		// and unlocks sector 2 with coins.
		LoadScene("Sectors/Sector1/S1L1");
		LoadScene("MapScreen");
		levelSelect = MapScene();
		SaveManager.Instance.AddCoins(3000);
		levelSelect.PopUpLevels(2);
		EngineLoop.Step(1f / 60f);
		Assert.Empty(Dialogs());
		GameObject.Find("CanvasTransition").GetComponentInChildren<PopupPurchaseStoryHandler>().DoUnlockNext();
		EngineLoop.Run(3f);
		Assert.Equal(0, SaveManager.Instance.GetCoins());

		// The map has reloaded.
		levelSelect = MapScene();
		levelSelect.PopUpLevels(2);
		EngineLoop.Run(0.5f);
		DialogBoxHandler dialog = Assert.Single(Dialogs());
		Assert.True(dialog.gameObject.activeSelf);
		Assert.StartsWith("Sector 2.", Shown(dialog));
		Assert.True(SagaMapManager.Instance.Sectors[1].didDialog);
	}

	[Fact]
	public void ChineseDialogsBreakIntoLinesAtFullWidthCommas()
	{
		Start("zhdialog");
		LevelSelectHandler levelSelect = MapScene();
		try
		{
			LocalizableText.setCurrentLanguage("ChineseSimplified");
			levelSelect.PopUpLevels(1);
			EngineLoop.Run(0.5f);
			Assert.Equal("第一区，找到出口，救出被关押在这里的外星人同伴\n小心巡逻的士兵和警报装置，别让任何人掉队，祝你好运，特工。\n", Shown(Assert.Single(Dialogs())));
		}
		finally
		{
			// The managers built in Chinese are dropped for the tests after this one.
			SaveManager.Instance.SelfDestruct();
			SagaMapManager.Instance.SelfDestruct();
		}
	}

	/// <summary>Runs the movie popup: its clip plays, and a second after the last frame it closes.</summary>
	static void PlaysAndCloses(PopupMovieHandler movie)
	{
		EngineLoop.Run(1f);
		Assert.True(movie.GetComponentInChildren<GAF.Core.GAFBakedMovieClip>().isPlaying());
		EngineLoop.Run(3f);
		Assert.True(movie == null);
	}

	[Fact]
	public void SectorEndPlaysItsMovieAndTheGalleryReplaysIt()
	{
		Start("movie");
		CombatTests.BuildLevel(false);
		new GameObject("Canvas").AddComponent<Canvas>();

		// After the stars of 1-11 PostStoryHandler has the next levels opened: sector 1 ends with
		// its movie over the hidden stage, and the sector's unit is unlocked.
		GameManager gm = GameManager.Instance;
		gm.Mode = GameMode.CAMPAIGN;
		gm.CurrentSector = 1;
		gm.CurrentLevel = 11;
		gm.UpdateCampaignLevels();
		PopupMovieHandler movie = GameObject.Find("CanvasTransition").GetComponentInChildren<PopupMovieHandler>();
		Assert.Equal("1_Raffa(Clone)", movie.name);
		Assert.Null(GameObject.Find("GameStage"));
		Assert.True(SaveManager.Instance.GetUnitUnlocked(1));
		PlaysAndCloses(movie);

		// A star on 1-11 opens the gallery's third slot, which replays that movie.
		var levels = SagaMapManager.Instance.Sectors[0].levels;
		SagaMapManager.LevelData boss = levels[10];
		boss.stars = 1;
		levels[10] = boss;
		GallerySelectHandler gallery = new GameObject("Gallery").AddComponent<GallerySelectHandler>();
		EngineLoop.Step(1f / 60f);
		gallery.ViewMovie(3);
		movie = GameObject.Find("Canvas").GetComponentInChildren<PopupMovieHandler>();
		Assert.Equal("1_Raffa(Clone)", movie.name);
		PlaysAndCloses(movie);
	}
}
