// Stand-in for the engine's player: the engine loads the first scene and calls its scripts. Scenes
// are not written, so this builds only the objects the splash scene's scripts look up, then steps
// the frame loop until the splash hands over to the next scene.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Player
{
	static int Main()
	{
		string reached = Play();
		PlayerPrefs.Save();
		if (reached == null)
		{
			Console.WriteLine("The splash did not hand over to another scene.");
			return 1;
		}
		Console.WriteLine("Scene reached: " + reached);
		return 0;
	}

	/// <summary>
	/// Builds the splash scene and steps at most a minute of game time (the splash takes a few
	/// seconds); gives the name of the scene it handed over to, or null.
	/// </summary>
	public static string Play()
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
		// The ad service's session results reach the game through this receiver, placed in the splash scene.
		splash.AddComponent<FuseAdsReceiver>();
		splash.AddComponent<SplashScreenHandler>();

		for (int frame = 0; reached == null && frame < 60 * 60; frame++)
		{
			EngineLoop.Step(1f / 60f);
		}
		return reached;
	}
}
