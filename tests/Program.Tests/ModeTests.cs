using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The job "game modes": the menu's starts of an endless run (through the skip-stage popup), a boss
/// rush and a survival run set GameManager's mode and load the scene it names after the loading
/// transition, with the mode's own level counters: skipped endless levels, the boss rush's rooms and
/// enemy order, survival waves advanced by EnemyWaveManager.
/// </summary>
public class ModeTests
{
	static UISceneHandler MenuScene(string name)
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N")));
		EngineLoop.Reset();
		UnityEngine.Random.InitState(11);
		SaveManager.Instance.SelfDestruct();
		GameManager.Instance.SelfDestruct();
		// The unit picked on the character select screen.
		GameManager.Instance.SetStarter(1);
		SceneManager.LoadScene("MainMenu");
		EngineLoop.Step(1f / 60f);

		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		UISceneHandler handler = camera.AddComponent<UISceneHandler>();
		CanvasTransition();
		EngineLoop.Step(1f / 60f);
		return handler;
	}

	/// <summary>The menu scene's loading transition: two doors and the loading panel.</summary>
	static GameObject CanvasTransition()
	{
		GameObject canvas = new GameObject("CanvasTransition");
		canvas.AddComponent<Canvas>();
		GameObject Part(string name, Transform parent)
		{
			GameObject part = new GameObject(name);
			part.AddComponent<RectTransform>();
			part.AddComponent<Image>();
			part.transform.SetParent(parent, false);
			return part;
		}
		GameObject fade = Part("LoadingFade", canvas.transform);
		foreach (string child in new[] { "Bar", "BarBG", "Dim" })
			Part(child, fade.transform);
		Part("Text", fade.transform).AddComponent<Text>();
		LoadingTransition transition = canvas.AddComponent<LoadingTransition>();
		transition.InitialOut = false;
		transition.DoorLeft = Part("DoorLeft", canvas.transform);
		transition.DoorRight = Part("DoorRight", canvas.transform);
		transition.FadeLoad = fade;
		return canvas;
	}

	/// <summary>Steps through the 0.7 s transition and the frame the scene load takes.</summary>
	static string SceneAfterTransition()
	{
		EngineLoop.Run(0.75f);
		EngineLoop.Step(1f / 60f);
		return SceneManager.GetActiveScene().name;
	}

	[Fact]
	public void EndlessRunStartsAtTheSkippedLevel()
	{
		MenuScene("endless");
		SaveManager.Instance.AddCoins(120);
		GameObject popup = new GameObject("PopupSkipStage");
		GameObject image = new GameObject("Image");
		image.transform.SetParent(popup.transform, false);
		foreach (string label in new[] { "Level", "Coins" })
		{
			GameObject text = new GameObject(label);
			text.AddComponent<Text>();
			text.transform.SetParent(image.transform, false);
		}
		SkipStageHandler skip = popup.AddComponent<SkipStageHandler>();
		EngineLoop.Step(1f / 60f);

		skip.OnSkip(8);
		skip.OnStartGame();
		Assert.Equal("RandomMission", SceneAfterTransition());

		GameManager gm = GameManager.Instance;
		Assert.Equal(GameMode.ENDLESS, gm.Mode);
		Assert.Equal(20, SaveManager.Instance.GetCoins());
		// Level 8 with the settings of having played up to it, and coins worth double.
		Assert.Equal(8, gm.CurrentLevel);
		Assert.Equal(8, gm.LevelScale());
		Assert.Equal(0, gm.SkippedLevels);
		Assert.Equal(2f, gm.CoinMultiplier);
		Assert.Equal(9, gm.RoomsMin);
		Assert.Contains(gm.EnemyList, e => e.path == "Enemies/ShieldSpec");
	}

	[Fact]
	public void BossRushStartsWithLongerRunsAndMeetsEachBossOnceARound()
	{
		UISceneHandler menu = MenuScene("bossrush");
		menu.StartBossGameManager();
		Assert.Equal("RandomMission", SceneAfterTransition());

		GameManager gm = GameManager.Instance;
		Assert.Equal(GameMode.BOSSRUSH, gm.Mode);
		Assert.Equal(1, gm.CurrentLevel);
		Assert.Equal(6, gm.LevelScale());
		Assert.Equal(10, gm.RoomsMin);
		Assert.Equal(12, gm.RoomsMax);

		float[] bosses = Enumerable.Range(0, 5).Select(_ => gm.NextBossEnemy()).ToArray();
		Assert.Equal(new[] { 0.2f, 0.4f, 0.6f, 0.8f, 1f }, bosses.OrderBy(b => b).Select(b => (float)Math.Round(b, 2)));
	}

	[Fact]
	public void SurvivalRunAdvancesWavesAndSendsARescuedUnitEveryFourth()
	{
		UISceneHandler menu = MenuScene("survival");
		menu.StartSurvivalGameManager();
		string arena = SceneAfterTransition();
		Assert.Matches("^AL[1-7]$", arena);

		GameManager gm = GameManager.Instance;
		Assert.Equal(GameMode.SURVIVAL, gm.Mode);
		Assert.Equal(1, gm.CurrentLevel);
		Assert.Equal(5, gm.LevelScale());
		Assert.InRange(gm.TileSet, 1, 5);

		// The arena's objects that the wave manager uses; with no spawners every wave is cleared.
		GameObject stage = CombatTests.BuildLevel(false);
		Text lvlText = GameObject.Find("CanvasUI/LVL").GetComponent<Text>();
		new GameObject("Objects").transform.SetParent(stage.transform, false);
		GameObject entrance = new GameObject("Entrance");
		entrance.transform.SetParent(stage.transform, false);
		new GameObject("Waves").AddComponent<EnemyWaveManager>().Spawners = new EnemySpawner[0];

		for (int i = 0; i < 60 * 10 && gm.CurrentLevel < 3; i++)
			EngineLoop.Step(1f / 60f);
		Assert.Equal(3, gm.CurrentLevel);
		Assert.Equal("WAVE 3", lvlText.text);
		Assert.Null(GameObject.Find("GameStage/Objects/RescuedUnit"));

		for (int i = 0; i < 60 * 10 && gm.CurrentLevel < 4; i++)
			EngineLoop.Step(1f / 60f);
		EngineLoop.Run(0.1f);
		Assert.Equal("WAVE 4", lvlText.text);
		Assert.Equal(8, gm.LevelScale());
		Assert.Contains(gm.EnemyList, e => e.path == "Enemies/ShieldSpec");
		Assert.NotNull(GameObject.Find("GameStage/Objects/RescuedUnit"));
		Assert.False(entrance.activeSelf);
	}
}
