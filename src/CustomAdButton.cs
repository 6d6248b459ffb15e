/*
 * Banner button that shows the ad and x sprites given to SetAd and opens the stored link when
 * clicked; Start wires the Button's click to OnClick.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class CustomAdButton : MonoBehaviour {

    public Image targetImage;
    public Image xImage;

    public string link;

    // Use this for initialization
    void Start () {
        Button btn = GetComponent<Button>();
        btn.onClick.AddListener(OnClick);

    }

    public void SetAd(Sprite adSprite, Sprite xSprite, Vector2 xOffset, string link)
    {
        this.link = link;

        targetImage.sprite          = adSprite;

        xImage.sprite               = xSprite;

        var rt                      = xImage.rectTransform;
        var adSize                  = rt.sizeDelta;

        // The x image is placed by scaling the offset by its own sizeDelta, so an offset of (0.5,
        // -0.5) on a 40x40 image gives (20, -20).
        rt.anchoredPosition         = new Vector2(xOffset.x * adSize.x, xOffset.y * adSize.y);

    }

    void OnClick()
    {
        Application.OpenURL(link);
    }
}
