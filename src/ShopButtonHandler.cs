/*
 * Makes a shop item button select its item when clicked. The click enlarges this item, shrinks
 * every other item in the scroller, and passes the item and its index to the info panel through
 * SendMessage.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ShopButtonHandler : MonoBehaviour
{
    private ScrollFilmLayer _shopScroller;
    private GameObject _shopInfo;

    // Use this for initialization
    void Start()
    {
        _shopInfo = GameObject.Find("Shop Info");
        // Finds the scroller through scene object names, so these names must exist when Start
        // runs.
        _shopScroller = GameObject.Find("Item Scroller").transform.Find("Scroll View").GetComponent<ScrollFilmLayer>();
        gameObject.GetComponent<Button>().onClick.AddListener(clickListener);
    }

    // Update is called once per frame
    void Update()
    {

    }

    void clickListener()
    {
        foreach (GameObject item in _shopScroller.GetItems())
        {
            // The clicked item tweens to full size and every other item to 0.9 over 0.1 s.
            if (item == gameObject) { LeanTween.scale(item, new Vector3(1, 1f, 1), 0.1f); }
            else { LeanTween.scale(item, new Vector3(0.9f, 0.9f, 1), 0.1f); }
        }

        // If "Shop Info" was not found in Start, the lookup falls back to an object named "Item
        // Info" on the first click.
        if (_shopInfo == null) { _shopInfo = GameObject.Find("Item Info"); }
        _shopInfo.SendMessage("SetInfo", gameObject);
        // The index is the button's position in the scroller's item list; the receiver gets -1 if
        // the button is not in that list.
        _shopInfo.SendMessage("SetUpgrades", _shopScroller.GetItems().IndexOf(gameObject));
    }

    public void OnPointerDown()
    {
    }

    void OnDestroy()
    {
        gameObject.GetComponent<Button>().onClick.RemoveListener(() =>
        {
            clickListener();
            return;
        });
    }
}
