using UnityEngine;

/// <summary>
/// The game's log line: handed on to the engine's Debug.Log.
/// </summary>
public static class Trace {

	public static void Log(string message) {
		Debug.Log(message);
	}
}
