/*
 * Wraps Unity Ads as an AdHandler singleton over five rewarded zones kept in a static list.
 * Initialize starts the SDK with the game ID and fills the list, and Load refills it if it is
 * still empty. IsReady is true when any zone is ready. Show plays the first ready zone and maps
 * the SDK result to the caller's callback through OnFinishAd.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using System;

public class AdHandlerUnityAds : AdHandler
{


	private static List<string> RewardZones = new List<string>();


	#region Variables
	static AdHandlerUnityAds _instance;


	private string _gameId;
	#endregion

	#region GetterSetter
	public static AdHandlerUnityAds Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new AdHandlerUnityAds();
			}

			return _instance;
		}
	}
	#endregion

	public void Initialize()
	{
		if (Advertisement.isSupported)
		{
			_gameId = AppAdsSettings.AndroidIDUnity;

            if (!Advertisement.isInitialized)
			{

			    // The false argument turns test mode off.
			    Advertisement.Initialize(_gameId, false);
                Trace.Log("[AdHandler] UNITY ADS INITIALIZED");
			}
            else
            {
                Trace.Log("[AdHandler]  UNITY ADS ALREADY INITIALIZED");
            }

			// The list is rebuilt on each call, so repeated Initialize calls never add the zones
			// twice.
			RewardZones = new List<string>();
			RewardZones.Add(AppAdsSettings.RewardedZoneIdUnity);
			RewardZones.Add(AppAdsSettings.RewardedZoneIdUnity2);
			RewardZones.Add(AppAdsSettings.RewardedZoneIdUnity3);
			RewardZones.Add(AppAdsSettings.RewardedZoneIdUnity4);
			RewardZones.Add(AppAdsSettings.RewardedZoneIdUnity5);



		}
		else
		{
			Trace.Log("[AdHandler] UNITY ADS NOT SUPPORTED");
		}



	}

	private bool checkForCallbackObject()
	{
		return true;
	}

	//----GENERIC-----
	public override bool IsReady()
	{
		Load();

		bool returnBool = false;

		foreach (string zone in RewardZones)
		{
			returnBool = returnBool || Advertisement.IsReady(zone);
		}

		// checkForCallbackObject always returns true, so the zones alone decide.
		return returnBool && checkForCallbackObject();
	}

	public override void Load()
	{
		// Refills the zones when Initialize never filled them, for instance on an unsupported
		// platform.
		if (RewardZones.Count == 0)
		{
			RewardZones = new List<string>();
			RewardZones.Add(AppAdsSettings.RewardedZoneIdUnity);
			RewardZones.Add(AppAdsSettings.RewardedZoneIdUnity2);
			RewardZones.Add(AppAdsSettings.RewardedZoneIdUnity3);
			RewardZones.Add(AppAdsSettings.RewardedZoneIdUnity4);
			RewardZones.Add(AppAdsSettings.RewardedZoneIdUnity5);
		}

		foreach (string zone in RewardZones)
		{
            // The return value is unused; only the query is made.
            Advertisement.IsReady(zone);
		}


	}


	public override void Reload()
	{

	}

	public override void Show(int type, Action<Result> callback )
	{
		// When no zone is ready, the callback gets FAILED synchronously.
		if (!IsReady())
		{
			if (callback != null)
			{
				callback(AdHandler.Result.FAILED);
				Trace.Log("[AdHandler] UNITY ADS Failed to Show");
			}
			else
			{
				Trace.Log("[AdHandler] UNITY ADS Failed to Show Null Callback");
			}



		}
		else
		{
			// Zones are tried in list order, and only the first ready one is shown.
			foreach (string zone in RewardZones)
			{


				if (Advertisement.IsReady(zone))
				{
					Trace.Log("[AdHandler] UNITY ADS Showing " + zone);
					var options = new ShowOptions()
					{
						resultCallback = result =>
						{
							if (callback != null)
							{
								Trace.Log("[AdHandler] UNITY ADS CALLBACK " + result.ToString());
								OnFinishAd(result, callback);
							}
							else
							{
								Trace.Log("[AdHandler] UNITY ADS NULL CALLBACK " + result.ToString());
							}
			            
						}
					};
					Advertisement.Show(zone, options);
					break;
				}
			}

		}
	}

	public override string Name()
	{
		return "UnityAds";
	}

	private void OnFinishAd(ShowResult result, Action<Result> callback)
	{
		if (callback != null)
		{

			// Failed maps to FAILED, Finished to SUCCESS and Skipped to CANCELLED; any other value
			// calls nothing.
			if (result == ShowResult.Failed)
			{
				callback(AdHandler.Result.FAILED);
				Trace.Log("[AdHandler] UNITY ADS Failed");
			}
			else if (result == ShowResult.Finished)
			{
				callback(AdHandler.Result.SUCCESS);
				Trace.Log("[AdHandler] UNITY ADS Success");
			}
			else if (result == ShowResult.Skipped)
			{
				callback(AdHandler.Result.CANCELLED);
				Trace.Log("[AdHandler] UNITY ADS Cancelled");
			}

		}
		else
		{
			Trace.Log("[AdHandler] UNITY ADS ERROR, Callback is null");
		}
	}


}
