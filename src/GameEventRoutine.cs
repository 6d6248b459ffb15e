using UnityEngine;

/// <summary>
/// Only logs when started.
/// </summary>
public class GameEventRoutine : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Debug.Log("NEW GAME EVENT MANAGER OBJECT");
	}
}
