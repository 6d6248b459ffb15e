/*
 * Shares a screenshot on Android. OnShare starts a coroutine that saves the screen as a PNG file,
 * then checks the external-storage write permission. It sends the image with a text message
 * through a chooser, or shows a popup when permission is refused. _isProcessing blocks a second
 * capture from starting while the coroutine runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class ShareScreenHandler : MonoBehaviour
{
    private bool _isProcessing;

    private string _filePath;

    // Use this for initialization
    void Start()
    {
        _isProcessing = false;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnShare()
    {

        if (_isProcessing) return;

        _isProcessing = true;

        StartCoroutine(createImage());
    }

    IEnumerator createImage()
    {

        // ReadPixels reads the current render target, so the capture waits until the frame has
        // finished rendering.
        yield return new WaitForEndOfFrame();

        Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
        texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        texture.Apply();

        byte[] bytes = texture.EncodeToPNG();

        // The file name is fixed under persistentDataPath, so each share overwrites the previous
        // capture.
        string file = "lastScreenshot.png";
        _filePath = Path.Combine(Application.persistentDataPath, file);


        File.WriteAllBytes(_filePath, bytes);

        yield return new WaitForEndOfFrame();
        yield return null;

        Debug.Log(_filePath);

        // _isProcessing clears as soon as shareAndroid returns, which on the request path is
        // before the delayed re-check.
        shareAndroid();
        _isProcessing = false;

    }

    private void shareAndroid()
    {
        if (UniAndroidPermission.IsPermitted(AndroidPermission.WRITE_EXTERNAL_STORAGE))
        {
            doAndroidShare();

            Debug.Log("PERMISSION SUCCESS ALWAYS");
        }
        else
        {

            // The grant and deny callbacks are empty; the result is instead polled once, 0.66 s
            // later.
            UniAndroidPermission.RequestPremission(AndroidPermission.WRITE_EXTERNAL_STORAGE, () => { }, () => { });

            LeanTween.delayedCall(gameObject, 0.66f, () =>
            {
                if (UniAndroidPermission.IsPermitted(AndroidPermission.WRITE_EXTERNAL_STORAGE))
                {
                    doAndroidShare();

                    Debug.Log("PERMISSION SUCCESS");
                }
                else
                {

                    // On refusal, a notification popup is placed under CanvasTransition with a
                    // message and no callbacks.
                    GameObject notifPop = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, new Quaternion());
                    notifPop.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);

                    notifPop.GetComponent<PopupConfirmHandler>().SetText("Permission Denied", "The game needs access to external storage to create a screenshot.");
                    notifPop.GetComponent<PopupConfirmHandler>().SetCallBacks(null, null);

                    Debug.Log("PERMISSION DENIED");

                    FeedbackManager.Instance.NotifWarning();
                }

            });

        }

    }

    private void doAndroidShare()
    {


        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), "Help me rescue more Aliens! Download the game now at the Play Store! https://play.google.com/store/apps/details?id=com.vallalor.agentaliens");
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");

        AndroidJavaObject uriObject = new AndroidJavaClass("android.net.Uri").CallStatic<AndroidJavaObject>("parse", "file://" + _filePath); //メッセージ
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        // This second setType replaces text/plain, so the intent goes out as image/png with the
        // text as an extra.
        intentObject.Call<AndroidJavaObject>("setType", "image/png");

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        // The chooser lets the user pick the target app and carries the title passed here.
        AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Agent Aliens");



        currentActivity.Call("startActivity", jChooser); //resultの処理はとらない方向で。
    }

    private void shareIOS() {

    }

}
