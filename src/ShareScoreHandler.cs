/*
 * OnShare builds an Android ACTION_SEND intent with a plain-text subject, title and message and
 * starts it from Unity's current activity through the Android Java bridge.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareScoreHandler : MonoBehaviour 
{


	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void OnShare() {

        shareAndroid();

	}

    private void shareAndroid()
    {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        // Intent setters return the Intent, hence Call<AndroidJavaObject>; the returned object is
        // discarded.
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        
        intentObject.Call<AndroidJavaObject>("putExtra",intentClass.GetStatic<string>("EXTRA_SUBJECT"),"Test Sharing Subject");
        intentObject.Call<AndroidJavaObject>("putExtra",intentClass.GetStatic<string>("EXTRA_TITLE"),"Text Sharing Title");
        intentObject.Call<AndroidJavaObject>("putExtra",intentClass.GetStatic<string>("EXTRA_TEXT"),"Download the game on the Play Store!\nhttp://play.google.com/store/apps/details?id=com.vallalor.agentaliens");

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

        // The intent is started directly, not through createChooser, and no result is read back.
        currentActivity.Call("startActivity", intentObject); //resultの処理はとらない方向で。


    }

    private void shareIOS() { 

        }


}
