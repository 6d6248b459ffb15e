using UnityEngine;


public class RandomMissionUILoader : MonoBehaviour
{
	private GameObject _randomUI;

	/// <summary>
	/// Runs in Awake so the canvases exist before other scripts look them up by name.
	/// </summary>
	void Awake()
	{
		_randomUI = Instantiate(Resources.Load("UI/InGame/RandomMissionUI")) as GameObject;
		// Replaces Unity's "(Clone)" suffix so the object can be found under this name.
		_randomUI.name = "RandomMissionUI";
		_randomUI.transform.Find("CanvasGamepad").gameObject.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay; // this assumes camera always follows character.
		_randomUI.transform.Find("CanvasUI").gameObject.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay; // this assumes camera always follows character.
		_randomUI.transform.Find("CanvasTransition").gameObject.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay; // this assumes camera always follows character.
		// CanvasDialog keeps its own render mode, and only its camera is pointed at Camera.main.
		_randomUI.transform.Find("CanvasDialog").gameObject.GetComponent<Canvas>().worldCamera = Camera.main;
	}

	// Use this for initialization
	void Start() {}
	
	// Update is called once per frame
	void Update() {}
}
