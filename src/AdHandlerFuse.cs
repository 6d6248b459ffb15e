/*
 * Wraps the FuseSDK as an AdHandler. AdHandlerFuse is a lazily created singleton holding the
 * caller's result callback, and FusePoweredDelegate talks to the SDK. Initialize must run before
 * IsReady, Load or Show, since only it creates the delegate, which subscribes to availability
 * responses, sets up one continue zone and five daily zones and preloads them. Show forwards to
 * the delegate's ShowAd; when the ad closes, the delegate calls OnAdComplete, which passes SUCCESS
 * or FAILED to the stored callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;


public class AdHandlerFuse : AdHandler
{


	#region Variables
	static AdHandlerFuse _instance;
	
	/// <summary>
	/// Kept from the latest Show so that OnAdComplete, called later from the close event, can reach
	/// it.
	/// </summary>
	private System.Action<Result> _adCallback;
	#endregion

#region GetterSetter
	public static AdHandlerFuse Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new AdHandlerFuse();
			}
			return _instance;
		}
	}
#endregion


	/// <summary>
	/// Set once PreloadAd has started a session itself.
	/// </summary>
	public static bool DidInitialize;

	FusePoweredDelegate _delegateBehavior;
		

	//----INIT---------
	public void Initialize()
	{
        _delegateBehavior = new FusePoweredDelegate();
        _delegateBehavior.Handler = this;
		_delegateBehavior.Initialize();
	}

	//----GENERIC-----
	public override bool IsReady()
	{
		return _delegateBehavior.IsReady();
	}

	public override void Load()
	{
		_delegateBehavior.PreloadAd();
	}


	public override void Reload()
	{
		Load();
	}

	public override void Show(int type, Action<Result> callback)
	{
		// The callback is stored before the readiness check, so a later OnAdComplete reaches this
		// call's callback even when this call fails at once.
		_adCallback = callback;
		// A not-ready handler reports FAILED synchronously and shows nothing.
		if (!IsReady())
		{
			if (_adCallback != null)
			{
				_adCallback(Result.FAILED);
				Trace.Log("[AdHandler] FusePowered Failed to Show");
			}
			
		}
		else
		{
			Trace.Log("[AdHandler] FusePowered Showing");
            _delegateBehavior.ShowAd(type);
		}
	}


	public override string Name()
	{
		return "FusePowered";
	}



	#region Callbacks

	public void OnAdComplete(Result result)
	{
		if (_adCallback != null)
			_adCallback(result);
	}



	#endregion


}

public class FusePoweredDelegate
{
	public AdHandlerFuse Handler;

	private string _zoneContinue;
	private List<string> _zonesDaily;

	/// <summary>
	/// Marks zones with a preload request in flight, so repeated PreloadAd calls (including each
	/// IsReady) don't request them again. A zone's mark clears when an availability response finds
	/// it loaded, and every mark clears after a show.
	/// </summary>
	private Dictionary<string, bool> _isZonePreloading;

	/// <summary>
	/// _didShow and _didSucceed record that an ad was started and that its reward event fired; they
	/// are read together when the ad closes.
	/// </summary>
	private bool _didShow;


	private bool _didSucceed;

	public void Initialize()
	{
		Trace.Log("[AdHandler] FusePowered Initialize");

		FuseSDK.AdAvailabilityResponse += FuseSDK_AdAvailabilityResponse;

		_didShow = false;

		_didSucceed = false;

		_zonesDaily = new List<string>();

		_isZonePreloading = new Dictionary<string, bool>();

		_zoneContinue = AppAdsSettings.AndroidContinueZoneIdFuse;

		_zonesDaily.Add(AppAdsSettings.AndroidDailyZoneIdFuse);
		_zonesDaily.Add(AppAdsSettings.AndroidDailyZoneIdFuse2);
		_zonesDaily.Add(AppAdsSettings.AndroidDailyZoneIdFuse3);
		_zonesDaily.Add(AppAdsSettings.AndroidDailyZoneIdFuse4);
		_zonesDaily.Add(AppAdsSettings.AndroidDailyZoneIdFuse5);

		_isZonePreloading[_zoneContinue] = false;

		_isZonePreloading[_zonesDaily[0]] = false;
		_isZonePreloading[_zonesDaily[1]] = false;
		_isZonePreloading[_zonesDaily[2]] = false;
		_isZonePreloading[_zonesDaily[3]] = false;
		_isZonePreloading[_zonesDaily[4]] = false;

		
		PreloadAd();


	}


	public void PreloadAd()
	{
		Trace.Log("[AdHandler] FusePowered Cache Ads");

		// Starts a session when none was started yet.
		if (!AdHandlerFuse.DidInitialize)
        {
            Trace.Log("Fuse Preloading before Initialization, Force initialize.");
            FuseSDK.StartSession();
            AdHandlerFuse.DidInitialize = true;
        }
        
		if (!FuseSDK.IsAdAvailableForZoneID(_zoneContinue) && !_isZonePreloading[_zoneContinue])
		{
			FuseSDK.PreloadAdForZoneID(_zoneContinue);
			_isZonePreloading[_zoneContinue] = true;
		}

		foreach (string zone in _zonesDaily)
		{
			if (!FuseSDK.IsAdAvailableForZoneID(zone) && !_isZonePreloading[zone])
			{
				FuseSDK.PreloadAdForZoneID(zone);
				_isZonePreloading[zone] = true;
			}
		}
	}






	private void FuseSDK_AdAvailabilityResponse(bool available, FuseMisc.FuseError error)
	{
		if (!available)
		{
			Trace.Log("[AdHandler] FusePowered Is Not Available " + error.ToString());
		}

		// Each response rechecks every zone rather than using its arguments, since it does not
		// name the zone that loaded.
		if (FuseSDK.IsAdAvailableForZoneID(_zoneContinue))
		{
			Trace.Log("[AdHandler] FusePowered Is Available " + _zoneContinue);
			_isZonePreloading[_zoneContinue] = false;
		}


		foreach (string zone in _zonesDaily)
		{
			if (FuseSDK.IsAdAvailableForZoneID(zone))
			{
				Trace.Log("[AdHandler] FusePowered Is Available " + zone);
				_isZonePreloading[zone] = false;
			}
		}


	}

	public bool IsReady()
	{
		PreloadAd();

		bool anyDailyReady = false;

		foreach (string zone in _zonesDaily)
		{
			anyDailyReady = anyDailyReady || FuseSDK.IsAdAvailableForZoneID(zone);
		}

		// Ready only when the continue zone has a rewarded ad and at least one daily zone is
		// available. For example, a rewarded continue zone with no daily zone ready gives false.
		return FuseSDK.ZoneHasRewarded(_zoneContinue) && anyDailyReady;
	}


	public void ShowAd(int type)
	{
		Dictionary<string, string> options = new Dictionary<string, string>() {
			{ FuseMisc.Constants.RewardedAdOptionKey_ShowPreRoll, false.ToString()},
			{ FuseMisc.Constants.RewardedAdOptionKey_ShowPostRoll, false.ToString()}
			};

		// Type 1 uses the continue zone, and types 2 and 3 show the first available daily zone in
		// list order. Any other type shows nothing yet still runs the steps below.
		if (type == 1)
		{
			FuseSDK.ShowAdForZoneID(_zoneContinue, options);
		}
		else if (type == 2)
		{
			foreach (string zone in _zonesDaily)
			{
				if (FuseSDK.IsAdAvailableForZoneID(zone))
				{
					FuseSDK.ShowAdForZoneID(zone, options);
					Trace.Log("[AdHandler] FusePowered Showing Zone " + zone);
					break;
				}
			}
		}
		else if(type == 3)
		{
			foreach (string zone in _zonesDaily)
			{
				if (FuseSDK.IsAdAvailableForZoneID(zone))
				{
					FuseSDK.ShowAdForZoneID(zone, options);
					Trace.Log("[AdHandler] FusePowered Showing Zone " + zone);
					break;
				}
			}
		}

		// Clearing these lets the next PreloadAd request fresh ads for every zone.
		_isZonePreloading[_zoneContinue] = false;
		_isZonePreloading[_zonesDaily[0]] = false;
		_isZonePreloading[_zonesDaily[1]] = false;
		_isZonePreloading[_zonesDaily[2]] = false;
		_isZonePreloading[_zonesDaily[3]] = false;
		_isZonePreloading[_zonesDaily[4]] = false;

		SetupCallbacks();

	}

	public void SetupCallbacks()
	{
		_didShow = true;
		// Handlers are added for each show, and each removes itself after it fires.
		FuseSDK.RewardedAdCompletedWithObject += FuseSDK_RewardedAdCompletedWithObject;
		FuseSDK.AdWillClose += FuseSDK_AdWillClose;


	}

	void FuseSDK_RewardedAdCompletedWithObject(FuseMisc.RewardedInfo rewardInfo)
	{
		_didSucceed = true;
		Trace.Log("[AdHandler] FusePowered Did Reward");

		FuseSDK.RewardedAdCompletedWithObject -= FuseSDK_RewardedAdCompletedWithObject;
	}

	void FuseSDK_AdWillClose()
	{
		// The reward event must come before the close for SUCCESS. A close without it reports
		// FAILED, and a close with no show started only logs.
		if(_didShow && _didSucceed)
		{
			_didShow = false;
			_didSucceed = false;
			Trace.Log("[AdHandler] FusePowered Closing,  Did Reward");
			Handler.OnAdComplete(AdHandler.Result.SUCCESS);
		}
		else if (_didShow && !_didSucceed)
		{
			_didShow = false;
			_didSucceed = false;
			Trace.Log("[AdHandler] FusePowered Closing, Failed to Complete");
			Handler.OnAdComplete(AdHandler.Result.FAILED);
		}
		else
		{
			Trace.Log("[AdHandler] FusePowered Failed to Show");
		}

		FuseSDK.AdWillClose -= FuseSDK_AdWillClose;
	}



}
