using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The job "room generation": GameManager's generator settings handed to the RoomManager on the
/// main camera, as GameManager.generateCurrentRoom does, build a chain of walled rooms with an
/// entrance and an exit under GameStage. The rooms of the chain meet only where each shares one
/// wall row or column with the next.
/// </summary>
public class RoomGenerationTests
{
	/// <summary>The RandomMission scene, whose generator the main camera holds.</summary>
	static RoomManager Scene(int seed)
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "rooms-" + Guid.NewGuid().ToString("N")));
		EngineLoop.Reset();
		UnityEngine.Random.InitState(seed);
		GameManager.Instance.SelfDestruct();
		CombatTests.BuildLevel(true);
		return Camera.main.GetComponent<RoomManager>();
	}

	[Fact]
	public void GeneratesRoomChainWithEntranceAndExit()
	{
		RoomManager RM = Scene(7);
		GameObject gameStage = GameObject.Find("GameStage");

		// A fresh GameManager holds the run-start tuning with an empty enemy pool; one step of the
		// generator settings (endless level 2) brings in the first enemy tier.
		GameManager gm = GameManager.Instance;
		gm.Mode = GameMode.ENDLESS;
		gm.AdvanceSurvivalWaves();
		Assert.Contains(gm.EnemyList, e => e.path == "Enemies/Soldier");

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

	/// <summary>
	/// The boss tuning (eight rooms) of the boss rush and of a sector's level 11, generated as a
	/// level scene's start (GameManager.OnSceneStart) generates it: over a few seeds a layout is
	/// found with RegenFlag clear, and no two rooms overlap by more than one wall row or column.
	/// </summary>
	[Fact]
	public void BossLevelsFindEightRoomsThatDoNotOverlap()
	{
		foreach (GameMode mode in new[] { GameMode.BOSSRUSH, GameMode.CAMPAIGN })
			for (int seed = 1; seed <= 4; seed++)
			{
				RoomManager RM = Scene(seed);
				GameManager gm = GameManager.Instance;
				gm.Mode = mode;
				gm.CurrentSector = 1;
				gm.CurrentLevel = 11;
				gm.OnSceneStart();

				Assert.False(RM.RegenFlag, mode + " " + seed);
				Bounds[] rooms = GameObject.Find("GameStage").GetComponentsInChildren<RoomBehaviour>().Select(r => r.GetComponent<BoxCollider2D>().bounds).ToArray();
				Assert.Equal(8, rooms.Length);
				for (int i = 0; i < rooms.Length; i++)
					for (int j = i + 1; j < rooms.Length; j++)
					{
						float x = Mathf.Min(rooms[i].max.x, rooms[j].max.x) - Mathf.Max(rooms[i].min.x, rooms[j].min.x);
						float y = Mathf.Min(rooms[i].max.y, rooms[j].max.y) - Mathf.Max(rooms[i].min.y, rooms[j].min.y);
						Assert.True(x <= 1 || y <= 1, mode + " " + seed + ": rooms " + i + " and " + j);
					}
			}
	}
}
