using Rewired;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits on a popup that answers the back button. While one is open, Instance points at it and the
/// scene's own back handlers stand aside; a back press clicks the Button on this object.
/// </summary>
public class AndroidBackButtonPopup : MonoBehaviour {

	public static AndroidBackButtonPopup Instance { get; private set; }

	private Player _rePlayer;
	private int _openFrame;

	void OnEnable () {
		Instance = this;
		// The press that opened the popup is not taken as a press on it.
		_openFrame = Time.frameCount;
	}

	void OnDisable () {
		if (Instance == this) {
			Instance = null;
		}
	}

	void Start () {
		_rePlayer = ReInput.players.GetPlayer(0);
	}

	void Update () {
		if (Time.frameCount == _openFrame) {
			return;
		}
		if (_rePlayer.GetButtonDown("UICancel") || Input.GetKeyDown(KeyCode.Escape)) {
			Button button = GetComponent<Button>();
			if (button != null) {
				button.onClick.Invoke();
			}
		}
	}
}
