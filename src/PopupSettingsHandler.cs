/*
 * Gives initial UI selection to the Sound button when the settings popup starts.
 */
using UnityEngine;

public class PopupSettingsHandler : MonoBehaviour
{
    void Start()
    {
        var button = gameObject.transform.Find("Image/Horizontal/Sound")?.gameObject;
        UISelector.Instance.SelectOnPopup(gameObject, button);
    }
}
