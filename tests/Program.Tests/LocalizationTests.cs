using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The job "localization": LocalizableText reads UI/Localization/translations.json and gives a key's
/// text in the chosen language; the language list of the options menu stores the choice, and the
/// units' saved progress, kept under their English names (SaveManager.GetEnglishName), stays theirs
/// in any language and after a restart.
/// </summary>
public class LocalizationTests
{
	static void Start(string name)
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N")));
		EngineLoop.Reset();
		SaveManager.Instance.SelfDestruct();
		SagaMapManager.Instance.SelfDestruct();
	}

	static Text LocalizedText(string key)
	{
		GameObject go = new GameObject(key);
		Text text = go.AddComponent<Text>();
		go.SetActive(false);
		go.AddComponent<LocalizableText>().LocationKey = key;
		go.SetActive(true);
		return text;
	}

	[Fact]
	public void LanguageListSwitchesTextsAndKeepsUnitProgress()
	{
		try
		{
			Start("lang");
			SceneManager.LoadScene("MainMenu");
			EngineLoop.Step(1f / 60f);

			// Progress made in English: unit 3 (Tank) bought and upgraded once.
			SaveManager.Instance.SetUnitUnlocked(3, true);
			SaveManager.Instance.AddUpgradeForUnit(3, 1);
			Assert.Equal("BOSS", LocalizedText("game_boss").text);

			// The options menu's language list, wired to its callback as in the scene.
			GameObject list = new GameObject("LanguageList");
			Dropdown dropdown = list.AddComponent<Dropdown>();
			LanguageListHandler handler = list.AddComponent<LanguageListHandler>();
			dropdown.onValueChanged.AddListener(_ => handler.DoChangeLanguage());
			EngineLoop.Step(1f / 60f);
			Assert.Equal(0, dropdown.value);

			dropdown.value = LocalizableText.Languages.IndexOf("Russian");
			Assert.Equal("Russian", LocalizableText.getCurrentLanguage());
			EngineLoop.Step(1f / 60f);
			Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
			Assert.Null(GameObject.Find("LanguageList"));

			Assert.Equal("БОСС", LocalizedText("game_boss").text);
			Assert.Equal("Танк", SaveManager.Instance.CharData[3].name);
			Assert.Equal("Tank", SaveManager.Instance.GetEnglishName(3));
			Assert.True(SaveManager.Instance.GetUnitUnlocked(3));
			Assert.Equal(1, SaveManager.Instance.GetUpgradeForUnit(3, 1));
			Assert.False(SaveManager.Instance.GetUnitUnlocked(4));

			// The choice and the progress survive a restart.
			SaveManager.Instance.SelfDestruct();
			EngineLoop.Reset();
			Assert.Equal("Танк", SaveManager.Instance.CharData[3].name);
			Assert.Equal("Russian", LocalizableText.getCurrentLanguage());
			Assert.True(SaveManager.Instance.GetUnitUnlocked(3));
			Assert.Equal(1, SaveManager.Instance.GetUpgradeForUnit(3, 1));
		}
		finally
		{
			// The managers built in Russian are dropped for the tests after this one.
			SaveManager.Instance.SelfDestruct();
			SagaMapManager.Instance.SelfDestruct();
		}
	}

	[Fact]
	public void SystemLanguageIsTheFirstRunDefaultAndUnknownKeysShowAsThemselves()
	{
		try
		{
			Application.systemLanguage = SystemLanguage.Portuguese;
			Start("syslang");
			Assert.Equal("Portuguese", LocalizableText.getCurrentLanguage());
			Assert.Equal("CHEFE", LocalizableText.getLocalTextAt("game_boss"));

			// The first read stores the default, so a later change of the system language does not
			// change the game's.
			Application.systemLanguage = SystemLanguage.Chinese;
			Assert.Equal("Portuguese", LocalizableText.getCurrentLanguage());

			// On a fresh install, a system language the table lacks falls back to English.
			Start("syslang");
			Assert.Equal("English", LocalizableText.getCurrentLanguage());
			Assert.Equal("BOSS", LocalizableText.getLocalTextAt("game_boss"));

			// A key missing from the table is shown as it is.
			Assert.Equal("no_such_key", LocalizableText.getLocalTextAt("no_such_key"));
		}
		finally
		{
			Application.systemLanguage = SystemLanguage.English;
			SaveManager.Instance.SelfDestruct();
			SagaMapManager.Instance.SelfDestruct();
		}
	}
}
