/*
 * Wraps a GSGooglePlay games-services backend behind GSInterface and tracks whether sign-in
 * succeeded. Initialize creates the backend, and other calls use the interface field it sets.
 * Authentication reports back through didAuthenticate, which sets both flags to the result.
 * Achievement increments and the native achievements view go through only while the initialized
 * flag is true.
 */
using UnityEngine;

 
public class GamesServicesManager
{
    private static GamesServicesManager _instance;

    GSInterface _interface;

    bool _isInitialized = false;
    bool _isSignedIn = false;

    public GamesServicesManager()
    {
        Trace.Log("NEW GAMESSERVICES MANAGER");
    }

    public static GamesServicesManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GamesServicesManager();
            }
            return _instance;
        }
    }

    public void Initialize()
    {
        _interface = new GSGooglePlay();  
        _isInitialized = false;
        _isSignedIn = false;

        _interface.Initialize();
    }

    /// <summary>
    /// Skips the attempt once sign-in has succeeded. A failed attempt leaves the flag false, so
    /// calling this again retries.
    /// </summary>
    public void TryAuthenticate(){
        if (!_isInitialized)
        {
            _interface.Authenticate(didAuthenticate);
        }
    }

    void didAuthenticate(bool success){
        _isInitialized = success;
        _isSignedIn = success;
    }

    /// <summary>
    /// Signs in when signed out. When signed in, it shows a confirm popup with ManualSignOut as the
    /// first callback and plays a warning vibration.
    /// </summary>
    public void DynamicSignIn()
    {
        if (!_isSignedIn)
        {
            ManualSignIn();
        }
        else{

            GameObject popup = (GameObject)GameObject.Instantiate(
                                   AssetManager.Instance.Load("UI/Popup/PopupConfirm"), Vector3.zero,
                                   new Quaternion());

            popup.transform.SetParent(UnityEngine.GameObject.Find("CanvasTransition").transform, false);
            popup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("gpgs_header"), LocalizableText.getLocalTextAt("gpgs_signout"));
            popup.GetComponent<PopupConfirmHandler>().SetCallBacks(ManualSignOut, null);

            FeedbackManager.Instance.NotifWarning();
        }
    }

    public void ManualSignIn()
    {
        _interface.Authenticate(didAuthenticate);
    }

    public void ManualSignOut()
    {
        _interface.SignOut();
        _isInitialized = false;
        _isSignedIn = false;
    }

    public void IncrementAchievement(string id){
        if (_isInitialized && _interface != null){
            _interface.IncrementAchievement(id);
        }
    }

    /// <summary>
    /// Calls the backend with no sign-in or null check, so Initialize must have run first.
    /// </summary>
    public void SyncAchievements(){
        _interface.SyncAchievements();
    }

    public void OpenNativeAchievements(){

        if (_isInitialized && _interface != null){
            _interface.OpenNativeAchievements();
        }
    }
}
