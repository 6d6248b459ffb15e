/*
 * Drives the game-mode menu's three slots. Start refreshes each slot's button from SaveManager,
 * dimming it and showing its Lock child while the mode is locked. The public DoCheck methods run
 * from the buttons: an unlocked mode goes straight to its character select, and a locked one opens
 * a confirm popup whose accept callback tries to buy the mode. Each pay method either unlocks the
 * mode, deducts its price and moves on, or sends the player to BuyCoins when the balance falls
 * short.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class GamesModesHandler : MonoBehaviour 
{
	void Start () 
	{
        // Survival is marked unlocked before checkSurvival reads the flag, so its slot is drawn
        // unlocked here.
        SaveManager.Instance.SetSurvivalUnlocked(true);
		checkEndless();
		checkSurvival();
		checkBoss();
	}
	
	void Update () 
	{
	}
	
	public void DoCheckEndlessUnlock()
	{
		if(!SaveManager.Instance.GetEndlessUnlocked())
		{
			// The popup goes under CanvasTransition, and its Image is widened to 870 before the
			// texts are set.
			GameObject popup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupConfirm"), Vector3.zero, new Quaternion());
			popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);

			Vector2 newSize = popup.transform.Find("Image").GetComponent<RectTransform>().sizeDelta;
			newSize.x = 870;
			popup.transform.Find("Image").GetComponent<RectTransform>().sizeDelta = newSize;

			popup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("confirm_endlessbuy_title"), LocalizableText.getLocalTextAt("confirm_endlessbuy_mes"));
			popup.GetComponent<PopupConfirmHandler>().SetCallBacks(payEndlessUnlock, null);
			FeedbackManager.Instance.NotifWarning();
		}
		else
		{
            GameObject.Find("Main Camera").GetComponent<UISceneHandler>().StartEndlessCharSelect();
		}
	}

    private void payEndlessUnlock()
    {
        // The price check is inclusive. With exactly 5000 coins the unlock succeeds and leaves 0.
        // With 4999 the player goes to BuyCoins and nothing is deducted.
        if(SaveManager.Instance.GetCoins() >= 5000)
        {
            SaveManager.Instance.SetEndlessUnlocked(true);
            SaveManager.Instance.AddCoins(-5000);
            // Unlike the already-unlocked path, which calls StartEndlessCharSelect, a fresh
            // purchase sets the mode to ENDLESS here and loads CharacterSelect through a
            // transition.
            GameManager.Instance.Mode = GameMode.ENDLESS;
            GameObject.Find("Main Camera").GetComponent<UISceneHandler>().LoadNewSceneWithTransition("CharacterSelect");
        }
        else
        {
            GameObject.Find("Main Camera").GetComponent<UISceneHandler>().BuyCoins();
        }
    }

	private void checkEndless()
	{
		// ModeSlot1 holds endless, ModeSlot2 survival and ModeSlot3 boss rush.
		GameObject endless = gameObject.transform.Find("Scroll View/Viewport/Content/ModeSlot1/Button").gameObject;

		if(SaveManager.Instance.GetEndlessUnlocked())
		{
			// Unlocked buttons get full 255 colour and lose the lock, while locked ones below are
			// dimmed to 64.
			GOMacros.SetColor(endless, 255, 255, 255, 255);
			endless.transform.Find("Lock").gameObject.SetActive(false);

			// The endless tutorial popup appears on a visit after unlocking. FirstEndless is set
			// right after it, so this branch is skipped while that flag stays true.
			if(!SaveManager.Instance.FirstEndless)
    		{
    			GameObject popup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, new Quaternion());
    			popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
    			popup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("tutorial_endless"), LocalizableText.getLocalTextAt("tutorial_endless_mes"));
				popup.GetComponent<PopupConfirmHandler>().SetCallBacks(null, null);
				SaveManager.Instance.FirstEndless = true;
				FeedbackManager.Instance.NotifSuccess();
    		}
		}
		else
		{
			GOMacros.SetColor(endless, 64, 64, 64, 255);
			endless.transform.Find("Lock").gameObject.SetActive(true);
		}
	}

    /// <summary>
    /// Same flow as endless but at 12000 coins, and a successful purchase goes directly to
    /// StartBossCharSelect.
    /// </summary>
    public void DoCheckBossRushUnlock()
    {
        if(!SaveManager.Instance.GetBossRushUnlocked())
        {
            GameObject popup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupConfirm"), Vector3.zero, new Quaternion());
            popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);

            Vector2 newSize = popup.transform.Find("Image").GetComponent<RectTransform>().sizeDelta;
            newSize.x = 870;
            popup.transform.Find("Image").GetComponent<RectTransform>().sizeDelta = newSize;

            popup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("confirm_bossbuy_title"), LocalizableText.getLocalTextAt("confirm_bossbuy_mes"));
            popup.GetComponent<PopupConfirmHandler>().SetCallBacks(payBossRushUnlock, null);
            FeedbackManager.Instance.NotifWarning();
        }
        else
        {
            GameObject.Find("Main Camera").GetComponent<UISceneHandler>().StartBossCharSelect();
        }
    }

    private void payBossRushUnlock()
    {
        // The unlock flag is set before the coins are deducted, and the check is again inclusive,
        // so exactly 12000 coins is enough.
        if(SaveManager.Instance.GetCoins() >= 12000)
        {
            SaveManager.Instance.SetBossRushUnlocked(true);
            SaveManager.Instance.AddCoins(-12000);
            GameObject.Find("Main Camera").GetComponent<UISceneHandler>().StartBossCharSelect();
        }
        else
        {
            GameObject.Find("Main Camera").GetComponent<UISceneHandler>().BuyCoins();
        }
    }

	private void checkBoss()
	{
		GameObject boss = gameObject.transform.Find("Scroll View/Viewport/Content/ModeSlot3/Button").gameObject;

		if(SaveManager.Instance.GetBossRushUnlocked())
		{
			GOMacros.SetColor(boss, 255, 255, 255, 255);
			boss.transform.Find("Lock").gameObject.SetActive(false);
		}
		else
		{
			GOMacros.SetColor(boss, 64, 64, 64, 255);
			boss.transform.Find("Lock").gameObject.SetActive(true);
		}
	}

    /// <summary>
    /// Mirrors the boss rush purchase flow with a 12000-coin price, leading to
    /// StartSurvivalCharSelect.
    /// </summary>
    public void DoCheckSurvivalUnlock()
    {
        if(!SaveManager.Instance.GetSurvivalUnlocked())
        {
            GameObject popup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupConfirm"), Vector3.zero, new Quaternion());
            popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);

            Vector2 newSize = popup.transform.Find("Image").GetComponent<RectTransform>().sizeDelta;
            newSize.x = 870;
            popup.transform.Find("Image").GetComponent<RectTransform>().sizeDelta = newSize;

            popup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("confirm_bossbuy_title"), LocalizableText.getLocalTextAt("confirm_bossbuy_mes"));
            popup.GetComponent<PopupConfirmHandler>().SetCallBacks(paySurvivalUnlock, null);
            FeedbackManager.Instance.NotifWarning();
        }
        else
        {
            GameObject.Find("Main Camera").GetComponent<UISceneHandler>().StartSurvivalCharSelect();
        }
    }

    private void paySurvivalUnlock()
    {
        if(SaveManager.Instance.GetCoins() >= 12000)
        {
            SaveManager.Instance.SetSurvivalUnlocked(true);
            SaveManager.Instance.AddCoins(-12000);
            GameObject.Find("Main Camera").GetComponent<UISceneHandler>().StartSurvivalCharSelect();
        }
        else
        {
            GameObject.Find("Main Camera").GetComponent<UISceneHandler>().BuyCoins();
        }
    }

    private void checkSurvival()
    {
        GameObject survival = gameObject.transform.Find("Scroll View/Viewport/Content/ModeSlot2/Button").gameObject;

        if(SaveManager.Instance.GetSurvivalUnlocked())
        {
            GOMacros.SetColor(survival, 255, 255, 255, 255);
            survival.transform.Find("Lock").gameObject.SetActive(false);
        }
        else
        {
            GOMacros.SetColor(survival, 64, 64, 64, 255);
            survival.transform.Find("Lock").gameObject.SetActive(true);
        }
    }
}
