/*
 * Runs the coin shop popup: it fills six slots from the store products, starts purchases through
 * IAPManager with per-product success and failure callbacks, and grants the matching rewards. Each
 * purchase or restore shows the spinner until a callback calls endSpinner, which also re-reads the
 * slot states. Bundle purchases and restores also reload the active scene when it is the map or
 * character select scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class PopupShopHandler : MonoBehaviour
{
    GameObject _image;

    GameObject _coins;
    GameObject _spinner;

    GameObject _content;
    void Awake()
    {
        _image = gameObject.transform.Find("Image").gameObject;
        _coins = _image.transform.Find("Coins").gameObject;
        _spinner = gameObject.transform.Find("Spinner").gameObject;
        // _content holds the ShopSlotN children that checkIAPAvailable and OpenPopup address by
        // name.
        _content = gameObject.transform.Find("Image").Find("Scroll View").Find("Viewport").Find("Content").gameObject;

        updateCoins(0);
    }
    void Start()
    {
        OpenPopup();
    }

    /// <summary>
    /// The label shows the saved total, zero-padded to six digits (4200 becomes "004200"), while
    /// value is only passed on to the scene's UISceneHandler; callers pass the amount just granted,
    /// or 0 for a plain refresh.
    /// </summary>
    void updateCoins(int value)
    {
        if(_coins != null)
            _coins.GetComponent<Text>().text = SaveManager.Instance.GetCoins().ToString("D6");

        Camera.main.GetComponent<UISceneHandler>().UpdateCoins(value);
    }
    void Update()
    {

    }

    public void OpenPopup()
    {
        _coins = _image.transform.Find("Coins").gameObject;
        _spinner = gameObject.transform.Find("Spinner").gameObject;
        checkIAPAvailable();
        
        // Setting the scale to 0 and tweening it to 1 over 0.15 s gives the zoom-in, and
        // ClosePopup reverses it before destroying the object.
        GOMacros.SetScale(_image, 0, 0, 0);
        LeanTween.scale(_image, new Vector3(1, 1, 1), 0.15f);

        AnalyticsManager.Instance.LogShopUp();
        // Initial focus goes to the sixth slot's button.
        var button = gameObject.transform.Find("Image/Scroll View/Viewport/Content/ShopSlot6/Button")?.gameObject;
        UISelector.Instance.SelectOnPopup(gameObject, button);
        _content.GetComponent<ListPositionCtrl>().moveContentBy(4);
    }
    public void ClosePopup()
    {
        LeanTween.scale(_image, new Vector3(0, 0, 0), 0.15f).setOnComplete(()=>{Destroy(gameObject, 0.032f);});
        AnalyticsManager.Instance.LogShopDown();
        UISelector.Instance.ReselectOnClose(gameObject);
    }
    public void OnCancel()
    {
        ClosePopup();
    }



    void checkIAPAvailable()
    {
        // Slot i reads prods[i-1], so ShopSlot1 is the 3000-coin pack and ShopSlot6 is the
        // upgraded-aliens bundle; the seventh, season-pass id is reached only through
        // OnBuyBundle4.
        List<string> prods = new List<string>();
        prods.Add("package_3000_coins");
        prods.Add("package_12000_coins");
        prods.Add("package_50000_coins");
        prods.Add("package_story_full_plus_50000_coins");
        prods.Add("package_unlock_story_plus_base_aliens_plus_50000_coins");
        prods.Add("package_story_full_plus_upgraded_base_aliens_plus_50000_coins");
        prods.Add("package_story_full_plus_upgraded_base_aliens_season_pass_plus_50000_coins");

        for(int i = 1; i <= 6; i++)
        {
            
            Transform shopSlot = _content.transform.Find("ShopSlot" + i);
            GameObject slotText = shopSlot.Find("Text").gameObject;
            GameObject slotButton = shopSlot.Find("Button").gameObject;
            GameObject textPrice = shopSlot.Find("Button").Find("Text").gameObject;

            // When the store is not ready, every slot is disabled and grayed, and its labels keep
            // their existing text.
            if(IAPManager.Instance.HasInitialized())
            {
                slotText.GetComponent<Text>().text = IAPManager.Instance.GetProductDescription(prods[i-1]);
                textPrice.GetComponent<Text>().text =  IAPManager.Instance.GetProductPrice(prods[i-1]);

                slotButton.GetComponent<Button>().interactable = true;

                // A restored product can't be bought again: its button is disabled, its
                // GenericButton and EventTrigger components are destroyed, and the price label is
                // replaced.
                if(IAPManager.Instance.GetProductRestored(prods[i-1]))
                {
                    slotButton.GetComponent<Button>().interactable = false;
                    Destroy(slotButton.GetComponent<GenericButton>());
                    Destroy(slotButton.GetComponent<EventTrigger>());
                    textPrice.GetComponent<Text>().text = "Already\nPurchased";
                }
            }else{
                slotButton.GetComponent<Button>().interactable = false;
                slotButton.GetComponent<GenericButton>().enabled = false;
                slotButton.GetComponent<Image>().color = Color.gray;
            }
        }
    }


    /// <summary>
    /// This is the failure callback for every purchase: it only hides the spinner and refreshes the
    /// slots, and nothing is granted.
    /// </summary>
    void purchaseFailed()
    {
        endSpinner();
        Trace.Log("Purchase Fail");
    }

    void startSpinner()
    {
        // The spinner is looked up again when the cached reference compares null.
        if(_spinner == null)
            _spinner = gameObject.transform.Find("Spinner").gameObject;

        if(_spinner != null)
            _spinner.SetActive(true);
    }
    void endSpinner()
    {
        if(_spinner == null)
            _spinner = gameObject.transform.Find("Spinner").gameObject;

        if(_spinner != null)
            _spinner.SetActive(false);

        // The delayed re-check lets the purchase callback finish first: the bundle callbacks call
        // SetProductRestored after endSpinner, and the refresh 0.16 s later sees that flag.
        LeanTween.delayedCall(gameObject, 0.16f, ()=>{checkIAPAvailable();});
    }

    public void OnBuyCoinPack1()
    {
        startSpinner();
        // purchasedCoinPack1 runs on a successful purchase and purchaseFailed otherwise; the
        // spinner stays up until one of them calls endSpinner.
        IAPManager.Instance.OnPurchaseClicked("package_3000_coins", purchasedCoinPack1, purchaseFailed);
    }
    void purchasedCoinPack1()
    {
        // Each coin pack grants its amount, logs it with the current scene name, and passes the
        // same amount to updateCoins.
        IAPActions.BuyCoins(3000);
        AnalyticsManager.Instance.LogIAPBuy(AnalyticsManager.IAPCoinPack1, SceneManager.GetActiveScene().name, 3000);
        Trace.Log("3000");

        updateCoins(3000);
        endSpinner();
        FeedbackManager.Instance.NotifSuccess();
    }

    public void OnBuyCoinPack2()
    {
        startSpinner();
        IAPManager.Instance.OnPurchaseClicked("package_12000_coins", purchasedCoinPack2, purchaseFailed);
    }
    void purchasedCoinPack2()
    {
        IAPActions.BuyCoins(12000);
        AnalyticsManager.Instance.LogIAPBuy(AnalyticsManager.IAPCoinPack2, SceneManager.GetActiveScene().name, 12000);
        Trace.Log("12000");
        updateCoins(12000);
        endSpinner();
        FeedbackManager.Instance.NotifSuccess();
    }

    public void OnBuyCoinPack3()
    {
        startSpinner();
        IAPManager.Instance.OnPurchaseClicked("package_50000_coins", purchasedCoinPack3, purchaseFailed);
    }
    void purchasedCoinPack3()
    {
        IAPActions.BuyCoins(50000);
        AnalyticsManager.Instance.LogIAPBuy(AnalyticsManager.IAPCoinPack3, SceneManager.GetActiveScene().name, 50000);
        Trace.Log("50000");
        updateCoins(50000);
        endSpinner();
        FeedbackManager.Instance.NotifSuccess();
    }

    public void OnBuyStory()
    {
    }
    void purchasedStory()
    {
    }

    public void OnBuyBundle1()
    {
        startSpinner();
        IAPManager.Instance.OnPurchaseClicked("package_story_full_plus_50000_coins", purchasedBundle1, purchaseFailed);
    }
    void purchasedBundle1()
    {
        // This bundle grants the story and 50000 coins through two IAPActions calls, while bundles
        // 2 to 4 use one call each; every bundle logs 50000 coins.
        IAPActions.BuyStory();
        IAPActions.BuyCoins(50000);
        AnalyticsManager.Instance.LogIAPBuy(AnalyticsManager.IAPStoryBundle1, SceneManager.GetActiveScene().name, 50000);

        updateCoins(50000);
        endSpinner();
        popupStoryPrompt();
        // Marking the product restored makes the delayed slot refresh show it as already
        // purchased.
        IAPManager.Instance.SetProductRestored("package_story_full_plus_50000_coins", true);
        FeedbackManager.Instance.NotifSuccess();
        // Only the map scene is reloaded here; bundles 2 to 4 fall back to the character select
        // scene when the map scene is not active.
        refreshScene("MapScreen");
    }

    public void OnBuyBundle2()
    {
        startSpinner();
        IAPManager.Instance.OnPurchaseClicked("package_unlock_story_plus_base_aliens_plus_50000_coins", purchasedBundle2, purchaseFailed);
    }
    void purchasedBundle2()
    {
        IAPActions.BuyBundle2();
        AnalyticsManager.Instance.LogIAPBuy(AnalyticsManager.IAPStoryBundle2, SceneManager.GetActiveScene().name, 50000);
        updateCoins(50000);
        endSpinner();
        popupStoryPrompt();
        IAPManager.Instance.SetProductRestored("package_unlock_story_plus_base_aliens_plus_50000_coins", true);
        FeedbackManager.Instance.NotifSuccess();
        // refreshScene returns false without scheduling a reload when the name does not match,
        // which triggers the second try.
        if(!refreshScene("MapScreen"))
        {
            refreshScene("CharacterSelect");
        }
    }

    public void OnBuyBundle3()
    {
        startSpinner();
        IAPManager.Instance.OnPurchaseClicked("package_story_full_plus_upgraded_base_aliens_plus_50000_coins", purchasedBundle3, purchaseFailed);
    }
    void purchasedBundle3()
    {
        IAPActions.BuyBundle3();
        AnalyticsManager.Instance.LogIAPBuy(AnalyticsManager.IAPStoryBundle3, SceneManager.GetActiveScene().name, 50000);
        updateCoins(50000);
        endSpinner();
        popupStoryPrompt();
        IAPManager.Instance.SetProductRestored("package_story_full_plus_upgraded_base_aliens_plus_50000_coins", true);
        FeedbackManager.Instance.NotifSuccess();
        if(!refreshScene("MapScreen"))
        {
            refreshScene("CharacterSelect");
        }
    }

    public void OnBuyBundle4()
    {
        startSpinner();
        IAPManager.Instance.OnPurchaseClicked("package_story_full_plus_upgraded_base_aliens_season_pass_plus_50000_coins", purchasedBundle4, purchaseFailed);
    }
    void purchasedBundle4()
    {
        IAPActions.BuyBundle4();
        AnalyticsManager.Instance.LogIAPBuy(AnalyticsManager.IAPStoryBundle4, SceneManager.GetActiveScene().name, 50000);
        updateCoins(50000);
        endSpinner();
        popupStoryPrompt();
        IAPManager.Instance.SetProductRestored("package_story_full_plus_upgraded_base_aliens_season_pass_plus_50000_coins", true);
        FeedbackManager.Instance.NotifSuccess();
        if(!refreshScene("MapScreen"))
        {
            refreshScene("CharacterSelect");
        }
    }

    void popupStoryPrompt()
    {
        // The story notice appears 0.32 s later and is parented to CanvasTransition with
        // worldPositionStays false, so it takes that canvas's layout.
        LeanTween.delayedCall(gameObject, 0.32f, ()=>{
            GameObject popup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, Quaternion.identity);
            popup.transform.SetParent (GameObject.Find("CanvasTransition").transform, false);
            popup.GetComponent<PopupConfirmHandler>().SetText("Story Fully Unlocked!", "The first Levels of all Sectors are now unlocked.");
            FeedbackManager.Instance.NotifSuccess();
        });
    }

    public void OnRestoreStart()
    {
        startSpinner();
        Debug.Log("OnRestoreStart");
        // OnRestoreEnd is passed as the completion callback and receives whether anything was
        // restored.
        IAPManager.Instance.RestoreProducts(OnRestoreEnd);
    }
    public void OnRestoreEnd(bool didRestore)
    {
        Debug.Log("OnRestoreEnd " + didRestore);
        // The notice reads "Completed." whatever didRestore is; the flag only reaches the log.
        GameObject popup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, Quaternion.identity);
        popup.transform.SetParent (GameObject.Find("CanvasTransition").transform, false);
        popup.GetComponent<PopupConfirmHandler>().SetText("Restore Purchases", "Completed.");
        FeedbackManager.Instance.NotifWarning();
        endSpinner();
        // Passing 0 refreshes the coin label from the saved total without adding an amount.
        updateCoins(0);
        if(!refreshScene("MapScreen"))
        {
            refreshScene("CharacterSelect");
        }
    }

    bool refreshScene(string name)
    {
        // Contains matches substrings, so any active scene whose name includes the given text
        // counts; the reload targets whichever scene is active when the 2.5 s delay ends.
        bool hasName = SceneManager.GetActiveScene().name.Contains(name);
        if(hasName)
        {
            LeanTween.delayedCall(gameObject, 2.5f, ()=>{SceneManager.LoadScene(SceneManager.GetActiveScene().name);});
        }
        return hasName;
    }
}
