using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

/// <summary>
/// The job "campaign unlock": finishing the boss level 11 of sector 1 opens level 1 of sector 2,
/// and that survives SaveSectors and a restart.
/// </summary>
public class CampaignTests
{
	[Fact]
	public void FinishingSectorOneOpensSectorTwo()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "campaign-" + Guid.NewGuid().ToString("N")));
		EngineLoop.Reset();
		SaveManager.Instance.SelfDestruct();
		SagaMapManager.Instance.SelfDestruct();
		GameManager.Instance.SelfDestruct();

		// The level scene, whose objects the sector-end movie (GameEventManager.StoryUnlockAlien) uses.
		CombatTests.BuildLevel(false);

		Assert.False(SagaMapManager.Instance.Sectors[1].unlocked);
		Assert.False(SagaMapManager.Instance.Sectors[1].levels[0].unlocked);
		Assert.Equal(1, SagaMapManager.Instance.LastSector);

		GameManager.Instance.Mode = GameMode.CAMPAIGN;
		GameManager.Instance.CurrentSector = 1;
		GameManager.Instance.CurrentLevel = 11;
		GameManager.Instance.UpdateCampaignLevels();

		Assert.Contains(Analytics.Events, e => e.Key == "Campaign Unlock" && (int)e.Value["sector"] == 2 && (int)e.Value["level"] == 1);

		SagaMapManager.Instance.SelfDestruct();
		SaveManager.Instance.SelfDestruct();
		EngineLoop.Reset();

		SagaMapManager.SectorData sector2 = SagaMapManager.Instance.Sectors[1];
		Assert.True(sector2.unlocked);
		Assert.True(sector2.levels[0].unlocked);
		Assert.False(sector2.levels[1].unlocked);
		Assert.Equal(1, sector2.lastLevel);
		Assert.Equal(2, SagaMapManager.Instance.LastSector);
		Assert.False(SagaMapManager.Instance.Sectors[2].unlocked);
		// The sector's alien is handed out with it.
		Assert.True(SaveManager.Instance.GetUnitUnlocked(1));
	}
}
