// Stand-in for the engine's player: the engine loads the first scene and calls its scripts. Scenes
// are not written, so this builds only the objects the splash scene's scripts look up, then steps
// the frame loop until the splash hands over to the next scene.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Player
{
	static int Main()
	{
		string reached = null;
		SceneManager.sceneLoaded += (scene, mode) => reached = scene.name;

		var camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<UISceneHandler>();

		var splash = new GameObject("SplashScreen");
		foreach (string child in new[] { "Background", "Version", "Gaming" })
		{
			var part = new GameObject(child);
			part.AddComponent<RectTransform>();
			part.transform.SetParent(splash.transform, false);
		}
		splash.AddComponent<SplashScreenHandler>();

		// At most a minute of game time; the splash takes a few seconds.
		for (int frame = 0; reached == null && frame < 60 * 60; frame++)
		{
			EngineLoop.Step(1f / 60f);
		}
		PlayerPrefs.Save();
		if (reached == null)
		{
			Console.WriteLine("The splash did not hand over to another scene.");
			return 1;
		}
		Console.WriteLine("Scene reached: " + reached);
		return 0;
	}
}
