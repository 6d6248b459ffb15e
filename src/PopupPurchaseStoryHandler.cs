/*
 * Offers the full story pack as an in-app purchase, or unlocks just the next map sector for 3000
 * coins. SetCallBacks has to be called first, since both success paths invoke the purchase action
 * without a null check. After a successful purchase the cancel action is dropped, the popup closes
 * through its PopupConfirmHandler, and the map scene is reloaded 2.5 s later if it is the active
 * one.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class PopupPurchaseStoryHandler : MonoBehaviour {

	private Action _purchaseCallback;
	private Action _cancelCallback;
	private int _nextSector;

	private void Start () {
        // If the StoryPurchaseAll child is missing, the null-conditional passes null to the
        // selector instead of throwing.
        UISelector.Instance.SelectOnPopup(this.gameObject, this.gameObject.transform.Find("Image/StoryPurchaseAll")?.gameObject);
		this.gameObject.GetComponent<PopupConfirmHandler>().SetCancelOut(false);
	}

	public void SetCallBacks(Action actionConfirm, Action actionCancel, int nextSector) {
		_purchaseCallback = actionConfirm;
		_cancelCallback = actionCancel;
		_nextSector = nextSector;
		// The confirm handler gets only the cancel action; both purchase paths run their own
		// callback.
		this.gameObject.GetComponent<PopupConfirmHandler>().SetCallBacks(null, _cancelCallback);
	}

	public void DoPurchaseStory() {
		IAPManager.Instance.OnPurchaseClicked("package_story_full", purchaseSuccess, _cancelCallback);
	}

	private void purchaseSuccess() {
		AnalyticsManager.Instance.LogIAPBuy(AnalyticsManager.IAPStoryPack, SceneManager.GetActiveScene().name, 0);
		IAPActions.BuyStory();

		_purchaseCallback();

		// Prevent canceling Back to Save from clearing buttons
		_cancelCallback = null;
		this.gameObject.GetComponent<PopupConfirmHandler>().SetCallBacks(null, null);
		this.gameObject.GetComponent<PopupConfirmHandler>().ClosePopup();

		refreshScene("MapScreen");
	}

	public void DoUnlockNext() {
		int coins = SaveManager.Instance.GetCoins();
		int cost = 3000;
		if (coins >= cost) {
			SaveManager.Instance.AddCoins(-cost);

			// _nextSector is one-based, e.g. 3 updates Sectors[2]; the entry is read, flagged as
			// purchased, written back and saved.
			SagaMapManager.SectorData sector = SagaMapManager.Instance.Sectors[_nextSector-1];
			sector.purchased = true;
			SagaMapManager.Instance.Sectors[_nextSector-1] = sector;

			SagaMapManager.Instance.SaveSectors();

			Debug.Log("PURCHASE NEXT SECTOR: " + (((int)_nextSector) - 1));

			AnalyticsManager.Instance.LogIAPBuy(AnalyticsManager.IAPStoryPack + " Sector " + _nextSector, SceneManager.GetActiveScene().name, 3000);

			_purchaseCallback();

			// Prevent canceling Back to Save from clearing buttons
			_cancelCallback = null;
			this.gameObject.GetComponent<PopupConfirmHandler>().SetCallBacks(null, null);
			this.gameObject.GetComponent<PopupConfirmHandler>().ClosePopup();

			// The on-screen counter is moved by the same -3000.
			Camera.main.GetComponent<UISceneHandler>().UpdateCoins(-cost);

			refreshScene("MapScreen");
			return;
		}

		// Without enough coins the shop opens and the popup stays.
		GameObject.Find("Main Camera").GetComponent<UISceneHandler>().BuyCoins();
	}

	private bool refreshScene(string name) {
		// The match is by substring, so any scene whose name contains MapScreen is reloaded.
		bool reloaded = SceneManager.GetActiveScene().name.Contains(name);
		if (reloaded) {
			LeanTween.delayedCall(this.gameObject.transform.parent.gameObject, 2.5f, () => {
				SceneManager.LoadScene(SceneManager.GetActiveScene().name);
			});
		}
		return reloaded;
	}
}
