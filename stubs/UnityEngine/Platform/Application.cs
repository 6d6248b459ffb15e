// Stand-in for the rest of UnityEngine.Application (the core file has the data paths), RuntimePlatform
// and SystemLanguage: a desktop player in English at version "1.0". OpenURL and Quit open and quit
// nothing; they are recorded in OpenedURLs and QuitRequested (cleared by EngineLoop.Reset).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RuntimePlatform { WindowsPlayer = 2, Android = 11, LinuxPlayer = 13 }

	public enum SystemLanguage { Chinese = 6, English = 10, Portuguese = 28, Russian = 30, ChineseSimplified = 40 }

	public static partial class Application
	{
		static bool hooked;

		/// <summary>Settable here, so a test can take the mobile paths.</summary>
		public static RuntimePlatform platform { get; set; } =
			System.OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android; } }
		public static string version { get { return "1.0"; } }
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>Settable here, so a test can run in another language.</summary>
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		/// <summary>Stand-in: every URL passed to OpenURL, oldest first.</summary>
		public static readonly List<string> OpenedURLs = new List<string>();
		/// <summary>Stand-in: true once Quit was called.</summary>
		public static bool QuitRequested { get; private set; }

		public static void OpenURL(string url)
		{
			Hook();
			OpenedURLs.Add(url);
		}

		public static void Quit()
		{
			Hook();
			QuitRequested = true;
		}

		/// <summary>Scenes are not written, so every scene counts as loadable.</summary>
		public static bool CanStreamedLevelBeLoaded(string levelName) { return true; }

		static void Hook()
		{
			if (hooked) return;
			hooked = true;
			EngineLoop.Resetting += () => { OpenedURLs.Clear(); QuitRequested = false; };
		}
	}
}
