/*
 * Opens a notification popup under CanvasTransition. It shows a fixed list of release notes under
 * a localized title that includes the app version. Confirm and cancel both call the empty close
 * method, and cancel-out is turned off.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class WhatsNew : MonoBehaviour {

	void Awake () {
    }

	void close() {
    }

	// Use this for initialization
	void Start () {


	}



    public void Popup() {
        GameObject go = (GameObject) Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero,
            Quaternion.identity);
        go.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);

        GameObject image = go.transform.Find("Image").gameObject;
        // Enlarges the panel to 640 by 510 and left-aligns the body so the multi-line list fits.
        image.GetComponent<RectTransform>().sizeDelta = new Vector2(640, 510);

        image.transform.Find("Text").gameObject.GetComponent<Text>().alignment = TextAnchor.MiddleLeft;

		string text = "- New free Alien, Nort.\n- Fixed Collision system issues.\n- Unity game engine update.\n- Multiple UI fixes.";
      
		go.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("main_whatsnew")+": " + Application.version + "?",
		text);
        go.GetComponent<PopupConfirmHandler>().SetCallBacks(close, close);
        go.GetComponent<PopupConfirmHandler>().SetCancelOut(false);
		// When best fit is on for this Text, it can shrink from size 24 down to 2 to fit the body.
		go.transform.Find("Image/Text").GetComponent<Text>().fontSize = 24;
		go.transform.Find("Image/Text").GetComponent<Text>().resizeTextMinSize = 2;
		go.transform.Find("Image/Text").GetComponent<Text>().resizeTextMaxSize = 24;
    }
}
