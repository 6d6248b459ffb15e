/*
 * Drives the pop-up that lets the player skip stages before an endless run. OnSkip adjusts the
 * skip count and shows its coin price. OnStartGame pays that price, uses up an alien ticket, and
 * starts the game; if the player lacks coins, it opens the coin purchase instead. OnPopUp skips
 * the pop-up for campaign, boss rush, survival and web demo and goes straight on. OnCancel tweens
 * the pop-up away and deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Rewired;

public class SkipStageHandler : MonoBehaviour
{
    private Text _levelText;
    private Text _cost;
    private int _skipped;
    private Player _rePlayer;

    // Use this for initialization
    void Start()
    {
        _levelText = gameObject.transform.Find("Image").Find("Level").gameObject.GetComponent<Text>();
        _cost = gameObject.transform.Find("Image").Find("Coins").gameObject.GetComponent<Text>();
        // Reads input from Rewired player 0.
        _rePlayer = ReInput.players.GetPlayer(0);
    }

    // Update is called once per frame
    void Update()
    {
        // While this object is active, the UIStart button does the same as pressing start.
        if(_rePlayer.GetButtonDown("UIStart"))
        {
            OnStartGame();
        }
    }

    /// <summary>
    /// i is added to the running count, so callers pass +1 or -1 steps.
    /// </summary>
    public void OnSkip(int i)
    {
        _skipped += i;
        // The label is computed before clamping and never shows less than 01. A count of -1 or 0
        // shows "01", but the stored count is clamped to 0.
        _levelText.text = Mathf.Max(1, _skipped).ToString("D2");
        _skipped = Mathf.Max(0, _skipped);
        GameManager.Instance.SkippedLevels = Mathf.Max(0, _skipped);
        // Each skipped level costs 12.5 coins: 6 skips show 6 / 4 × 50 = 75, and 5 skips show
        // 62.5.
        _cost.text = "" + (_skipped / 4.0f) * 50;
    }

    public void OnStartGame()
    {

        // The cast drops the fraction, so 5 skips are charged 62 coins while 62.5 is shown.
        int cost = (int)((_skipped / 4.0f) * 50);
        // With no skips the cost is 0, so this passes whenever the coin total is at least 0.
        if (SaveManager.Instance.GetCoins() >= cost)
        {

            SaveManager.Instance.AddCoins(-cost);
            // Only paid skips are logged as a shop purchase.
            if (cost != 0)
            {
                AnalyticsManager.Instance.LogShopBuy(AnalyticsManager.ShopSkipLevels, AnalyticsManager.Instance.LevelsLabel(_skipped, 0), cost);
            }

            // One ticket for the starter unit is used if any remain; the game starts whether or
            // not a ticket was available.
            if (SaveManager.Instance.GetTicketsAlien(GameManager.Instance.GetStarter()) > 0)
            {
                SaveManager.Instance.AddTicketsAlien(GameManager.Instance.GetStarter(), -1);
            }

            GameObject.Find("Main Camera").GetComponent<UISceneHandler>().StartEndlessGameManager();
        }
        else {
            GameObject.Find("Main Camera").GetComponent<UISceneHandler>().BuyCoins();
        }
    }

    public void OnCancel()
    {
        // setRecursive(false) fades only these panels' own colour, not their children.
        LeanTween.color(gameObject.transform.Find("Blur").gameObject.GetComponent<RectTransform>(), Color.clear, 0.2f).setRecursive(false);
        LeanTween.color(gameObject.transform.Find("Dim").gameObject.GetComponent<RectTransform>(), Color.clear, 0.2f).setRecursive(false);
        // The object is deactivated only after the 0.2 s shrink finishes, so the exit animation
        // stays visible.
        LeanTween.scale(gameObject.transform.Find("Image").gameObject, new Vector3(0, 0, 0), 0.2f).setOnComplete(() =>
        {
            gameObject.SetActive(false);
            return;
        });

        UISelector.Instance.ReselectOnClose(gameObject);
    }

    public void OnPopUp()
    {
        if (GameManager.Instance.Mode == GameMode.CAMPAIGN)
        {
            GameObject.Find("Main Camera").GetComponent<UISceneHandler>().LoadNewSceneWithTransition("MapScreen");
        }
        else if (GameManager.Instance.Mode == GameMode.BOSSRUSH)
        {
            GameObject.Find("Main Camera").GetComponent<UISceneHandler>().StartBossGameManager();
        }
        else if (GameManager.Instance.Mode == GameMode.SURVIVAL)
        {
            GameObject.Find("Main Camera").GetComponent<UISceneHandler>().StartSurvivalGameManager();
        }
        else if (SaveManager.WebDemoMode)
        {
            GameObject.Find("Main Camera").GetComponent<UISceneHandler>().StartEndlessGameManager();
        }
        else
        {
            // Focus goes to the SkipOk button. The blur, dim and image are reset to clear and zero
            // scale before tweening in, so reopening always plays from the start.
            UISelector.Instance.SelectOnPopup(gameObject, gameObject.transform.Find("Image/SkipOk").gameObject);
            
            gameObject.SetActive(true);
            GameObject blur = gameObject.transform.Find("Blur").gameObject;
            GameObject dim = gameObject.transform.Find("Dim").gameObject;
            GameObject image = gameObject.transform.Find("Image").gameObject;
            blur.GetComponent<Image>().color = Color.clear;
            dim.GetComponent<Image>().color = Color.clear;
            GOMacros.SetScale(image, 0, 0, 0);

            LeanTween.color(blur.GetComponent<RectTransform>(), Color.white, 0.2f).setRecursive(false);
            LeanTween.color(dim.GetComponent<RectTransform>(), Color.white, 0.2f).setRecursive(false);
            LeanTween.scale(image, new Vector3(1, 1, 1), 0.2f);
        }
    }
}
