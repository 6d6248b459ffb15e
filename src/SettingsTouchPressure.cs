/*
 * A button that flips the saved TouchPressure flag and labels itself with the current state; it
 * deactivates itself in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsTouchPressure : MonoBehaviour
{
    void Awake()
    {
        // Start runs only once the object is active, so the label is set only if something later
        // activates it.
        gameObject.SetActive(false);
    }

    Text _text;

    void Start()
    {
        _text = gameObject.transform.Find("Text").GetComponent<Text>();
        updateTouchIcon();
    }

    public void DoToggleTouch()
    {
        bool p = SaveManager.Instance.TouchPressure;
        SaveManager.Instance.TouchPressure = !p;
        updateTouchIcon();
    }

    void updateTouchIcon()
    {
        if(SaveManager.Instance.TouchPressure)
        {
            _text.text = "3D Touch On";
        }else{
            _text.text = "3D Touch Off";
        }
    }
}
