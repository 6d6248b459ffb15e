/*
 * Shows the continue offer after a run ends and lets the player continue by spending a ticket,
 * paying 100 coins or watching a rewarded video, or decline. Start opens the popup at once, so the
 * cancel action set by SetCallBacks only reaches the web-demo exit in OpenPopup if it is set
 * before Start runs. Every exit shrinks the image over 0.15 s, runs the confirm or cancel action
 * and then destroys the popup 0.032 s later. The _closing flag is shared by the close, pay and
 * ticket paths, so a second tap during the shrink does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class PopupContinueHandler : MonoBehaviour {
	
	private GameObject _image;
	private GameObject _coins;
	private Action _confirmCallback;
	private Action _cancelCallback;
	/// <summary>
	/// Set when an exit starts; ClosePopup, OnPay and OnTicket return early while it is true, so a
	/// second tap on them cannot take coins or a ticket again.
	/// </summary>
	private bool _closing;

	// Use this for initialization
	void Awake () {
		_image = this.gameObject.transform.Find("Image").gameObject;
		// The coin counter lives in the UICoins sibling of Image, not inside Image.
		_coins = _image.transform.parent.Find("UICoins").Find("Coins").gameObject;
		updateCoins();

		_confirmCallback = null;
		_cancelCallback = null;

		// The buy-coins button forwards straight to the UISceneHandler on the main camera.
		_image.transform.parent.Find("UICoins").Find("BuyCoins").gameObject.GetComponent<Button>().onClick.AddListener(Camera.main.GetComponent<UISceneHandler>().BuyCoins);
	}

	void Start () {
		OpenPopup();
	}

	void Update () {
		// Refreshed every frame so the counter follows coins bought while the popup is open.
		updateCoins();
	}

	private void updateCoins() {
		// "D6" pads to six digits, e.g. 1234 coins shows as 001234.
		_coins.GetComponent<Text>().text = (SaveManager.Instance.GetCoins()).ToString("D6");
	}

	public void OpenPopup() {
		// In web demo mode the offer is skipped: the cancel action runs and the popup is destroyed
		// without being shown.
		if (SaveManager.WebDemoMode) {
			if (_cancelCallback != null) {
				_cancelCallback();
			}
			Destroy(this.gameObject, 0.032f);
			return;
		}

		// With no tickets the ticket button is hidden, focus starts on the ad button and moving
		// left from No lands on the coin button; otherwise the ticket button shows the count, e.g.
		// "x3", and takes both roles.
		if (SaveManager.Instance.TicketsContinue <= 0) {
			_image.transform.Find("Ticket").gameObject.SetActive(false);
	        UISelector.Instance.SelectOnPopup(gameObject, _image.transform.Find("Ads").gameObject);
			UISelector.Instance.SetNavLeft(_image.transform.Find("No").gameObject,
			                               _image.transform.Find("CoinButton").gameObject, true);
        }
        else {
        	_image.transform.Find("Ticket").GetComponentInChildren<Text>().text = LocalizableText.getLocalTextAt("continue_tickets_suffix") + " x" + SaveManager.Instance.TicketsContinue;
	        UISelector.Instance.SelectOnPopup(gameObject, _image.transform.Find("Ticket").gameObject);
			UISelector.Instance.SetNavLeft(_image.transform.Find("No").gameObject,
			                               _image.transform.Find("Ticket").gameObject, true);
		}
		checkVideoAvailable();

		updateCoins();

		// The image starts at zero scale and grows to full size over 0.15 s.
		GOMacros.SetScale(_image, 0f, 0f, 0f);
        LeanTween.scale( _image, new Vector3( 1f, 1f, 1f ), 0.15f );
	}

	public void ClosePopup() {
		if (_closing) {
			return;
		}
		_closing = true;
        LeanTween.scale( _image, new Vector3( 0f, 0f, 0f ), 0.15f ).setOnComplete(
            () => {
				if (_cancelCallback != null) {
					_cancelCallback();
				}
				Destroy(this.gameObject, 0.032f);
				return;
			}
        );
	}

	public void OnCancel() {
		ClosePopup();
	}

	private void checkVideoAvailable() {
		// A missing video is only logged to analytics; nothing on the popup changes.
		if (!this.gameObject.GetComponent<AppAds>().IsVideoReady()) {
            AnalyticsManager.Instance.LogFailedAds(AnalyticsManager.CatContinues, "Unity");
		}
	}

	public void OnWatch() {
		Debug.Log("ON WATCH");
		// adWatchSuccess receives whether the video finished.
		this.gameObject.GetComponent<AppAds>().ShowVideoAd(adWatchSuccess, 1);
	}

	private void adWatchSuccess(bool didSucceed) {
		Debug.Log("ON WATCH CALLBACK");
		if (didSucceed) {
			Debug.Log("ON WATCH SUCCESS");
			// Locks out the other exits before the shrink, then continues the run through the
			// confirm action.
			_closing = true;
	        LeanTween.scale( _image, new Vector3( 0f, 0f, 0f ), 0.15f ).setOnComplete(
	            () => {
					if (_confirmCallback != null) {
						_confirmCallback();
					}
					Destroy(this.gameObject, 0.032f);
					return;
				}
	        );
		}
		else {
			Debug.Log("ON WATCH FAILED");

			// Show Toast Popup
	        GameObject dialogObj = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, new Quaternion());
	        // The notice is parented to the CanvasTransition object and has no callbacks, so the
	        // continue popup stays open for another choice.
	        dialogObj.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
			dialogObj.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("popup_noads_title"),
				LocalizableText.getLocalTextAt("popup_noads_mes"));
			dialogObj.GetComponent<PopupConfirmHandler>().SetCallBacks(null, null);
    FeedbackManager.Instance.NotifWarning();
		}
	}

	public void OnPay() {
		if (_closing) {
			return;
		}
		// Continuing costs 100 coins; the check, the deduction and the analytics all use that
		// amount. When the player is short, the shop opens instead and the popup stays.
		if (SaveManager.Instance.GetCoins() >= 100) {
			_closing = true;
			SaveManager.Instance.AddCoins(-100);
            AnalyticsManager.Instance.LogContinue(100, (int) GameManager.Instance.Mode, GameManager.Instance.GetGameModeLevel());
            AnalyticsManager.Instance.LogShopBuy(AnalyticsManager.ShopContinueCoins, AnalyticsManager.Instance.LevelsLabel(GameManager.Instance.GetGameModeLevel(), (int) GameManager.Instance.Mode), 100);
    updateCoins();
			LeanTween.scale( _image, new Vector3( 0f, 0f, 0f ), 0.15f ).setOnComplete(
				() => {
					if (_confirmCallback != null) {
						_confirmCallback();
					}
					Destroy(this.gameObject, 0.032f);
					return;
				}
			);
			return;
		}

		GameObject.Find("Main Camera").GetComponent<UISceneHandler>().BuyCoins();
	}

	public void SetCallBacks(Action actionConfirm, Action actionCancel) {
		_confirmCallback = actionConfirm;
		_cancelCallback = actionCancel;
	}

	public void OnTicket() {
		if (_closing) {
			return;
		}
		_closing = true;
		// One ticket is spent as soon as the choice is made, before the shrink animation.
		SaveManager.Instance.TicketsContinue--;

		LeanTween.scale( _image, new Vector3( 0f, 0f, 0f ), 0.15f ).setOnComplete(
			() => {
				if (_confirmCallback != null) {
					_confirmCallback();
				}
				Destroy(this.gameObject, 0.032f);
				return;
			}
		);
	}
}
