/*
 * Shows three daily quests worth 150 coins each and pays those whose state is 1, meaning finished
 * but unpaid. Each state in DailyManager goes through updateQuest and the returned value is stored
 * back, so a paid quest is not paid twice. When any quest is paid on this visit, only the newly
 * paid ones stay visible; otherwise all three are listed and coin-collection progress is appended
 * to the third.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class PopupDailyQuestsHandler : MonoBehaviour {

	private List<int> _prizes;

	private bool _clearNotification;

	private void Start() {
		_prizes = new List<int>();
		_prizes.Add(150);
		_prizes.Add(150);
		_prizes.Add(150);

		// True when at least one quest is awaiting payment.
		_clearNotification = (DailyManager.Instance.DidDailyStory == 1 || DailyManager.Instance.DidDailyEndless == 1 || DailyManager.Instance.DidDailyCollect == 1);

		DailyManager.Instance.DidDailyStory = updateQuest(1, DailyManager.Instance.DidDailyStory);
		DailyManager.Instance.DidDailyEndless = updateQuest(2, DailyManager.Instance.DidDailyEndless);
		DailyManager.Instance.DidDailyCollect = updateQuest(3, DailyManager.Instance.DidDailyCollect);

		if (!_clearNotification) {
			// The progress is appended 0.032 s later and capped at 500, e.g. 620 collected coins
			// reads "500/500.".
			LeanTween.delayedCall(this.gameObject, 0.032f, () => {
				Text txt = this.gameObject.transform.Find("Image").Find("Quests").Find("3").Find("Text").GetComponent<Text>();
				txt.text = txt.text + " " + Mathf.Min(DailyManager.Instance.CurrentCoins, 500) + "/500.";
			});
		}
	}

	private void Update() {

	}

	/// <summary>
	/// i is the quest number 1..3; it names the child object and gives the prize index i-1.
	/// </summary>
	private int updateQuest(int i, int cleared) {
		GameObject questObj = this.gameObject.transform.Find("Image/Quests/" + i).gameObject;
		Image questImg = questObj.GetComponent<Image>();
		Text txt = questObj.transform.Find("Coins").GetComponent<Text>();
		if (cleared > 0) {
			questImg.sprite = AssetManager.Instance.LoadSprite("UI/Version6/btn_level_container_yellow");
			txt.text = LocalizableText.getLocalTextAt("button_done");

			if (cleared == 1) {
				// Marks the quest as paid so the reward is not given again.
				cleared = LoginStatus.LoggedInThisDay;
                GameObject pop = (GameObject)MonoBehaviour.Instantiate(AssetManager.Instance.Load("Particles/GalakZ/StarPop"), new Vector3(0f, 0f, -20f), new Quaternion());
                pop.transform.SetParent(questObj.transform, false);
                GOMacros.SetScale(pop, 1f, 1f, 1f);

				SaveManager.Instance.AddCoins(_prizes[i-1]);
				Camera.main.GetComponent<UISceneHandler>().UpdateCoins(_prizes[i-1]);
				AnalyticsManager.Instance.LogDailyQuest(i-1);
    FeedbackManager.Instance.NotifSuccess();

				// A freshly paid quest is moved up and its text is recentred with the prize
				// appended, and the popup background is resized to 640 by 550.
				RectTransform rtImg = questObj.GetComponent<RectTransform>();
				rtImg.anchoredPosition = new Vector2(0f, 100f);

				RectTransform rt = questObj.transform.Find("Text").GetComponent<RectTransform>();
				rt.anchoredPosition = new Vector2(53f, -150f);
				rt.sizeDelta = new Vector2(444f, 140f);
				Text txtQ = rt.GetComponent<Text>();
				txtQ.alignment = TextAnchor.MiddleCenter;
				txtQ.text = txtQ.text + "\n\n+" + _prizes[i-1] + " " + LocalizableText.getLocalTextAt("coins_suffix");

				RectTransform rtDim = this.gameObject.transform.Find("Image").GetComponent<RectTransform>();
				rtDim.sizeDelta = new Vector2(640f, 550f);
			}
			else if (_clearNotification) {
				questObj.SetActive(false);
			}
		}
		else {
			questImg.sprite = AssetManager.Instance.LoadSprite("UI/Version6/btn_level_container");
			txt.text = "+" + _prizes[i-1] + "\n" + LocalizableText.getLocalTextAt("coins_suffix");

			if (_clearNotification) {
				questObj.SetActive(false);
			}
		}
		return cleared;
	}
}
