using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The job "progress is kept across restarts", at its lowest level: values masked by DataMaskManager go
/// through PlayerPrefs into the prefs file and come back after a restart, and the file shows neither
/// the plain keys nor the plain values.
/// </summary>
public class SaveTests
{
	[Fact]
	public void MaskedPrefsSurviveARestart()
	{
		string folder = Path.Combine(Path.GetTempPath(), "save-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
		EngineLoop.Reset();
		DataMaskManager.SetEncryptedInt("TotalCoins", 4817);
		DataMaskManager.SetEncryptedString("LastSelectedChar", "Geist");
		PlayerPrefs.Save();

		EngineLoop.Reset();
		Assert.Equal(4817, DataMaskManager.GetDecryptedInt("TotalCoins", 0));
		Assert.Equal("Geist", DataMaskManager.GetDecryptedString("LastSelectedChar", ""));

		string saved = string.Concat(Directory.GetFiles(folder).Select(File.ReadAllText));
		Assert.NotEmpty(saved);
		foreach (string plain in new[] { "TotalCoins", "4817", "LastSelectedChar", "Geist" })
			Assert.DoesNotContain(plain, saved);
	}
}
