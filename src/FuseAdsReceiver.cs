/*
 * Listens to FuseSDK session events and copies the outcome into AdHandlerFuse.DidInitialize: true
 * on session start and false on a login error. A received configuration is only logged.
 */
using UnityEngine;

public class FuseAdsReceiver : MonoBehaviour 
{
	/// <summary>
	/// Subscribing in Awake registers the handlers before Start runs.
	/// </summary>
	void Awake() 
    {
        FuseSDK.SessionStartReceived += FuseSDK_SessionStartReceived;
        FuseSDK.SessionLoginError += FuseSDK_SessionLoginError;
        FuseSDK.GameConfigurationReceived += FuseSDK_GameConfigurationReceived;
	}

	void Start () 
    {
		
	}
	
	void Update () 
    {
		
	}

    void FuseSDK_SessionStartReceived()
    {
        Debug.Log("Fuse Session Started Successfully");
        AdHandlerFuse.DidInitialize = true;
	}

    void FuseSDK_SessionLoginError(FuseMisc.FuseError error)
    {
        Debug.Log("Fuse Session Error: " + error);
        AdHandlerFuse.DidInitialize = false;
	}

    void FuseSDK_GameConfigurationReceived()
    {
        Debug.Log("Fuse Game Configuration Received");
	}
}
