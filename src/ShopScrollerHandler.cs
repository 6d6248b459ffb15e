using UnityEngine;
using UnityEngine.UI;

public class ShopScrollerHandler : MonoBehaviour
{
    private GameObject _shopInfo;
    private ScrollFilmLayer _scrollFilm;

    // Use this for initialization
    void Start()
    {
        _shopInfo = GameObject.Find("Shop Info");
        _scrollFilm = null;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Each snap or auto-select selects the scroller's current item. The scroller that sent the
    /// first one is kept in _scrollFilm.
    /// </summary>
    public void OnScrollSnap(ScrollFilmLayer pSender)
    {
        if (_scrollFilm == null)
        {
            _scrollFilm = pSender;
        }
        selectItem(_scrollFilm.GetCurrentItem(), _scrollFilm.GetItems().IndexOf(_scrollFilm.GetCurrentItem()));
    }

    public void OnAutoSelect(ScrollFilmLayer pSender)
    {
        if (_scrollFilm == null)
        {
            _scrollFilm = pSender;
        }
        selectItem(_scrollFilm.GetCurrentItem(), _scrollFilm.GetItems().IndexOf(_scrollFilm.GetCurrentItem()));
    }

    /// <summary>
    /// Sets the chosen item to scale 1 and the rest to 0.9, then passes the item and index to the
    /// info object.
    /// </summary>
    private void selectItem(GameObject item, int index)
    {
        foreach (GameObject gameObj in _scrollFilm.GetItems())
        {
            if (gameObj == item) { LeanTween.scale(gameObj, new Vector3(1, 1f, 1), 0.1f); }
            else { LeanTween.scale(gameObj, new Vector3(0.9f, 0.9f, 1), 0.1f); }
        }

        if (_shopInfo == null) { _shopInfo = GameObject.Find("Item Info"); }
        _shopInfo.SendMessage("SetInfo", item);
        _shopInfo.SendMessage("SetUpgrades", index);
    }
}
