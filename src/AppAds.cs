/*
 * Picks a rewarded-video provider and plays it for the caller. The handler list is built once, in
 * a fixed priority order of two singletons, and each handler is loaded. ShowVideoAd takes the
 * first handler that reports ready and reloads those before it that are not. A coroutine then
 * shows the ad a few frames later, pausing background audio until any result arrives. The caller's
 * callback gets true only for SUCCESS.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class AppAds : MonoBehaviour
{
    private List<AdHandler> _videoAdHandlers;
    private bool _didShow;

    private void Start() {
        initVideoAds();
    }
    /// <summary>
    /// Guarded by the null check so Start and IsVideoReady together build and load the handlers
    /// only once; list order decides which ready handler wins.
    /// </summary>
    private void initVideoAds() {
    	if(_videoAdHandlers == null) {
    		_videoAdHandlers = new List<AdHandler>();
            _videoAdHandlers.Add(AdHandlerFuse.Instance);
            _videoAdHandlers.Add(AdHandlerUnityAds.Instance);
            foreach(AdHandler handler in _videoAdHandlers)
            {
                handler.Load();
            }
    	}
    }
    /// <summary>
    /// A null callback returns before any handler is checked or reloaded, so nothing plays.
    /// </summary>
    public void ShowVideoAd(Action<bool> callback, int type) {
        if(callback == null) return;
            AdHandler chosenHandler = null;
            foreach(AdHandler h in _videoAdHandlers)
            {
                if(h.IsReady() )
                {
                    Trace.Log("[AdHandler] "+h.Name()+" is ready!");
                    chosenHandler = h;
                    break;
                }else{
                    Trace.Log("[AdHandler] "+h.Name()+" is not ready!");    
                }
                // Reached only for handlers that were not ready, since the ready one breaks out
                // first; handlers after the chosen one are neither checked nor reloaded.
                h.Reload();
            }
            // Play it
        StartCoroutine(showVideoOnNextFrames(chosenHandler, callback, type));
    }
    private IEnumerator showVideoOnNextFrames(AdHandler chosenHandler, Action<bool> callback, int type)
    {

        // Showing waits for three end-of-frame points; a null handler still reports false only
        // after this wait.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        if (chosenHandler != null) {

            AudioManager.Instance.PauseBackground(true);
            chosenHandler.Show(type, result => {
                Trace.Log("[AdHandler] Result "+result.ToString());
                // Background audio resumes on every result. Types other than 1, 2 and 3 log
                // no analytics.
                if(result == AdHandler.Result.SUCCESS) {
                    AudioManager.Instance.PauseBackground(false);
                    callback(true);

                    // Analytics Event
                    if(type == 1) {
                        AnalyticsService.Manager.LogContinueAds(chosenHandler.Name());
                    } else if (type == 2) {
                        AnalyticsService.Manager.LogBoostAds(chosenHandler.Name());
                    } else if (type == 3) {
                        AnalyticsService.Manager.LogButtonAds(chosenHandler.Name());
                    }

                }
                else {
                    AudioManager.Instance.PauseBackground(false);
                    callback(false);
                }
            });

        }else{
            callback(false);
            Trace.Log("[AdHandler] No Rewarded Videos to Show");
        }
    }
    public bool IsVideoReady() {
        initVideoAds();

    	bool ready = false;
    	Trace.Log("[AdHandler] Are Videos Ready?");
        // Stops at the first ready handler; IsReady is called again for the log line, so each
        // checked handler is queried twice.
        foreach(AdHandler h in _videoAdHandlers)
        {
            ready = ready || h.IsReady();
            Trace.Log("[AdHandler] "+h.Name()+" IsReady? "+h.IsReady());
            if(ready) {
                break;
            }
        }
        return ready;


    }
}
