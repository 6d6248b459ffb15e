using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The job "progress is kept": coins, the endless record and a bought unit written through
/// SaveManager are read back by a new SaveManager after a restart from the same prefs folder.
/// </summary>
public class ProgressTests
{
	[Fact]
	public void ProgressSurvivesARestart()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "progress-" + Guid.NewGuid().ToString("N")));
		EngineLoop.Reset();
		SaveManager.Instance.SelfDestruct();

		Assert.Equal(0, SaveManager.Instance.GetCoins());
		Assert.False(SaveManager.Instance.GetUnitUnlocked(2));

		// The order of GameManager.EndScores and a unit purchase: AddCoins saves the prefs last.
		SaveManager.Instance.SetHighScoreEndless(5400, 7);
		SaveManager.Instance.SetUnitUnlocked(2, true);
		SaveManager.Instance.AddCoins(1250);

		SaveManager.Instance.SelfDestruct();
		EngineLoop.Reset();

		Assert.Equal(1250, SaveManager.Instance.GetCoins());
		Assert.Equal(5400, SaveManager.Instance.GetHighScoreEndless());
		Assert.Equal(7, SaveManager.Instance.GetHighLvlEndless());
		Assert.True(SaveManager.Instance.GetUnitUnlocked(2));
		Assert.False(SaveManager.Instance.GetUnitUnlocked(3));
	}
}
