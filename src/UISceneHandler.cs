using System.Collections.Generic;
using Jacovone;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
#if UNITY_IOS || UNITY_ANDROID
using UnityEngine.Analytics;
#endif

public class UISceneHandler : MonoBehaviour {

    public static string SceneAfterPreload = "";

    public static bool DidInitServices = false;

    private void Awake()
    {
        var displayRatio =  (float)(Screen.width) /Screen.height;
        int fps = 60;
     
        if (Application.isMobilePlatform) {
            int width = 1280;
            fps = 60;
            
            Application.targetFrameRate = fps;
            Screen.SetResolution(width, (int) (width / displayRatio), true, fps);
      
        }
        else
        {
            Application.targetFrameRate = fps;
        }
    }

    void Start()
    {
        //Set coins ui
        if (GameObject.Find("Canvas") != null)
        {
            GameObject.Find("Canvas").transform.Find("UICoins").Find("Coins").gameObject.GetComponent<Text>().text =
            SaveManager.Instance.GetCoins().ToString("D6");
        }
    }

    public void LoadNewSceneWithTransition(string name) {
        AnalyticsManager.Instance.LogScreenEnter(name);
        if (GameObject.Find("CanvasTransition"))
        {
            GameObject.Find("CanvasTransition").GetComponent<LoadingTransition>().StartTransition();
        }

        LeanTween.delayedCall(0.7f, () =>
        {
            if (SaveManager.WebDemoMode && name == "MainMenu") {
                name = "CharacterSelect";
            }
            SceneManager.LoadScene("AgentAliens/" + name);
        });
    }




    public void InitializeServices() {
        if (!DidInitServices) {
            DidInitServices = true;
        
            initAds();
            initIAP();
            initGamesServices();
            FeedbackManager.Instance.Initialize();

            checkUnityObjects();
        }
    }

    public void StartEndlessGameManager()
    {
        GameObject.Find("CanvasTransition").GetComponent<LoadingTransition>().StartTransition();

        LeanTween.delayedCall(0.7f, () =>
        {
            GameManager.Instance.StartNewEndlessGame();
        });
    }
    public void StartEndlessCharSelect()
    {
        GameManager.Instance.Mode = GameMode.ENDLESS;
        LoadNewSceneWithTransition("CharacterSelect");
    }
    
    public void StartStoryCharSelect()
    {
        GameManager.Instance.Mode = GameMode.CAMPAIGN;
        LoadNewSceneWithTransition("CharacterSelect");
    }
    
    public void StartBossCharSelect()
    {
        GameManager.Instance.Mode = GameMode.BOSSRUSH;
        LoadNewSceneWithTransition("CharacterSelect");
    }

    public void StartBossGameManager()
    {
        GameObject.Find("CanvasTransition").GetComponent<LoadingTransition>().StartTransition();

        LeanTween.delayedCall(0.7f, () =>
        {
            GameManager.Instance.StartNewBossGame();
        });
    }
    
    public void StartSurvivalCharSelect()
    {
        GameManager.Instance.Mode = GameMode.SURVIVAL;
        LoadNewSceneWithTransition("CharacterSelect");
    }
    
    public void StartSurvivalGameManager()
    {
        GameObject.Find("CanvasTransition").GetComponent<LoadingTransition>().StartTransition();

        LeanTween.delayedCall(0.7f, () =>
        {
            GameManager.Instance.StartNewSurvivalGame();
        });
    }

    public void BuyCoins()
    {
        if (SaveManager.WebDemoMode) {
            return;
        }
        GameObject go = (GameObject) Instantiate(AssetManager.Instance.Load("UI/Popup/PopupShop"), Vector3.zero,
                Quaternion.identity);
        go.name = "PopupShop";
        go.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
    }

    private void initAds()
    {
        AdHandlerFuse.Instance.Initialize();
        AdHandlerUnityAds.Instance.Initialize();
    }
    
    private void initIAP()
    {
        IAPManager.Instance.Initialize();
    }
    
    private void initGamesServices()
    {
        GamesServicesManager.Instance.Initialize();
        GamesServicesManager.Instance.TryAuthenticate();
    }

    void checkUnityObjects()
    {
        List<GameObject> roots = new List<GameObject>();
        roots.AddRange(SceneManager.GetActiveScene().GetRootGameObjects());
        
        foreach (GameObject c in roots)
        {
            Trace.Log(c.name);
            
            if (c.name == "IAPUtil")
            {
                DontDestroyOnLoad(c);
                Trace.Log("Found IAPUtil");
            }
            if (c.name == "UnityAdsCallbackExecutorObject")
            {
                DontDestroyOnLoad(c);
                Trace.Log("Found UnityAdsCallbackExecutorObject");
            }
            if (c.name == "UniAndroidPermission")
            {
                DontDestroyOnLoad(c);
                Trace.Log("Found UniAndroidPermission");
            }
        }
    }

    public void DeleteSaveData() {
        GameObject go = (GameObject) Instantiate(AssetManager.Instance.Load("UI/Popup/PopupConfirm"), Vector3.zero,
                Quaternion.identity);
        go.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
        go.GetComponent<PopupConfirmHandler>().SetText("Reset Save Data?", "Delete Player Preferences file.");
        go.GetComponent<PopupConfirmHandler>().SetCallBacks(() => {
            PlayerPrefs.DeleteAll();
            SagaMapManager.Instance.ResetSectors();
        });
    }

    public void DoSettings() {
        GameObject go = (GameObject) Instantiate(AssetManager.Instance.Load("UI/Popup/PopupSettings"), Vector3.zero,
                Quaternion.identity);
        go.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
    }

    public void UpdateCoins(int value) {

        if (SceneManager.GetActiveScene().name.Contains("SplashScreen")) {
            return;
        }

        int maxCoins = SaveManager.Instance.GetCoins();
        int prevCoins = SaveManager.Instance.GetCoins() - value;

        Text coinText;
        if (GameObject.Find("Canvas/UICoins/Coins"))
        {
            // in game scene with coins prefab in scene
            coinText = GameObject.Find("Canvas/UICoins/Coins").GetComponent<Text>();
            coinText.text = prevCoins.ToString("D6");
        }
        else
        {
            GameObject parentCanvas = GameObject.Find("CanvasTransition");
            GameObject coins = (GameObject) Instantiate(AssetManager.Instance.Load("UI/UICoins"), parentCanvas.transform);

            coinText = coins.transform.Find("Coins").GetComponent<Text>();
            coinText.text = prevCoins.ToString("D6");
            GameObject coinButton = coins.transform.Find("BuyCoins").gameObject;
            coinButton.GetComponent<Image>().color = Color.gray;
            coinButton.GetComponent<Button>().interactable = false;

            Destroy(coinButton.GetComponent<GenericButton>());
            Destroy(coinButton.GetComponent<EventTrigger>());
            Transform sparks = coinButton.transform.Find("sparks");
            if (sparks != null) {
                Destroy(sparks.gameObject);
            }

            LeanTween.scale(coins.GetComponent<RectTransform>(), Vector3.zero, 0.16f).setDelay(2f).setOnComplete(() =>
            {
                Destroy(coins);
            });
        }

        if (GameObject.Find("PopupShop/Image/Coins")) {
            Text coinText2 = GameObject.Find("PopupShop/Image/Coins").GetComponent<Text>();
            Debug.Log("ANIMATE VALUE 2");
            StartCoroutine(AnimateValue(coinText2, prevCoins, maxCoins));
        }

        Debug.Log("ANIMATE VALUE 1");
        StartCoroutine (AnimateValue(coinText, prevCoins, maxCoins));
        AnimateCoins(value);
    }

    private System.Collections.IEnumerator AnimateValue(Text textBox, int prev, int max) {
        textBox.text = prev.ToString("D6");
        if (max > prev) {
            yield return new WaitForSeconds(0.3f);
        }
        Debug.Log("PREV COINS " + prev + "MAX COINS" + max);
        float animTime = 0.3f;
        int deltaCoins = max - prev;
        float deltaAmt = deltaCoins * 0.1f;
        float div = deltaCoins / deltaAmt;
        float deltaTime = animTime / div;
        int curCoins = prev;
        for (int i = 0; i < div; ++i) {
            yield return new WaitForSeconds(deltaTime);
            if (max > prev) {
                curCoins = (int) Mathf.Min(max, curCoins + deltaAmt);
            } else {
                curCoins = (int) Mathf.Max(max, curCoins + deltaAmt);
            }
            textBox.text = curCoins.ToString("D6");
        }
        
        // catch all
        if (div > 0)
        {
            yield return new WaitForSeconds(deltaTime);
            textBox.text = max.ToString("D6");
        }

    }

    public void AnimateCoins(int coins) {
        if (coins == 0) {
            return;
        }
        int numSprites = Mathf.Max(3, Mathf.Abs(coins) / 500);
        numSprites = Mathf.Min(10, numSprites);

        GameObject parentCanvas = GameObject.Find("CanvasTransition");
        float screenRatio = (float)(Screen.width) /Screen.height/1.77f;   //16/9;
        float xval = 640 * screenRatio;
        Vector3 start;
        Vector3 end;
        if (coins > 0) {
            start = new Vector3(0, 0, 1000f);
            end = new Vector3(xval-150, 300, -1000f);
        } else {
            start = new Vector3(xval-150, 300, -1000f);
            end = new Vector3(xval-150, 480, -1000f);
        }
        for (int i = 0; i < numSprites; ++i)
        {
            LeanTween.delayedCall(gameObject, i * 0.08f, () => {

                if (coins < 0) {
                    GameObject sparks = (GameObject) Instantiate(
                        AssetManager.Instance.Load("UI/CoinSparks"),
                            start,
                            Quaternion.identity,
                        parentCanvas.transform);
                    sparks.transform.localPosition = start;
                    Destroy(sparks, 1f);
                }

                GameObject coin = (GameObject) Instantiate(AssetManager.Instance.Load("UI/CoinAnim"), 
                    start, 
                    Quaternion.identity,
                    parentCanvas.transform);
                coin.transform.localPosition = start;
                GOMacros.SetColor(coin, 255, 255, 255, 0);
                GOMacros.SetScale(coin, 0.75f, 0.75f, 0.75f);

                LeanTween.alpha(coin.GetComponent<RectTransform>(), 255, 0.08f);
                LeanTween.move(coin.GetComponent<RectTransform>(), end, 0.33f).setEase(LeanTweenType.easeOutQuad);
                LeanTween.alpha(coin.GetComponent<RectTransform>(), 0f, 0.064f).setDelay(0.5f).setOnComplete(() => {

                    if (coins > 0) {
                        GameObject sparks = (GameObject) Instantiate(
                            AssetManager.Instance.Load("UI/CoinSparks"),
                            end,
                            Quaternion.identity,
                            parentCanvas.transform);
                        sparks.transform.localPosition = end;
                        Destroy(sparks, 1f);
                    }
                    Destroy(coin);
                });
            });
        }
    }

    


    public void RateUsButton()
    {
        GameObject parentCanvas = GameObject.Find("CanvasTransition");
        GameObject go = (GameObject) Instantiate(AssetManager.Instance.Load("UI/Popup/PopupRate"),parentCanvas.transform);
        go.SetActive(true);
    }
}
