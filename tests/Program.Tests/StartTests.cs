using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The start: the splash scene sets up the services and hands a first play over to the campaign
/// map, and a returning player (controls chosen) over to the main menu.
/// </summary>
public class StartTests
{
	[Fact]
	public void SplashHandsOverToMapThenToMenu()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N")));
		EngineLoop.Reset();
		SaveManager.Instance.SelfDestruct();

		Assert.Equal("MapScreen", Player.Play());
		Assert.Equal(GameMode.CAMPAIGN, GameManager.Instance.Mode);

		SaveManager.Instance.SetGamepad(0);
		SaveManager.Instance.SelfDestruct();
		EngineLoop.Reset();

		Assert.Equal("MainMenu", Player.Play());
		Assert.Equal(GameMode.ENDLESS, GameManager.Instance.Mode);
	}
}
