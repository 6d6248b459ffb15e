/*
 * Plays vibration feedback through the Vibration class, one public method per kind of feedback.
 * Each method returns at once when SaveManager.Instance.HapticFeedback is false. Initialize runs
 * Vibration.Initialize.
 */
using UnityEngine;

public class FeedbackManager
{
    private static FeedbackManager _instance;

    public FeedbackManager()
    {
        Trace.Log("NEW FEEDBACK MANAGER");
    }

    public static FeedbackManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new FeedbackManager();
            }
            return _instance;
        }
    }

    public void Initialize()
    {
        Vibration.Initialize();
    }

    void debug(string text)
    {
    }

    /// <summary>
    /// Flips the saved setting. Each feedback method reads it on every call, so the change applies
    /// to the next call.
    /// </summary>
    public void ToggleFeedback()
    {
        bool value = SaveManager.Instance.HapticFeedback;
        SaveManager.Instance.HapticFeedback = !value;
    }

    public void ImpactLight(){
        debug("Impact Light");
        if (!SaveManager.Instance.HapticFeedback){
            return;
        }

        // Single-pulse durations grow with strength: 75 for selection, 125 light, 250 medium, 500
        // heavy, 1000 error.
        Vibration.Vibrate(125);
    }
    public void ImpactMedium(){
        debug("Impact Medium");
        if (!SaveManager.Instance.HapticFeedback){
            return;
        }

        Vibration.Vibrate(250);
    }
    public void ImpactHeavy(){
        debug("Impact Heavy");
        if (!SaveManager.Instance.HapticFeedback){
            return;
        }

        Vibration.Vibrate(500);
    }
    public void NotifSuccess(){
        debug("Notif Success");
        if (!SaveManager.Instance.HapticFeedback){
            return;
        }

        // Success uses three 125 values separated by 62. The warning pattern uses two separated by
        // 250. Both pass -1 as the second argument.
        long[] pattern = { 0, 125, 62, 125, 62, 125 };
        Vibration.Vibrate(pattern, -1);
    }
    public void NotifWarning(){
        debug("Notif Warning");
        if (!SaveManager.Instance.HapticFeedback){
            return;
        }

        long[] pattern = { 0, 125, 250, 125 };
        Vibration.Vibrate(pattern, -1);
    }
    public void NotifError(){
        debug("Notif Error");
        if (!SaveManager.Instance.HapticFeedback){
            return;
        }

        Vibration.Vibrate(1000);
    }
    public void SelectionChange(){
        debug("Selection Change");
        if (!SaveManager.Instance.HapticFeedback){
            return;
        }

        Vibration.Vibrate(75);
    }
}
