/*
 * Toggles ReplayManager's auto recording and tints the icon red while it is on and white while it
 * is off; the object is deactivated in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReplayStart : MonoBehaviour
{
    Image _icon;

    void Awake()
    {
        _icon = GetComponent<Image>();
        gameObject.SetActive(false);
    }

    public void DoStart()
    {
        ReplayManager.Instance.AutoRecording = !ReplayManager.Instance.AutoRecording;
        changeColor();
    }

    void changeColor()
    {
        if(ReplayManager.Instance.AutoRecording)
            _icon.color = Color.red;
        else
            _icon.color = Color.white;
    }
}
