using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The job "ads for rewards": the free-coins button (AdButtonHandler over AppAds, which tries the
/// Fuse handler, then Unity Ads) pays its 100 coins only for a rewarded ad that was ready and
/// watched to its end; the chained free-coins offer (AdMultiple) pays by how many ads were
/// watched; and the continue offer after death (PopupContinueHandler) for coins or an ad.
/// </summary>
public class AdRewardTests
{
	const float Frame = 1f / 60f;

	[Fact]
	public void FreeCoinsArePaidOnlyForAReadyAdWatchedToTheEnd()
	{
		ShopTests.StartMenu("ads");
		AdButtonHandler button = FreeCoinsButton();

		// No ad is ready: the button says so and pays nothing.
		button.OnWatch();
		EngineLoop.Run(0.5f);
		Assert.Equal(0, SaveManager.Instance.GetCoins());
		Assert.NotNull(GameObject.Find("CanvasTransition").GetComponentInChildren<PopupConfirmHandler>());

		Advertisement.MakeReady(AppAdsSettings.RewardedZoneIdUnity, ShowResult.Finished);
		Refresh(button);
		button.OnWatch();
		EngineLoop.Run(0.5f);
		Assert.Equal(100, SaveManager.Instance.GetCoins());
	}

	[Fact]
	public void SkippedOrUnfinishedAdsPayNothing()
	{
		ShopTests.StartMenu("ads-skip");
		AdButtonHandler button = FreeCoinsButton();
		AudioManager.Instance.PlayBackground(AudioClip.Create("bgm", 44100, 1, 44100, false));

		// The music paused for the ad plays again after a skipped one.
		Advertisement.MakeReady(AppAdsSettings.RewardedZoneIdUnity, ShowResult.Skipped);
		Refresh(button);
		button.OnWatch();
		EngineLoop.Run(0.5f);
		Assert.Equal(0, SaveManager.Instance.GetCoins());
		Assert.Contains(AudioManager.Instance.GetComponents<AudioSource>(), source => source.isPlaying);

		// Fuse comes first; it needs a rewarded ad in the continue zone and an ad in a daily zone,
		// and pays only when the reward comes before the ad closes.
		FuseSDK.MakeRewardedReady(AppAdsSettings.AndroidContinueZoneIdFuse, true);
		FuseSDK.MakeRewardedReady(AppAdsSettings.AndroidDailyZoneIdFuse, false);
		Refresh(button);
		button.OnWatch();
		EngineLoop.Run(0.5f);
		Assert.Equal(0, SaveManager.Instance.GetCoins());

		FuseSDK.MakeRewardedReady(AppAdsSettings.AndroidDailyZoneIdFuse, true);
		Refresh(button);
		button.OnWatch();
		EngineLoop.Run(0.5f);
		Assert.Equal(100, SaveManager.Instance.GetCoins());
	}

	[Fact]
	public void AnAdChainPaysTheTierItReached()
	{
		ShopTests.StartMenu("ads-chain");
		string[] zones = { AppAdsSettings.RewardedZoneIdUnity, AppAdsSettings.RewardedZoneIdUnity2, AppAdsSettings.RewardedZoneIdUnity3 };

		// Two of three watched, and no third ad comes before the wait runs out: the one-ad tier.
		Advertisement.MakeReady(zones[0], ShowResult.Finished);
		Advertisement.MakeReady(zones[1], ShowResult.Finished);
		OpenAdChain().DoTryMultipleAds(3);
		EngineLoop.Run(35f);
		Assert.Equal(100, SaveManager.Instance.GetCoins());

		foreach (string zone in zones) Advertisement.MakeReady(zone, ShowResult.Finished);
		OpenAdChain().DoTryMultipleAds(3);
		EngineLoop.Run(1f);
		Assert.Equal(100 + 400, SaveManager.Instance.GetCoins());

		Advertisement.MakeReady(zones[0], ShowResult.Skipped);
		OpenAdChain().DoTryMultipleAds(1);
		EngineLoop.Run(1f);
		Assert.Equal(100 + 400, SaveManager.Instance.GetCoins());
	}

	[Fact]
	public void ContinueAfterDeathCostsCoinsOrAFinishedAd()
	{
		ShopTests.StartMenu("continue");
		int continued = 0, quit = 0;
		SaveManager.Instance.AddCoins(99);
		PopupContinueHandler popup = OpenContinue(() => continued++, () => quit++);

		// Too few coins open the coin shop; with no ad ready, watching fails. The offer stays open.
		popup.OnPay();
		Assert.NotNull(GameObject.Find("CanvasTransition/PopupShop"));
		popup.OnWatch();
		EngineLoop.Run(0.5f);
		Assert.Equal((0, 0, 99), (continued, quit, SaveManager.Instance.GetCoins()));

		Advertisement.MakeReady(AppAdsSettings.RewardedZoneIdUnity, ShowResult.Finished);
		popup.OnWatch();
		EngineLoop.Run(0.5f);
		Assert.Equal((1, 0, 99), (continued, quit, SaveManager.Instance.GetCoins()));

		// A second tap while the offer closes neither pays nor continues again.
		SaveManager.Instance.AddCoins(101);
		popup = OpenContinue(() => continued++, () => quit++);
		popup.OnPay();
		popup.OnPay();
		EngineLoop.Run(0.5f);
		Assert.Equal((2, 0, 100), (continued, quit, SaveManager.Instance.GetCoins()));
	}

	// ---- set-up ----

	/// <summary>The free-coins offer as AdMultipleOnce opens it.</summary>
	static AdMultiple OpenAdChain()
	{
		GameObject popup = (GameObject)GameObject.Instantiate(AssetManager.Instance.Load("UI/Popup/PopupMultipleAds"), Vector3.zero, default(Quaternion));
		popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
		EngineLoop.Step(Frame);
		return popup.GetComponent<AdMultiple>();
	}

	/// <summary>The continue offer as GameEventManager.ContinueOnEntityDeath opens it, with the test's own callbacks.</summary>
	static PopupContinueHandler OpenContinue(Action onContinue, Action onQuit)
	{
		GameObject obj = (GameObject)GameObject.Instantiate(AssetManager.Instance.Load("UI/Popup/PopupContinue"), Vector3.zero, default(Quaternion));
		obj.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
		obj.GetComponent<PopupContinueHandler>().SetCallBacks(onContinue, onQuit);
		EngineLoop.Step(Frame);
		return obj.GetComponent<PopupContinueHandler>();
	}

	/// <summary>The menu's free-coins button with its ad components.</summary>
	static AdButtonHandler FreeCoinsButton()
	{
		GameObject go = ShopTests.Ui("Canvas/UIFreeCoins/Video", typeof(Image), typeof(Button), typeof(AppAds), typeof(NotifIconHandler));
		AdButtonHandler button = go.AddComponent<AdButtonHandler>();
		EngineLoop.Run(0.5f);
		return button;
	}

	/// <summary>The button shown again (as the menu does), so it looks for a ready ad at once.</summary>
	static void Refresh(AdButtonHandler button)
	{
		button.gameObject.SetActive(false);
		button.gameObject.SetActive(true);
		EngineLoop.Run(0.1f);
	}
}
