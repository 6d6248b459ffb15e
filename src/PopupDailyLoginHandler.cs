/*
 * Shows a seven-day login calendar and pays the current day's coin prize once. Start brings the
 * login count into the week, marks earlier days done, highlights the current day and shows later
 * days with their prize. The current day's reward state is read from DailyManager.DidDailyLogin
 * and the updated value is written back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class PopupDailyLoginHandler : MonoBehaviour {

	private List<int> _prizes;

	private void Start() {
		_prizes = new List<int>();
		// The prize for day n is at index n-1, so day 1 pays 150 and day 7 pays 750.
		_prizes.Add(150);
		_prizes.Add(250);
		_prizes.Add(350);
		_prizes.Add(450);
		_prizes.Add(550);
		_prizes.Add(650);
		_prizes.Add(750);

		int d = DailyManager.Instance.CurrentLogins;
		// Counts above 7 wrap by weeks, e.g. 9 becomes 2 and 14 becomes 7; a count of 0 or less is
		// left as is, so no day is current.
		while (d > 7) {
			d -= 7;
		}
		updateDays(d);
	}

	private void Update() {

	}

	void updateDays(int current) {
		for (int a=1; a<8; a++) {
			if (a < current) {
				updateIcon(a, 0, 0);
			}
			else if (a == current) {
				// A pending reward (1) comes back as 2 after paying, so reopening the popup does
				// not pay again.
				DailyManager.Instance.DidDailyLogin = updateIcon(a, 1, DailyManager.Instance.DidDailyLogin);
			}
			else {
				updateIcon(a, 2, 0);
			}
		}
	}

	private int updateIcon(int d, int i, int recent) {
		GameObject dayObj = this.gameObject.transform.Find("Image").Find("Days").Find("" + d).gameObject;
		Image dayImg = dayObj.GetComponent<Image>();
		Text txt = dayObj.transform.Find("Coins").GetComponent<Text>();
		// i selects the look: 0 done, 1 current, anything else upcoming.
		if (i == 0) {
			dayImg.sprite = AssetManager.Instance.LoadSprite("UI/Version6/btn_level_container_gray");
			txt.text = LocalizableText.getLocalTextAt("button_done");
		}
		else if (i == 1) {
			dayImg.sprite = AssetManager.Instance.LoadSprite("UI/Version6/btn_level_container_yellow");
			txt.text = LocalizableText.getLocalTextAt("button_done");

			if (recent == 1) {
				recent = 2;
                GameObject pop = (GameObject)MonoBehaviour.Instantiate(AssetManager.Instance.Load("Particles/GalakZ/StarPop"), new Vector3(0f, 0f, -20f), new Quaternion());
                pop.transform.SetParent(dayObj.transform, false);
                GOMacros.SetScale(pop, 1f, 1f, 1f);
                txt.text = "+" + _prizes[d-1] + "\n" + LocalizableText.getLocalTextAt("coins_suffix");

				// Coins are saved and the on-screen counter is bumped by the same prize.
				SaveManager.Instance.AddCoins(_prizes[d-1]);
				Camera.main.GetComponent<UISceneHandler>().UpdateCoins(_prizes[d-1]);
				AnalyticsManager.Instance.LogDailyLogin(DailyManager.Instance.CurrentLogins);
    FeedbackManager.Instance.NotifSuccess();
				Debug.Log("DAY " + (d-1) + " PRIZE " + _prizes[d-1]);
			}
		}
		else {
			dayImg.sprite = AssetManager.Instance.LoadSprite("UI/Version6/btn_level_container");
			txt.text = "+" + _prizes[d-1] + "\n" + LocalizableText.getLocalTextAt("coins_suffix");
		}
		return recent;
	}
}
