using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The job "a campaign level from the map to the next level": the map's level popup
/// (LevelSelectHandler, LevelButtonHandler) starts a level of a sector through GameManager, the
/// fixed scene "Sectors/SectorN/SNLm" loads and starts (GameManager.OnSceneStart), the exit ends it
/// (GameEventManager.ExitStage, PostStoryHandler: stars, score, the next level unlocked), Next
/// loads the next fixed scene (GameManager.OnSceneEnd, GameEventManager.EndCampaignLevel) and Quit
/// goes back to the map, where the next level is open. The tutorial: after the controls choice
/// (SagaMapHandler's first visit, or ControlInit) the Tutorial scene runs and its exit leads back
/// to where it was asked; the saved choice marks it done. The rules beneath: level 11 is a
/// generated room with the boss tuning, and past it an unbought next sector asks for the purchase
/// first (closing that returns to the map).
/// </summary>
public class CampaignFlowTests
{
	const float Frame = 1f / 60f;

	// ---- set-up ----

	static void Begin(string name)
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "flow-" + name + "-" + Guid.NewGuid().ToString("N")));
		EngineLoop.Reset();
		SaveManager.Instance.SelfDestruct();
		SagaMapManager.Instance.SelfDestruct();
		GameManager.Instance.SelfDestruct();
		DialogManager.Instance.Destroy();
		// No daily story popup holds up the level's end.
		DailyManager.Instance.DidDailyStory = 2;
	}

	/// <summary>The shared objects of a menu scene: camera, selector, dialog canvas and a working
	/// loading transition.</summary>
	static void Common()
	{
		ShopTests.StartMenu(null);
		ShopTests.Ui("CanvasDialog", typeof(Canvas));
		ShopTests.Ui("CanvasTransition/LoadingFade", typeof(Image));
		foreach (string part in new[] { "Bar", "BarBG", "Dim", "Text" })
			ShopTests.Ui("CanvasTransition/LoadingFade/" + part, typeof(Image));
		LoadingTransition transition = ShopTests.Ui("CanvasTransition", typeof(LoadingTransition)).GetComponent<LoadingTransition>();
		transition.InitialOut = false;
		transition.DoorLeft = ShopTests.Ui("CanvasTransition/DoorLeft", typeof(Image));
		transition.DoorRight = ShopTests.Ui("CanvasTransition/DoorRight", typeof(Image));
		transition.FadeLoad = GameObject.Find("CanvasTransition/LoadingFade");
	}

	/// <summary>The map screen (the tutorial done) with its closed level popup of two level buttons.</summary>
	static LevelSelectHandler Map()
	{
		Assert.Equal("MapScreen", SceneManager.GetActiveScene().name);
		GameManager.Instance.FirstTutorial = true;
		Common();
		ShopTests.Ui("Canvas/Spinner");
		new GameObject("Map").AddComponent<SagaMapHandler>();
		for (int n = 1; n <= 2; n++)
		{
			GameObject button = ShopTests.Ui("LevelSelect/Levels/Level" + n, typeof(Button), typeof(LevelButtonHandler));
			button.GetComponent<LevelButtonHandler>().Level = n;
			foreach (string part in new[] { "1", "2", "3", "Lock" })
				ShopTests.Ui("LevelSelect/Levels/Level" + n + "/" + part, typeof(Image));
		}
		GameObject popup = GameObject.Find("LevelSelect");
		LevelSelectHandler handler = popup.AddComponent<LevelSelectHandler>();
		popup.SetActive(false);
		EngineLoop.Step(Frame);
		return handler;
	}

	static bool Open(LevelSelectHandler map, int level)
	{
		return map.transform.Find("Levels/Level" + level).GetComponent<Button>().interactable;
	}

	/// <summary>A level scene (CombatTests.BuildLevel) with a fixed one's entrance on a floor and
	/// its exit door, or, with <paramref name="generated"/>, the room generator. Returns the stage.</summary>
	static GameObject BuildLevel(bool generated = false)
	{
		GameObject stage = CombatTests.BuildLevel(generated);
		if (!generated)
			FixedRoom(stage);
		return stage;
	}

	/// <summary>A fixed scene's room: its area, a floor under the entrance and the exit door there.</summary>
	static void FixedRoom(GameObject stage)
	{
		GameObject entrance = new GameObject("Entrance");
		entrance.transform.SetParent(stage.transform);
		// The room's area: units outside every room die.
		GameObject room = new GameObject("Room");
		room.layer = LayerMask.NameToLayer("Rooms");
		room.transform.SetParent(stage.transform);
		BoxCollider2D area = room.AddComponent<BoxCollider2D>();
		area.size = new Vector2(40f, 20f);
		area.isTrigger = true;
		GameObject floor = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("LevelDesign/GameStage/Walls/Wall"), stage.transform);
		floor.transform.position = new Vector3(0f, -1.1f, 0f);
		floor.transform.localScale = new Vector3(30f, 1f, 1f);
		GameObject exit = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("ExitDoor"), stage.transform);
		exit.name = "Exit";
		exit.transform.position = new Vector3(0f, 0.9f, 0f);
	}

	/// <summary>A level scene started as PreloaderFinished starts it; returns the hero.</summary>
	static GameObject Level(bool generated = false)
	{
		BuildLevel(generated);
		GameManager.Instance.OnSceneStart();
		EngineLoop.Step(Frame);
		return GameObject.FindGameObjectWithTag("Player");
	}

	static void Jump()
	{
		Input.Press(KeyCode.Space);
		EngineLoop.Step(0.02f);
		Input.Release(KeyCode.Space);
	}

	/// <summary>The Tutorial scene: a level whose own hero stands at GameStage/PlayerControl.</summary>
	static void Tutorial()
	{
		Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
		GameObject stage = BuildLevel();
		GameObject player = GameManager.Instance.CreateAlien(0);
		player.name = "PlayerControl";
		player.transform.SetParent(stage.transform);
		player.SetActive(true);
		player.SetVisible(true);
		GameManager.Instance.OnSceneStart();
		EngineLoop.Run(0.5f);
	}

	static bool Logged(string ftueStep)
	{
		return Analytics.Events.Any(e => e.Key == "FTUE" && (string)e.Value["step"] == ftueStep);
	}

	/// <summary>
	/// A first play's campaign map (the splash hands a first play to the map in campaign mode,
	/// SplashScreenHandler.DoStoryTransition) with sector 1's levels shown.
	/// </summary>
	static LevelSelectHandler OpenMap(string folder)
	{
		Begin(folder);
		GameManager.Instance.Mode = GameMode.CAMPAIGN;
		SceneManager.LoadScene("MapScreen");
		EngineLoop.Step(Frame);
		LevelSelectHandler map = Map();
		map.PopUpLevels(1);
		return map;
	}

	static PostStoryHandler Post()
	{
		return GameObject.Find("CanvasUI").GetComponent<PostStoryHandler>();
	}

	// ---- tests ----

	[Fact]
	public void MapStartsALevelWhoseExitOpensTheNextOneOnTheMap()
	{
		LevelSelectHandler map = OpenMap("level");
		Assert.True(Open(map, 1));
		Assert.False(Open(map, 2));

		// Level 1's button loads the sector's fixed scene with the chosen unit.
		map.LoadLevel(1);
		EngineLoop.Run(1f);
		Assert.Equal("S1L1", SceneManager.GetActiveScene().name);
		GameObject hero = Level();
		Assert.NotNull(hero);
		Assert.Equal("1 - 1", GameObject.Find("CanvasUI/LVL").GetComponent<Text>().text);
		Assert.Equal(GameObject.Find("GameStage").transform, hero.transform.parent);

		// Coins picked up, then a jump at the exit: three stars, the score kept, level 2 open.
		GameManager.Instance.AddScore(50);
		EngineLoop.Run(0.5f);
		Jump();
		EngineLoop.Run(4f);
		SagaMapManager.SectorData sector = SagaMapManager.Instance.Sectors[0];
		Assert.Equal((3, 50), (sector.levels[0].stars, sector.levels[0].score));
		Assert.True(sector.levels[1].unlocked);
		Assert.Equal(2, sector.lastLevel);
		Assert.Equal(100, SaveManager.Instance.GetCoins());
		Assert.True(GameObject.Find("CanvasTransition/Popup/PostStoryPopup/Next").activeSelf);

		// Next: the hero is carried into level 2's fixed scene.
		Post().OnNextLevel();
		EngineLoop.Run(1f);
		Assert.Equal("S1L2", SceneManager.GetActiveScene().name);
		Assert.True(hero != null);
		Assert.Same(hero, Level());
		Assert.Equal("1 - 2", GameObject.Find("CanvasUI/LVL").GetComponent<Text>().text);

		// Quit goes back to the map, banking the run's coins; there level 2 is open.
		GameObject.Find("CanvasUI").GetComponent<GamePauseHandler>().QuitGame();
		EngineLoop.Run(1f);
		Assert.Equal(150, SaveManager.Instance.GetCoins());
		map = Map();
		map.PopUpLevels(1);
		Assert.True(Open(map, 2));
		map.LoadLevel(2);
		EngineLoop.Run(1f);
		Assert.Equal("S1L2", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void TutorialAfterTheControlsChoiceEndsWhereItWasAsked()
	{
		// A first play on the map: the intro, then the controls choice starts the tutorial.
		Begin("tutorial");
		GameManager.Instance.Mode = GameMode.CAMPAIGN;
		SceneManager.LoadScene("MapScreen");
		EngineLoop.Step(Frame);
		Common();
		new GameObject("Map").AddComponent<SagaMapHandler>();
		EngineLoop.Run(4f);
		GameObject.Find("CanvasTransition/PopupControls").GetComponent<PopupControlsHandler>().UseTouch();
		EngineLoop.Run(1f);
		Assert.False(SaveManager.Instance.FirstPlay());

		// Its exit leads back to the map, in campaign mode.
		Tutorial();
		Jump();
		EngineLoop.Run(3f);
		Assert.Equal("MapScreen", SceneManager.GetActiveScene().name);
		Assert.Equal(GameMode.CAMPAIGN, GameManager.Instance.Mode);
		Assert.True(Logged("Finish Tutorial"));

		// A first play that meets ControlInit is asked too; that tutorial ends on the main menu.
		Begin("controlinit");
		SceneManager.LoadScene("MainMenu");
		EngineLoop.Step(Frame);
		Common();
		new GameObject("ControlInit").AddComponent<ControlInit>();
		EngineLoop.Step(Frame);
		GameObject.Find("CanvasTransition/PopupControls").GetComponent<PopupControlsHandler>().UseKeys(3);
		EngineLoop.Run(1f);
		Tutorial();
		Jump();
		EngineLoop.Run(3f);
		Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
		Assert.Equal(GameMode.ENDLESS, GameManager.Instance.Mode);

		// The choice made, ControlInit asks no more.
		Common();
		new GameObject("ControlInit").AddComponent<ControlInit>();
		EngineLoop.Step(Frame);
		Assert.Null(GameObject.Find("CanvasTransition/PopupControls"));
	}

	[Fact]
	public void BossLevelIsAGeneratedRoomAndAnUnboughtNextSectorAsksFirst()
	{
		LevelSelectHandler map = OpenMap("boss");

		// Level 11 is no fixed scene: a generated room with the boss tuning, no soldiers (only alarms).
		map.LoadLevel(11);
		EngineLoop.Run(1f);
		Assert.Equal("RandomMission", SceneManager.GetActiveScene().name);
		GameObject hero = Level(true);
		Assert.NotNull(hero);
		Assert.Equal("1 - 11", GameObject.Find("CanvasUI/LVL").GetComponent<Text>().text);
		Assert.Equal(8, UnityEngine.Object.FindObjectsOfType<RoomBehaviour>().Length);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<EnemyAIBase>());

		// Cleared, it opens sector 2; Next there, with sector 2 not bought, asks for the purchase
		// and closing that goes back to the map.
		Post().OpenPopup(hero, true);
		EngineLoop.Run(3f);
		Assert.True(SagaMapManager.Instance.Sectors[1].levels[0].unlocked);
		Post().OnNextLevel();
		EngineLoop.Run(1f);
		Assert.Equal("RandomMission", SceneManager.GetActiveScene().name);
		PopupPurchaseStoryHandler purchase = GameObject.Find("CanvasTransition").GetComponentInChildren<PopupPurchaseStoryHandler>();
		Assert.NotNull(purchase);
		purchase.GetComponent<PopupConfirmHandler>().OnCancel();
		EngineLoop.Run(1.5f);
		Assert.Equal("MapScreen", SceneManager.GetActiveScene().name);
		Assert.False(SagaMapManager.Instance.Sectors[1].purchased);
	}
}
