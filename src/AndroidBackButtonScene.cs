/*
 * Each frame, a back press triggers a back action, unless a back popup already exists or the
 * cooldown is still running. A back press is Rewired's "UICancel" for player 0 or the Escape key.
 * On the scene named "MainMenu", the back action spawns a confirm popup with a random localized
 * quit message and wires its confirm callback to quitting. In any other scene it clicks the Button
 * on this same GameObject. After each trigger, presses are ignored for 60 frames.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AndroidBackButtonScene : MonoBehaviour
{
    /// <summary>
    /// Frames left before another back press is accepted; Update counts it down by one each frame,
    /// so 60 is about one second at 60 fps.
    /// </summary>
    private int _skipInput = 0;
    private Player _rePlayer;
    
    void Start()
    {
        _rePlayer = ReInput.players.GetPlayer(0);
    }

    // Update is called once per frame
    void Update()
    {
        // The popup check keeps a second press from acting while an AndroidBackButtonPopup
        // instance exists, and the cooldown check blocks presses during the 60 frames after a
        // trigger.
        if ((_rePlayer.GetButtonDown("UICancel") || Input.GetKeyDown(KeyCode.Escape)) && _skipInput == 0 && AndroidBackButtonPopup.Instance == null) {
            doBackAction();
            _skipInput = 60;
        }

        if (_skipInput > 0) {
            _skipInput--;
        }
    }

    private void doBackAction() {
        if (SceneManager.GetActiveScene().name == "MainMenu") {
            quitConfirm();
        } else {    
            // Outside the main menu this needs a Button on the same GameObject; GetComponent
            // returns null without one, and the Invoke call then throws.
            this.gameObject.GetComponent<Button>().onClick.Invoke();
        }
    }

    private void quitConfirm() {
        GameObject popup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupConfirm"), Vector3.zero, default(Quaternion));
        popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
        List<string> quitMessages = new List<string>();
        quitMessages.Add(LocalizableText.getLocalTextAt("pause_quit_mes1"));
        quitMessages.Add(LocalizableText.getLocalTextAt("pause_quit_mes2"));
        quitMessages.Add(LocalizableText.getLocalTextAt("pause_quit_mes3"));
        quitMessages.Add(LocalizableText.getLocalTextAt("pause_quit_mes4"));
        // The int overload of Random.Range excludes its upper bound, so the index is 0 to 3 across
        // the four messages.
        popup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("pause_quit"), quitMessages[Random.Range(0, quitMessages.Count)]);
        // quitGame runs on confirm; the cancel callback is null.
        popup.GetComponent<PopupConfirmHandler>().SetCallBacks(quitGame, null);
        FeedbackManager.Instance.NotifWarning();
    }

    private void quitGame() {
        if (Application.platform == RuntimePlatform.Android) {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            // On Android the app is first sent to the background, then finishAffinity closes this
            // activity and the ones below it in the task that share its affinity.
            activity.Call<bool>("moveTaskToBack", true);
            activity.Call("finishAffinity");
        } else {
            Application.Quit();
        }
    }
}
