/*
 * Instantiates a notification icon prefab and pins it near this UI element's upper right. The icon
 * is placed half the width right of and a third of the height above this rect's local position,
 * then parented to this rect. RemoveIcon destroys the most recently added icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotifIconHandler : MonoBehaviour {

    GameObject _icon;
    RectTransform _rt;
    RectTransform _irt;

	void Start () {
    }

    /// <summary>
    /// The icon is first parented to this rect's parent, so anchoredPosition is set in the same
    /// space as _rt.localPosition. The final SetParent keeps its world position, so the icon then
    /// moves with this object.
    /// </summary>
    public void AddIcon () {
        _icon = (GameObject)Instantiate (AssetManager.Instance.Load ("UI/NotifIcon"));
        _rt = gameObject.GetComponent<RectTransform>();
        _irt = _icon.GetComponent<RectTransform>();
        _irt.transform.SetParent (gameObject.GetComponent<RectTransform>().parent.parent);
        _irt.transform.SetParent (_rt.parent);
        _irt.anchoredPosition = _rt.localPosition + new Vector3(_rt.sizeDelta.x*0.5f, _rt.sizeDelta.y*0.33f, 0);
        _irt.localScale = new Vector3(1, 1, 1);
        _irt.transform.SetParent (_rt);
    }

    public void RemoveIcon () {
        if (_icon != null) {
            Destroy (_icon);
        }
    }

	void Update () {

	}
}
