/*
 * Asks the player to pick gamepad or swipe controls, saves the choice, logs it and closes through
 * the PopupConfirmHandler on the same object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class PopupControlsHandler : MonoBehaviour {

	private void Start() {
        UISelector.Instance.SelectOnPopup(this.gameObject, this.gameObject.transform.Find("Image/Small").gameObject);
	}

	/// <summary>
	/// padSize is saved as given; the swipe choice saves 0 instead.
	/// </summary>
	public void UseKeys(int padSize) {
		SaveManager.Instance.SetGamepad(padSize);
		AnalyticsManager.Instance.LogFTUEGeneric("Control Choice", "Gamepad");
		AnalyticsManager.Instance.LogButtonEvent("Gamepad");
		close();
	}

	public void UseTouch() {
		SaveManager.Instance.SetGamepad(0);
		AnalyticsManager.Instance.LogFTUEGeneric("Control Choice", "Swipe");
		AnalyticsManager.Instance.LogButtonEvent("Swipe");
		close();
	}

	private void close() {
		// The confirm action runs before the close, then UI focus is handed back by UISelector.
		this.gameObject.GetComponent<PopupConfirmHandler>().OnConfirm();
		this.gameObject.GetComponent<PopupConfirmHandler>().ClosePopup();
		UISelector.Instance.ReselectOnClose(this.gameObject);
	}

}
