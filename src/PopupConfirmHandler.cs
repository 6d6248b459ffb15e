/*
 * Runs a confirm/cancel popup. Awake caches the Image, Dim, Title and Text children. Start scales
 * the image up and selects its Ok button if there is one. OnConfirm or OnCancel scale it back
 * down, run the matching callback once the tween ends, and destroy the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupConfirmHandler : MonoBehaviour {

	public bool CancelOut = true;

	GameObject _image;
	GameObject _title;
	GameObject _message;
	GameObject _dim;
	System.Action _confirmCallback;
	System.Action _cancelCallback;

	/// <summary>
	/// Awake runs during instantiation, so callers can use SetText, SetCallBacks and SetCancelOut
	/// right after Instantiate, before Start opens the popup.
	/// </summary>
	void Awake () {
		_image = gameObject.transform.Find ("Image")?.gameObject;
		_dim = gameObject.transform.Find ("Dim")?.gameObject;
		_title = _image.transform.Find ("Title")?.gameObject;
		_message = _image.transform.Find ("Text")?.gameObject;
		_confirmCallback = null;
		_cancelCallback = null;
	}
	
	void Start () {
		OpenPopup ();
		if (_image.transform.Find ("Ok")) {
			UISelector.Instance.SelectOnPopup (gameObject, _image.transform.Find ("Ok")?.gameObject);
		}
	}

	void Update () {
		
	}
	
	public void OpenPopup () {
		GOMacros.SetScale (_image, 0f, 0f, 0f);
		LeanTween.scale (_image, new Vector3(1f, 1f, 1f), 0.15f);
	}

	/// <summary>
	/// Selection is handed back at once, while the callback and the destroy wait for the 0.15 s
	/// tween. The object is destroyed 0.032 s after the callback runs.
	/// </summary>
	public void ClosePopup () {
		LeanTween.scale (_image, new Vector3(0f, 0f, 0f), 0.15f).setOnComplete (() => {
			if (_cancelCallback != null) {
				_cancelCallback ();
			}
			Destroy (gameObject, 0.032f);
		});
		UISelector.Instance.ReselectOnClose (gameObject);
	}

	public void OnCancel () {
		ClosePopup ();
	}

	public void OnConfirm () {
		LeanTween.scale (_image, new Vector3(0f, 0f, 0f), 0.15f).setOnComplete (() => {
			if (_confirmCallback != null) {
				_confirmCallback ();
			}
			Destroy (gameObject, 0.032f);
		});
		UISelector.Instance.ReselectOnClose (gameObject);
	}

	public void SetText (string title, string message) {
		_title.GetComponent<Text>().text = title;
		_message.GetComponent<Text>().text = message;
	}

	/// <summary>
	/// The cancel callback defaults to null, in which case closing the popup only destroys it.
	/// </summary>
	public void SetCallBacks (System.Action actionConfirm, System.Action actionCancel = null) {
		_confirmCallback = actionConfirm;
		_cancelCallback = actionCancel;
	}

	/// <summary>
	/// Disabling the Dim button stops taps on the background from triggering it.
	/// </summary>
	public void SetCancelOut (bool enabled) {
		CancelOut = enabled;
		_dim.GetComponent<Button> ().enabled = enabled;
	}
}
