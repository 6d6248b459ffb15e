// Stand-in for UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode): scenes are not
// written, so a load empties the scene (keeping DontDestroyOnLoad objects) at the start of the next
// frame, renames it and raises sceneLoaded.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public partial struct Scene : IEquatable<Scene>
	{
		internal const int DontDestroyHandle = -1;
		static int activeHandle = 1;
		static string activeName = "";

		int sceneHandle;
		string sceneName;

		internal static int ActiveHandle { get { return activeHandle; } }

		internal static Scene Active { get { return new Scene { sceneHandle = activeHandle, sceneName = activeName }; } }

		internal static void Open(string name)
		{
			activeHandle++;
			activeName = name;
		}

		internal static void Reset()
		{
			activeHandle = 1;
			activeName = "";
		}

		public string name { get { return sceneName; } }

		public GameObject[] GetRootGameObjects()
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in EngineLoop.LiveObjects())
				if (go.transform.parent == null && go.sceneHandle == sceneHandle) roots.Add(go);
			return roots.ToArray();
		}

		public static bool operator ==(Scene a, Scene b) { return a.sceneHandle == b.sceneHandle; }
		public static bool operator !=(Scene a, Scene b) { return a.sceneHandle != b.sceneHandle; }

		public bool Equals(Scene other) { return sceneHandle == other.sceneHandle; }
		public override bool Equals(object other) { return other is Scene s && Equals(s); }
		public override int GetHashCode() { return sceneHandle; }
	}

	public static partial class SceneManager
	{
		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() { return Scene.Active; }

		/// <summary>Takes effect at the start of the next frame.</summary>
		public static void LoadScene(string sceneName) { EngineLoop.RequestScene(sceneName); }

		/// <summary>The scene is named after the path's last part ("Sectors/Sector2/S2L5" gives "S2L5").</summary>
		internal static void Activate(string path)
		{
			Scene.Open(path.Substring(path.LastIndexOf('/') + 1));
			Action<Scene, LoadSceneMode> handlers = sceneLoaded;
			if (handlers == null) return;
			foreach (Action<Scene, LoadSceneMode> h in handlers.GetInvocationList())
			{
				try { h(Scene.Active, LoadSceneMode.Single); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		internal static void Reset()
		{
			sceneLoaded = null;
			Scene.Reset();
		}
	}
}
