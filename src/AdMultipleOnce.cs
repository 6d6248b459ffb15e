/*
 * Two seconds after start, offers the multiple-ads popup, having first cleared an expired
 * multi-ads wait.
 */
using UnityEngine;

public class AdMultipleOnce : MonoBehaviour
{

	void Start()
	{
		DailyManager.Instance.CheckMultiAdsReset();
		LeanTween.delayedCall(gameObject, 2f, showAdPopup);
	}


	private void showAdPopup()
	{
		Debug.Log("Waiting " + DailyManager.Instance.IsMultiAdsWaiting() + " " + DailyManager.Instance.MultiAdsTimeLeft());
		Debug.Log("FTUE " + AnalyticsManager.FirstTimeUserExp);

		// Skipped while the multi-ads wait runs or while AnalyticsManager.FirstTimeUserExp is set.
		if (!DailyManager.Instance.IsMultiAdsWaiting() && !AnalyticsManager.FirstTimeUserExp)
		{
			GameObject popup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupMultipleAds"), Vector3.zero, default(Quaternion));
			popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
			FeedbackManager.Instance.NotifWarning();
		}

	}



}
