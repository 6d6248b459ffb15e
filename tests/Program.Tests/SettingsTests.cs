using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The job "settings": haptic feedback, sound, language and controls chosen in the settings are
/// kept through SaveManager across a restart and change what the game does.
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

	/// <summary>A settings button: the script T on an object with an "Image" child.</summary>
	static T Button<T>() where T : MonoBehaviour
	{
		GameObject button = new GameObject(typeof(T).Name);
		new GameObject("Image").AddComponent<Image>().transform.SetParent(button.transform, false);
		T script = button.AddComponent<T>();
		EngineLoop.Step(0.02f);
		return script;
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
		FeedbackManager.Instance.Initialize();
		SettingsFeedback haptic = Button<SettingsFeedback>();
		Assert.Equal("img_feedback_on", Icon(haptic));
		FeedbackManager.Instance.NotifSuccess();
		Assert.Contains("vibrate", AndroidJavaObject.Calls);

		haptic.DoToggleFeedback();
		Assert.Equal("img_feedback_off", Icon(haptic));

		Start(folder);
		FeedbackManager.Instance.Initialize();
		Assert.Equal("img_feedback_off", Icon(Button<SettingsFeedback>()));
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
		new GameObject("AudioManager").AddComponent<AudioManager>();
		EngineLoop.Step(0.02f);
		SettingsAudio sound = Button<SettingsAudio>();
		AudioManager.Instance.PlayBackground(music);
		Assert.True(MusicPlaying());

		sound.DoToggleSound();
		Assert.Equal("img_audio_off", Icon(sound));
		Assert.False(MusicPlaying());

		// After a restart the menu's music stays silent until sound is turned on again.
		Start(folder);
		SceneManager.LoadScene("MainMenu");
		EngineLoop.Step(0.02f);
		new GameObject("AudioManager").AddComponent<AudioManager>();
		EngineLoop.Step(0.02f);
		sound = Button<SettingsAudio>();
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
		SceneManager.LoadScene("MainMenu");
		EngineLoop.Step(0.02f);
		Assert.Equal("Rifle", Label("alien2_name").text);

		// The settings' language list, its change event wired to the handler as in the scene.
		GameObject list = new GameObject("LanguageList");
		Dropdown dropdown = list.AddComponent<Dropdown>();
		LanguageListHandler handler = list.AddComponent<LanguageListHandler>();
		dropdown.onValueChanged.AddListener(_ => handler.DoChangeLanguage());
		EngineLoop.Step(0.02f);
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

		// The controls popup's touch choice (PopupControlsHandler.UseTouch).
		SaveManager.Instance.SetGamepad(0);
		Start(folder);
		Assert.False(ShowsOnScreenPad());
		Assert.Equal("img_touch_screen", Icon(Button<SettingsControls>()));
	}

	/// <summary>The level's pad canvas set up as GamePauseHandler does it: true when the on-screen
	/// pad shows and the touch joystick is hidden.</summary>
	static bool ShowsOnScreenPad()
	{
		GameObject transition = new GameObject("CanvasTransition");
		Transform image = transition.transform;
		foreach (string part in new[] { "Popup", "PausePopup", "Image", "Controls" })
		{
			GameObject child = new GameObject(part);
			child.transform.SetParent(image, false);
			image = child.transform;
		}
		new GameObject("Image").AddComponent<Image>().transform.SetParent(image, false);
		GameObject gamepad = new GameObject("CanvasGamepad");
		GameObject controls = new GameObject("Controls");
		controls.transform.SetParent(gamepad.transform, false);
		new GameObject("Joy").transform.SetParent(gamepad.transform, false);
		controls.AddComponent<VirtualPadHandler>().Init();
		bool onScreen = controls.activeSelf;
		Assert.NotEqual(onScreen, gamepad.transform.Find("Joy").gameObject.activeSelf);
		return onScreen;
	}
}
