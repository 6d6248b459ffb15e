using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The job "settings": haptic feedback, sound, language and controls chosen in the settings popup
/// (opened by UISceneHandler.DoSettings) are kept through SaveManager across a restart and change
/// what the game does.
/// </summary>
public class SettingsTests
{
	/// <summary>A (re)start of the program on the given prefs folder.</summary>
	static void Start(string folder)
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
		EngineLoop.Reset();
		SaveManager.Instance.SelfDestruct();
	}

	static string NewFolder()
	{
		return Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N"));
	}

	/// <summary>The settings popup opened from the main menu's button (UISceneHandler.DoSettings):
	/// the part at Image/path with its script T.</summary>
	static T Setting<T>(string path) where T : MonoBehaviour
	{
		SceneManager.LoadScene("MainMenu");
		EngineLoop.Step(0.02f);
		ShopTests.StartMenu(null).DoSettings();
		EngineLoop.Step(0.02f);
		return GameObject.Find("CanvasTransition/PopupSettings(Clone)/Image/" + path).GetComponent<T>();
	}

	static string Icon(MonoBehaviour button)
	{
		return button.transform.Find("Image").GetComponent<Image>().sprite.name;
	}

	[Fact]
	public void HapticOffIsKeptAndStopsVibration()
	{
		string folder = NewFolder();
		Start(folder);
		SettingsFeedback haptic = Setting<SettingsFeedback>("Horizontal/Feedback");
		Assert.Equal("img_feedback_on", Icon(haptic));
		FeedbackManager.Instance.NotifSuccess();
		Assert.Contains("vibrate", AndroidJavaObject.Calls);

		haptic.DoToggleFeedback();
		Assert.Equal("img_feedback_off", Icon(haptic));

		Start(folder);
		Assert.Equal("img_feedback_off", Icon(Setting<SettingsFeedback>("Horizontal/Feedback")));
		FeedbackManager.Instance.NotifSuccess();
		FeedbackManager.Instance.ImpactHeavy();
		Assert.DoesNotContain("vibrate", AndroidJavaObject.Calls);
	}

	[Fact]
	public void SoundOffIsKeptAndSilencesMusic()
	{
		string folder = NewFolder();
		Start(folder);
		AudioClip music = AudioClip.Create("bgm", 44100 * 60, 1, 44100, false);
		SettingsAudio sound = Setting<SettingsAudio>("Horizontal/Sound");
		AudioManager.Instance.PlayBackground(music);
		Assert.True(MusicPlaying());

		sound.DoToggleSound();
		Assert.Equal("img_audio_off", Icon(sound));
		Assert.False(MusicPlaying());

		// After a restart the menu's music stays silent until sound is turned on again.
		Start(folder);
		sound = Setting<SettingsAudio>("Horizontal/Sound");
		Assert.Equal("img_audio_off", Icon(sound));
		AudioManager.Instance.PlayBackground(music);
		Assert.False(MusicPlaying());

		sound.DoToggleSound();
		Assert.True(MusicPlaying());
		Assert.True(SaveManager.Instance.GetAudioOn());
	}

	static bool MusicPlaying()
	{
		foreach (AudioSource source in AudioManager.Instance.GetComponents<AudioSource>())
			if (source.isPlaying)
				return true;
		return false;
	}

	[Fact]
	public void LanguageChoiceIsKeptAndTranslatesTexts()
	{
		string folder = NewFolder();
		Start(folder);
		LanguageListHandler handler = Setting<LanguageListHandler>("Language");
		Assert.Equal("Rifle", Label("alien2_name").text);

		// The popup's language list, its change event wired to the handler as the editor wires it.
		Dropdown dropdown = handler.GetComponent<Dropdown>();
		dropdown.onValueChanged.AddListener(_ => handler.DoChangeLanguage());
		Assert.Equal(0, dropdown.value);
		dropdown.value = LocalizableText.Languages.IndexOf("Russian");
		EngineLoop.Step(0.02f);
		Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);

		Start(folder);
		Text label = Label("alien2_name");
		Assert.Equal("Стрелок", label.text);
		Assert.True(label.resizeTextForBestFit);
		Assert.Equal("roboto-medium", label.font.name);
	}

	/// <summary>A text with its LocalizableText key, as a scene's label is loaded.</summary>
	static Text Label(string key)
	{
		GameObject go = new GameObject("Label");
		go.SetActive(false);
		Text text = go.AddComponent<Text>();
		go.AddComponent<LocalizableText>().LocationKey = key;
		go.SetActive(true);
		return text;
	}

	[Fact]
	public void ControlsChoiceIsKeptAndSwitchesThePad()
	{
		string folder = NewFolder();
		Start(folder);
		Assert.True(ShowsOnScreenPad());
		// On a desktop player the on-screen pad is hidden at scale 0, also after the pause popup's
		// Controls choice (VirtualPadHandler.TogglePad); on a phone it has the chosen size.
		Transform pad = GameObject.Find("CanvasGamepad/Controls").transform;
		Assert.Equal(Vector3.zero, pad.localScale);
		pad.GetComponent<VirtualPadHandler>().TogglePad();
		GameObject.Find("CanvasTransition/PopupControls(Clone)").GetComponent<PopupControlsHandler>().UseKeys(5);
		Assert.Equal(Vector3.zero, pad.localScale);
		RuntimePlatform desktop = Application.platform;
		Application.platform = RuntimePlatform.Android;
		try
		{
			Start(folder);
			Assert.True(ShowsOnScreenPad());
			Assert.Equal(Vector3.one, GameObject.Find("CanvasGamepad/Controls").transform.localScale);
		}
		finally
		{
			Application.platform = desktop;
		}

		// The controls popup's touch choice (PopupControlsHandler.UseTouch).
		SaveManager.Instance.SetGamepad(0);
		Start(folder);
		Assert.False(ShowsOnScreenPad());
		Assert.Equal("img_touch_screen", Icon(Setting<SettingsControls>("Horizontal/Controls")));
	}

	/// <summary>A level's pad canvas as GamePauseHandler sets it up at the level's start: true when
	/// the on-screen pad shows and the touch joystick is hidden.</summary>
	static bool ShowsOnScreenPad()
	{
		CombatTests.BuildLevel(false);
		Transform gamepad = GameObject.Find("CanvasGamepad").transform;
		bool onScreen = gamepad.Find("Controls").gameObject.activeSelf;
		Assert.NotEqual(onScreen, gamepad.Find("Joy").gameObject.activeSelf);
		return onScreen;
	}
}
