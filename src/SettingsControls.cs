/*
 * Shows the current control scheme icon and opens a controls popup whose callback refreshes that
 * icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsControls : MonoBehaviour
{

    Image _controlImage;

    void Start()
    {
        _controlImage = gameObject.transform.Find("Image").GetComponent<Image>();
        updateControlIcon();
    }

    public void DoToggleControls()
    {
        GameObject popup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupControls"), Vector3.zero, Quaternion.identity);
        popup.transform.SetParent (GameObject.Find("CanvasTransition").transform, false);
        // updateControlIcon is passed as the first callback, so the icon is re-read from the saved
        // gamepad setting when the popup calls it; the second callback is left null.
        popup.GetComponent<PopupConfirmHandler>().SetCallBacks(updateControlIcon, null);
    }

    void updateControlIcon()
    {
        if(SaveManager.Instance.GetGamepad())
        {
            _controlImage.sprite = AssetManager.Instance.LoadSprite("UI/Version6/img_on_screen");
        }else{
            _controlImage.sprite = AssetManager.Instance.LoadSprite("UI/Version6/img_touch_screen");
        }
    }
}
