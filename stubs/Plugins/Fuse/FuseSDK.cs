// Stands in for the Fuse SDK (FuseSDK and FuseMisc): an ad service, not rebuilt. StartSession is
// accepted: the session start and then the game configuration are raised on the next frame. No zone
// ever has an ad unless a test's own call (MakeAdReady / MakeRewardedReady) puts one there; showing it
// then reports the outcome that call chose through the SDK's events, on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FuseMisc
{
	public enum FuseError
	{
		NONE, NOT_CONNECTED, REQUEST_FAILED, UNDEFINED
	}

	public struct RewardedInfo
	{
	}

	public static class Constants
	{
		public const string RewardedAdOptionKey_ShowPreRoll = "FuseRewardedAdOptionKey_ShowPreRoll";
		public const string RewardedAdOptionKey_ShowPostRoll = "FuseRewardedAdOptionKey_ShowPostRoll";
	}
}

public static class FuseSDK
{
	class ZoneAd
	{
		public bool rewarded, completes;
	}

	static readonly Dictionary<string, ZoneAd> ready = new Dictionary<string, ZoneAd>();
	static readonly List<Action> pending = new List<Action>();

	public static event Action SessionStartReceived;
	// The service accepts every session, so no login error is ever raised and its handlers are not kept.
	public static event Action<FuseMisc.FuseError> SessionLoginError { add { } remove { } }
	public static event Action GameConfigurationReceived;
	public static event Action<bool, FuseMisc.FuseError> AdAvailabilityResponse;
	public static event Action<FuseMisc.RewardedInfo> RewardedAdCompletedWithObject;
	public static event Action AdWillClose;

	static FuseSDK()
	{
		EngineLoop.FrameUpdate += Deliver;
		EngineLoop.Resetting += () => {
			pending.Clear();
			ready.Clear();
			SessionStarted = false;
			SessionStartReceived = null;
			GameConfigurationReceived = null;
			AdAvailabilityResponse = null;
			RewardedAdCompletedWithObject = null;
			AdWillClose = null;
		};
	}

	/// <summary>Stand-in: whether StartSession was called.</summary>
	public static bool SessionStarted { get; private set; }

	/// <summary>The service accepts the session: next frame the session start, then the game configuration.</summary>
	public static void StartSession()
	{
		SessionStarted = true;
		pending.Add(() => {
			SessionStartReceived?.Invoke();
			GameConfigurationReceived?.Invoke();
		});
	}

	/// <summary>Asks the service for an ad; no ad arrives from it.</summary>
	public static void PreloadAdForZoneID(string zoneId) { }

	public static bool IsAdAvailableForZoneID(string zoneId) { return zoneId != null && ready.ContainsKey(zoneId); }

	public static bool ZoneHasRewarded(string zoneId) { return zoneId != null && ready.TryGetValue(zoneId, out ZoneAd ad) && ad.rewarded; }

	/// <summary>Shows the zone's ad: next frame the reward (if it completes) and then the close are raised.</summary>
	public static void ShowAdForZoneID(string zoneId, Dictionary<string, string> options)
	{
		if (!IsAdAvailableForZoneID(zoneId)) return;
		ZoneAd ad = ready[zoneId];
		ready.Remove(zoneId);
		pending.Add(() => {
			if (ad.rewarded && ad.completes) RewardedAdCompletedWithObject?.Invoke(new FuseMisc.RewardedInfo());
			AdWillClose?.Invoke();
		});
	}

	/// <summary>Stand-in: puts a plain (not rewarded) ad in the zone.</summary>
	public static void MakeAdReady(string zoneId) { MakeReady(zoneId, new ZoneAd()); }

	/// <summary>Stand-in: puts a rewarded ad in the zone; completes tells whether watching it earns the reward.</summary>
	public static void MakeRewardedReady(string zoneId, bool completes) { MakeReady(zoneId, new ZoneAd { rewarded = true, completes = completes }); }

	static void MakeReady(string zoneId, ZoneAd ad)
	{
		ready[zoneId] = ad;
		AdAvailabilityResponse?.Invoke(true, FuseMisc.FuseError.NONE);
	}

	static void Deliver()
	{
		Action[] due = pending.ToArray();
		pending.Clear();
		foreach (Action a in due) a();
	}
}
