/*
 * Shows a rating prompt only when the saved play count and rating state allow it, zooms it open,
 * and saves the player's choice to SaveManager. The state goes from 0 to 1 on "later" and to 2 on
 * rate or never, and a state of 2 never passes the display test.
 */
using UnityEngine;
using UnityEngine.UI;
public class PopupRateHandler : MonoBehaviour
{
    GameObject _image;
    GameObject _title;
    GameObject _message;
    GameObject _dim;
    void Awake () 
    {
        _image = gameObject.transform.Find("Image").gameObject;
        _dim = gameObject.transform.Find("Dim").gameObject;

        _title = _image.transform.Find("Title").gameObject;
        _message = _image.transform.Find("Text").gameObject;

        // && binds tighter than ||, so the popup stays when plays are at least 15 with state 0, or
        // at least 7 with state 1; for example, 10 plays with state 0 hides it.
        if(SaveManager.Instance.GetRatingPlays() >= 15 && SaveManager.Instance.GetRatingPending() == 0
            || SaveManager.Instance.GetRatingPlays() >= 7 && SaveManager.Instance.GetRatingPending() == 1)
        {}else{
            gameObject.SetActive(false);
        }

        if(SaveManager.WebDemoMode)
        {
            gameObject.SetActive(false);
        }
    }
    void Start () 
    {
        OpenPopup();
        var button = gameObject.transform.Find("Image/Rate")?.gameObject;
        UISelector.Instance.SelectOnPopup(gameObject, button);
    }
    void Update () 
    {
        
    }

    public void OpenPopup()
    {
        GOMacros.SetScale(_image, 0, 0, 0);
        LeanTween.scale(_image, new Vector3(1, 1, 1), 0.15f);
    }
    public void ClosePopup()
    {
        LeanTween.scale(_image, new Vector3(0, 0, 0), 0.15f).setOnComplete(()=>{Destroy(gameObject, 0.032f);});
        UISelector.Instance.ReselectOnClose(gameObject);
    }
    public void OnRate()
    {
        // The store opens and state 2 is saved only after the 0.15 s shrink completes, while
        // ReselectOnClose below runs at once.
        LeanTween.scale(_image, new Vector3(0, 0, 0), 0.15f).setOnComplete(()=>
            {
                openNativeStore();

                SaveManager.Instance.SetRatingPending(2);
                Destroy(gameObject, 0.032f);
            });
        UISelector.Instance.ReselectOnClose(gameObject);
    }
    public void OnLater()
    {
        // Resetting plays to 0 means the prompt comes back after 7 more counted plays.
        SaveManager.Instance.SetRatingPending(1);
        SaveManager.Instance.SetRatingPlays(0);
        ClosePopup();
    }
    public void OnNever()
    {
        SaveManager.Instance.SetRatingPending(2);
        ClosePopup();
    }

    void openNativeStore()
    {
        Application.OpenURL("http://play.google.com/store/apps/details?id=com.example.app");
    }
}
