using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The job "room generation": GameManager's generator settings handed to the RoomManager on the
/// main camera, as GameManager.generateCurrentRoom does, build a chain of walled rooms with an
/// entrance and an exit under GameStage.
/// </summary>
public class RoomGenerationTests
{
	[Fact]
	public void GeneratesRoomChainWithEntranceAndExit()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "rooms-" + Guid.NewGuid().ToString("N")));
		EngineLoop.Reset();
		UnityEngine.Random.InitState(7);
		GameManager.Instance.SelfDestruct();

		// The RandomMission scene's objects that the generator and the level counter use.
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<RoomManager>();
		GameObject gameStage = new GameObject("GameStage");
		GameObject canvasUI = new GameObject("CanvasUI");
		new GameObject("LVL").AddComponent<Text>().transform.SetParent(canvasUI.transform);

		// A fresh GameManager holds the run-start tuning with an empty enemy pool; one step of the
		// generator settings (endless level 2) brings in the first enemy tier.
		GameManager gm = GameManager.Instance;
		gm.Mode = GameMode.ENDLESS;
		gm.AdvanceSurvivalWaves();
		Assert.Contains(gm.EnemyList, e => e.path == "Enemies/Soldier");

		RoomManager RM = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<RoomManager>();
		RM.MakeStageAssets(gm.TileSet);
		RM.EnemyBias = gm.EnemyBias;
		RM.EnemyList = gm.EnemyList;
		RM.SpawnMin = gm.SpawnMin;
		RM.SpawnMax = gm.SpawnMax;
		RM.SensorBias = gm.SensorBias;
		RM.ReactorBias = gm.ReactorBias;
		RM.WidthMin = gm.WidthMin;
		RM.WidthMax = gm.WidthMax;
		RM.HeightMin = gm.HeightMin;
		RM.HeightMax = gm.HeightMax;
		RM.RoomsMin = gm.RoomsMin;
		RM.RoomsMax = gm.RoomsMax;
		RM.EnemiesMin = gm.EnemiesMin;
		RM.EnemiesMax = gm.EnemiesMax;
		RM.ObstacleBias = gm.ObstacleBias;
		RM.HorizontalRoomBias = gm.HorizontalRoomBias;
		RM.RescueBias = gm.RescueBias;
		RM.Generate(GameObject.Find("GameStage"));

		RoomBehaviour[] rooms = gameStage.GetComponentsInChildren<RoomBehaviour>();
		Assert.InRange(rooms.Length, gm.RoomsMin, gm.RoomsMax);
		foreach (RoomBehaviour room in rooms)
		{
			Assert.StartsWith("ROOM_", room.name);
			Assert.NotEmpty(room.GetComponentsInChildren<WallProperties>());
		}

		GameObject entrance = GameObject.Find("Entrance");
		Assert.NotNull(entrance);
		Assert.Equal("ROOM_0", entrance.transform.parent.name);
		Assert.Equal(entrance.transform.position, RM.EntrancePos);
		Assert.NotNull(GameObject.Find("GameStage/ROOM_" + (rooms.Length - 1) + "/Exit"));

		Assert.Equal(rooms.Sum(r => r.EnemyCount), RM.EnemiesCurrent);
		Assert.True(RM.EnemiesCurrent > 0);

		// A scout's summon (EnemyScoutSpawn.Summon) teleports an enemy of the pool into a middle
		// room; it arrives 0.6 s later.
		RoomBehaviour middle = rooms[rooms.Length / 2];
		int counted = RM.EnemiesCurrent;
		middle.SpawnEnemy();
		Assert.Equal(counted + 1, RM.EnemiesCurrent);
		EngineLoop.Run(1f);
		GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
		Assert.Contains(enemies, e => e.transform.parent == middle.transform);
		foreach (GameObject enemy in enemies)
		{
			Assert.Contains(gm.EnemyList, e => enemy.name == e.path.Substring("Enemies/".Length) + "(Clone)");
			Assert.NotNull(enemy.transform.parent.GetComponent<RoomBehaviour>());
		}
	}
}
