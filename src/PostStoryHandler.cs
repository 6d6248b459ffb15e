/*
 * Drives the end-of-level results popup for campaign levels and the buttons on it. OpenPopup is
 * the entry point: it freezes game time, releases the last unit's input, shows only the results
 * panel and records the score through SagaMapManager. When the level was finished, it also calls
 * UpdateStars to animate stars on LeanTween delays, then fades the buttons in. OnContinue counts
 * continues, which decide the second star, and the star count set by UpdateStars sets the timing
 * of later delayed calls. OnRestart, OnNextLevel and the UIStart button in Update close the popup,
 * unpause and hand control back to GameManager.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class PostStoryHandler : MonoBehaviour
{
    /// <summary>
    /// The unit passed to OpenPopup or OnContinue; its CharControl input is released whenever a
    /// non-null object is passed.
    /// </summary>
    private GameObject _lastUnit;
    private GameObject _popup;
    private GamePauseHandler _pauseHandler;
    /// <summary>
    /// Stars earned on the last UpdateStars call, from 1 to 3; it stays 0 until UpdateStars runs,
    /// and later delays are computed as multiples of 0.33 seconds from it.
    /// </summary>
    private int _currentStars;
    /// <summary>
    /// Continues used in this level, reset in Start; any nonzero value withholds the second star.
    /// </summary>
    private int _continues;
    /// <summary>
    /// Set once OpenPopup has run, which lets Update react to the UIStart button.
    /// </summary>
    private bool _didPopup;
    /// <summary>
    /// Whether the popup was opened for a finished level; it picks Next over Restart for UIStart
    /// and for the default selection.
    /// </summary>
    private bool _ended;
    private Player _rePlayer;



    // Use this for initialization
    void Start()
    {

        // The popup root and the pause handler are found by name once here, so both canvases must
        // exist in the scene before this component starts.
        _popup = GameObject.Find("CanvasTransition").transform.Find("Popup").gameObject;
        _pauseHandler = GameObject.Find("CanvasUI").GetComponent<GamePauseHandler>();
        _continues = 0;
        // Rewired player 0 is the only input source checked in Update.
        _rePlayer = ReInput.players.GetPlayer(0);

    }
    // Update is called once per frame
    void Update()
    {
        // Before any OpenPopup call nothing happens; afterwards the start button goes to the next
        // level when the level was finished and restarts it otherwise.
        if (_didPopup && _rePlayer.GetButtonDown("UIStart"))
        {
            if (_ended)
            {
                OnNextLevel();
            }
            else
            {
                OnRestart();
            }
        }
    }


    /// <summary>
    /// Awards and animates up to three stars and an optional coin bonus, then raises the stored
    /// stars and score of the current level. Each star reveal is queued at 0.33 seconds times its
    /// running count, so a skipped star closes the gap: with a continue used and no Rescue objects
    /// left, star 1 appears at 0.33 s and star 3 at 0.66 s instead of 0.99 s.
    /// </summary>
    private void UpdateStars()
    {

        var canvas = GameObject.Find("CanvasTransition");
        // Both canvases are switched to camera space on the main camera before the reveals start.
        canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
        canvas.GetComponent<Canvas>().worldCamera = Camera.main;
        GameObject.Find("CanvasTransition").transform.Find("LoadingFade/Text").gameObject.SetActive(false);


        var Canvasui = GameObject.Find("CanvasUI");
        Canvasui.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
        Canvasui.GetComponent<Canvas>().worldCamera = Camera.main;

        // The delayed calls below are owned by this object, so any paused tweens on it are resumed
        // first.
        LeanTween.resume(gameObject);
        // The first star is always given for reaching this point.
        _currentStars = 1;
        LeanTween.delayedCall(gameObject, 0.33f * _currentStars, () =>
            {

                var objIcon = _popup.transform.Find("PostStoryPopup/1").gameObject;
                var objText = _popup.transform.Find("PostStoryPopup/1/Text").gameObject;
                objIcon.GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite("UI/Version6/icon_star_exit_full");
                LeanTween.resume(objIcon);
                LeanTween.resume(objText);

                LeanTween.scale(objIcon.GetComponent<RectTransform>(), new Vector3(1, 1, 1), 0.5f).setEase(LeanTweenType.easeOutBack);
                LeanTween.color(objIcon.GetComponent<RectTransform>(), new Color(1f, 1f, 1f, 1), 0.5f).setRecursive(false);
                LeanTween.scale(objText.GetComponent<RectTransform>(), Vector3.zero, 0.2f);
                LeanTween.alphaText(objText.GetComponent<RectTransform>(), 0f, 0.2f);
                var particles = (GameObject)GameObject.Instantiate(AssetManager.Instance.Load("Particles/GalakZ/StarPop"), Vector3.zero, new Quaternion());
                particles.transform.SetParent(objIcon.GetComponent<RectTransform>(), false);

                particles.SetScale(1, 1, 1);
            });

        // The second star is given only when OnContinue was never called during this level.
        if (_continues == 0)
        {
            _currentStars++;
            LeanTween.delayedCall(gameObject, 0.33f * (_currentStars), () =>
                {
                    var objIcon = _popup.transform.Find("PostStoryPopup/2").gameObject;
                    var objText = _popup.transform.Find("PostStoryPopup/2/Text").gameObject;
                    objIcon.GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite("UI/Version6/icon_star_noDeath_full");
                    LeanTween.resume(objIcon);
                    LeanTween.resume(objText);

                    LeanTween.scale(objIcon.GetComponent<RectTransform>(), new Vector3(1, 1, 1), 0.5f).setEase(LeanTweenType.easeOutBack);
                    LeanTween.color(objIcon.GetComponent<RectTransform>(), new Color(1f, 1f, 1f, 1), 0.5f).setRecursive(false);
                    LeanTween.scale(objText.GetComponent<RectTransform>(), Vector3.zero, 0.2f);
                    LeanTween.alphaText(objText.GetComponent<RectTransform>(), 0f, 0.2f);

                    var particles = (GameObject)GameObject.Instantiate(AssetManager.Instance.Load("Particles/GalakZ/StarPop"), Vector3.zero, new Quaternion());
                    particles.transform.SetParent(objIcon.GetComponent<RectTransform>(), false);

                    particles.SetScale(1, 1, 1);
                });
        }
        // The third star is given when no object tagged Rescue remains in the scene.
        if (GameObject.FindGameObjectsWithTag("Rescue").Length == 0)
        {
            _currentStars++;
            LeanTween.delayedCall(gameObject, 0.33f * (_currentStars), () =>
                {
                    var objIcon = _popup.transform.Find("PostStoryPopup/3").gameObject;
                    var objText = _popup.transform.Find("PostStoryPopup/3/Text").gameObject;
                    objIcon.GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite("UI/Version6/icon_star_collect_full");
                    LeanTween.resume(objIcon);
                    LeanTween.resume(objText);

                    LeanTween.scale(objIcon.GetComponent<RectTransform>(), new Vector3(1, 1, 1), 0.5f).setEase(LeanTweenType.easeOutBack);
                    LeanTween.color(objIcon.GetComponent<RectTransform>(), new Color(1f, 1f, 1f, 1), 0.5f).setRecursive(false);
                    LeanTween.scale(objText.GetComponent<RectTransform>(), Vector3.zero, 0.2f);
                    LeanTween.alphaText(objText.GetComponent<RectTransform>(), 0f, 0.2f);

                    var particles = (GameObject)GameObject.Instantiate(AssetManager.Instance.Load("Particles/GalakZ/StarPop"), Vector3.zero, new Quaternion());
                    particles.transform.SetParent(objIcon.GetComponent<RectTransform>(), false);

                    particles.SetScale(1, 1, 1);
                });
        }
        // Sector and level numbers are 1-based, so 1 is subtracted to index the arrays.
        var objSector = SagaMapManager.Instance.Sectors[GameManager.Instance.CurrentSector - 1];
        var objLevel = objSector.levels[GameManager.Instance.CurrentLevel - 1];
        // This check reads the stored star count before it is raised below, so the bonus is paid
        // only the first time a level reaches three stars; moving it after that update would stop
        // it from ever paying. The bonus is 100 coins per sector number, for example 300 in sector
        // 3, shown and credited at 1.32 seconds.
        if (_currentStars == 3 && objLevel.stars != 3)
        {
            LeanTween.delayedCall(gameObject, 1.32f, () =>
                {
                    var bonus = GameManager.Instance.CurrentSector * 100;
                    var objBonus = _popup.transform.Find("PostStoryPopup/Bonus").gameObject;
                    objBonus.GetComponentInChildren<Text>().text = "+" + bonus;
                    LeanTween.resume(objBonus);

                    LeanTween.scale(objBonus.GetComponent<RectTransform>(), new Vector3(1, 1, 1), 0.5f).setEase(LeanTweenType.easeOutBack);

                    var particles = (GameObject)GameObject.Instantiate(AssetManager.Instance.Load("Particles/GalakZ/StarPop"), Vector3.zero, new Quaternion());
                    particles.transform.SetParent(objBonus.GetComponent<RectTransform>(), false);

                    particles.SetScale(1, 1, 1);
                    SaveManager.Instance.AddCoins(bonus);
                });


        }
        // Stars and score only rise; a worse run leaves the stored values unchanged.
        if (objLevel.stars < _currentStars)
        {
            objLevel.stars = _currentStars;
        }
        if (objLevel.score < GameManager.Instance.GetCurrentScore())
        {
            objLevel.score = GameManager.Instance.GetCurrentScore();
        }

        // The edited level and sector are stored back at the same indices so SagaMapManager holds
        // the new values.
        objSector.levels[GameManager.Instance.CurrentLevel - 1] = objLevel;
        SagaMapManager.Instance.Sectors[GameManager.Instance.CurrentSector - 1] = objSector;

    }
    /// <summary>
    /// Opens the results popup, with end set to true when the level was finished. Game time is
    /// paused here and stays paused until OnRestart, OnNextLevel or OnContinue resumes it.
    /// </summary>
    public void OpenPopup(GameObject lastAlien, bool end = false)
    {

        // Next is selected at once; a later delayed call may replace it with Restart.
        UISelector.Instance.Select(_popup.transform.Find("PostStoryPopup/Next").gameObject);

        _didPopup = true;
        _ended = end;
        _lastUnit = lastAlien;

        if (_lastUnit != null)
        {
            _lastUnit.GetComponent<CharControl>().ReleaseInput();
        }
        // Among the sibling popups, only the results panel is left active.
        _popup.transform.Find("PowerUpPopup").gameObject.SetActive(false);
        _popup.transform.Find("PausePopup").gameObject.SetActive(false);
        _popup.transform.Find("GameOverPopup").gameObject.SetActive(false);
        _popup.transform.Find("PostStoryPopup").gameObject.SetActive(true);
        _popup.transform.Find("PreAchievements").gameObject.SetActive(false);
        var objSector = SagaMapManager.Instance.Sectors[GameManager.Instance.CurrentSector - 1];
        var objLevel = objSector.levels[GameManager.Instance.CurrentLevel - 1];
        var extra = "";
        // The level labels read "sector - level", for example "2 - 4".
        _popup.transform.Find("PostStoryPopup/Score/Level").gameObject.GetComponent<Text>().text = "" + GameManager.Instance.CurrentSector + " - " + GameManager.Instance.CurrentLevel;
        // D6 pads the score to six digits, so 1234 shows as 001234; extra is always empty here.
        _popup.transform.Find("PostStoryPopup/Score/Coins").gameObject.GetComponent<Text>().text = GameManager.Instance.GetCurrentScore().ToString("D6") + extra;
        _popup.transform.Find("PostStoryPopup/Best/Level").gameObject.GetComponent<Text>().text = "" + GameManager.Instance.CurrentSector + " - " + GameManager.Instance.CurrentLevel;
        objLevel.setHighScore(GameManager.Instance.GetCurrentScore());
        // The best label reads objLevel.score after setHighScore has been given this run's score.
        _popup.transform.Find("PostStoryPopup/Best/Coins").gameObject.GetComponent<Text>().text = objLevel.score.ToString("D6");

        var mult = GameManager.Instance.CoinMultiplier;


        objSector.levels[GameManager.Instance.CurrentLevel - 1] = objLevel;
        SagaMapManager.Instance.Sectors[GameManager.Instance.CurrentSector - 1] = objSector;
        SagaMapManager.Instance.SaveSectors();

        // The star icons are reset to empty sprites so UpdateStars can swap in the full ones as
        // each star is awarded.
        _popup.transform.Find("PostStoryPopup/1").gameObject.GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite("UI/Version6/icon_star_exit_empty"); ;
        _popup.transform.Find("PostStoryPopup/2").gameObject.GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite("UI/Version6/icon_star_noDeath_empty"); ;
        _popup.transform.Find("PostStoryPopup/3").gameObject.GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite("UI/Version6/icon_star_collect_empty"); ;

        _pauseHandler.PauseGameTime(true);

        // For a finished level, the buttons are hidden during the star reveal and brought back
        // afterwards.
        if (_ended)
        {
            _popup.transform.Find("PostStoryPopup/Quit").gameObject.SetActive(false);
            _popup.transform.Find("PostStoryPopup/Restart").gameObject.SetActive(false);
            _popup.transform.Find("PostStoryPopup/Next").gameObject.SetActive(false);
            _popup.transform.Find("PostStoryPopup/Share").gameObject.SetActive(false);
            _popup.transform.Find("PostStoryPopup/Replay").gameObject.SetActive(false);
            // Finishing sector 1 level 3 fires the endless unlock event, but only while the save
            // still reports endless as locked.
            if (GameManager.Instance.CurrentSector == 1 && GameManager.Instance.CurrentLevel == 3 && !SaveManager.Instance.GetEndlessUnlocked())
            {
                GameEventManager.Instance.EndlessUnlocked();
            }
            UpdateStars();

            // The buttons return at 0.33 seconds times (stars + 2), two steps after the last star:
            // 1.65 seconds for three stars, 0.99 for one.
            LeanTween.delayedCall(gameObject, 0.33f * (_currentStars + 2), () =>
                {
                    LeanTween.resume(_popup.transform.Find("PostStoryPopup/Quit").gameObject);
                    LeanTween.resume(_popup.transform.Find("PostStoryPopup/Restart").gameObject);
                    LeanTween.resume(_popup.transform.Find("PostStoryPopup/Next").gameObject);
                    LeanTween.resume(_popup.transform.Find("PostStoryPopup/Share").gameObject);
                    LeanTween.resume(_popup.transform.Find("PostStoryPopup/Replay").gameObject);
                    // Each button is made transparent, tweened to opaque white over 0.2 seconds,
                    // then activated.
                    _popup.transform.Find("PostStoryPopup/Quit").gameObject.SetColor(255, 255, 255, 0);
                    _popup.transform.Find("PostStoryPopup/Restart").gameObject.SetColor(255, 255, 255, 0);
                    _popup.transform.Find("PostStoryPopup/Next").gameObject.SetColor(255, 255, 255, 0);
                    _popup.transform.Find("PostStoryPopup/Share").gameObject.SetColor(255, 255, 255, 0);
                    _popup.transform.Find("PostStoryPopup/Replay").gameObject.SetColor(255, 255, 255, 0);
                    LeanTween.color(_popup.transform.Find("PostStoryPopup/Quit").gameObject.GetComponent<RectTransform>(), new Color(1f, 1f, 1f, 1), 0.2f).setRecursive(false);
                    LeanTween.color(_popup.transform.Find("PostStoryPopup/Restart").gameObject.GetComponent<RectTransform>(), new Color(1f, 1f, 1f, 1), 0.2f).setRecursive(false);
                    LeanTween.color(_popup.transform.Find("PostStoryPopup/Next").gameObject.GetComponent<RectTransform>(), new Color(1f, 1f, 1f, 1), 0.2f).setRecursive(false);
                    LeanTween.color(_popup.transform.Find("PostStoryPopup/Share").gameObject.GetComponent<RectTransform>(), new Color(1f, 1f, 1f, 1), 0.2f).setRecursive(false);
                    LeanTween.color(_popup.transform.Find("PostStoryPopup/Replay").gameObject.GetComponent<RectTransform>(), new Color(1f, 1f, 1f, 1), 0.2f).setRecursive(false);
                    _popup.transform.Find("PostStoryPopup/Quit").gameObject.SetActive(true);
                    _popup.transform.Find("PostStoryPopup/Restart").gameObject.SetActive(true);

                    // Quit and Restart are placed at x -120 and x 0 on the row at y -280.
                    _popup.transform.Find("PostStoryPopup/Quit").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-120, -280);
                    _popup.transform.Find("PostStoryPopup/Restart").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -280);
                    _popup.transform.Find("PostStoryPopup/Next").gameObject.SetActive(true);
                    _popup.transform.Find("PostStoryPopup/Share").gameObject.SetActive(true);
                    _popup.transform.Find("PostStoryPopup/Replay").gameObject.SetActive(true);

                    GameManager.Instance.UpdateCampaignLevels();
                });
        }
        else
        {
            // When the level was not finished, only the score wrap-up runs, and no stars are
            // awarded.
            GameManager.Instance.EndScores();
        }


        if (_ended)
        {
            DailyManager.Instance.UpdateDailyStory();
        }
        // Daily quests pop at 0.33 seconds times (stars + 5), which is 2.64 seconds with three
        // stars. When the level was not finished, _currentStars keeps an earlier value or 0, which
        // gives 1.65 seconds on a first failed popup.
        LeanTween.delayedCall(gameObject, 0.33f * (_currentStars + 5), () =>
            {
                DailyManager.Instance.PopupDailyQuests(false);
            });
        _popup.SetActive(true);
        // The panel grows from zero to full size over 0.15 seconds.
        _popup.transform.Find("PostStoryPopup").gameObject.SetScale(0, 0, 0);
        LeanTween.scale(_popup.transform.Find("PostStoryPopup").gameObject, new Vector3(1f, 1f, 1f), 0.15f);

        if (objSector.index == 1 && objLevel.index == 1)
        {
            // This is logged for sector 1 level 1 only, along with the number of continues used.
            AnalyticsService.Manager.LogFTUEGeneric("Finish 1-1", _continues);
        }
        // The default selection waits as long as the button fade-in, then picks Next for a
        // finished level or Restart otherwise.
        LeanTween.delayedCall(gameObject, 0.33f * (_currentStars + 2), () =>
            {
                if (_ended)
                {
                    UISelector.Instance.Select(_popup.transform.Find("PostStoryPopup/Next").gameObject);
                }
                else
                {
                    UISelector.Instance.Select(_popup.transform.Find("PostStoryPopup/Restart").gameObject);
                }
            });

        // The gamepad canvas is optional and is hidden only when it is found.
        var gamepadCanvas = GameObject.Find("RandomMissionUI/CanvasGamepad");
        if (gamepadCanvas)
        {
            gamepadCanvas.SetActive(false);
        }

    }

    /// <summary>
    /// Turns on the loading fade and shrinks the panel to zero over 0.15 seconds; it does not
    /// unpause.
    /// </summary>
    public void ClosePopup()
    {
        GameObject.Find("CanvasTransition").transform.Find("LoadingFade").gameObject.SetActive(true);
        LeanTween.scale(_popup.transform.Find("PostStoryPopup").gameObject, new Vector3(0f, 0f, 0f), 0.15f);
    }


    /// <summary>
    /// Resumes play after a failure: it releases the unit's input, unpauses time, resets the camera
    /// to the last checkpoint and counts the continue, which rules out the second star.
    /// </summary>
    public void OnContinue(GameObject lastAlien)
    {
        _lastUnit = lastAlien;

        if (_lastUnit != null)
        {
            _lastUnit.GetComponent<CharControl>().ReleaseInput();
        }

        _pauseHandler.PauseGameTime(false);
        GameObject.Find("Main Camera").GetComponent<CameraTarget>().ResetCamera(GameManager.Instance.LastCheckpoint);
        _continues++;
        GameManager.Instance.ContinueAlien();
    }


    /// <summary>
    /// Closes the popup and unpauses before handing the restart to GameManager.
    /// </summary>
    public void OnRestart()
    {
        ClosePopup();
        _pauseHandler.PauseGameTime(false);
        GameManager.Instance.RestartCampaignLevel();
    }

    /// <summary>
    /// Closes the popup and unpauses before handing the level change to GameManager.
    /// </summary>
    public void OnNextLevel()
    {
        ClosePopup();
        _pauseHandler.PauseGameTime(false);
        GameManager.Instance.NextCampaignLevel();
    }

    /// <summary>
    /// Shows Ehdi and Links, shifts both result panels 120 units right, hides Quit, Restart and
    /// Next, and calls the panel's ShareScreenHandler. After one second, all of these changes are
    /// undone.
    /// </summary>
    public void OnShare()
    {
        var ehdi = _popup.transform.Find("Ehdi").gameObject;
        var links = _popup.transform.Find("Links").gameObject;
        ehdi.SetActive(true);
        links.SetActive(true);
        _popup.transform.Find("GameOverPopup").gameObject.translateLocal(120, 0, 0);
        _popup.transform.Find("PostStoryPopup").gameObject.translateLocal(120, 0, 0);
        // Active states are saved rather than assumed, so buttons still hidden during a star
        // reveal stay hidden when restored.
        var state1 = _popup.transform.Find("PostStoryPopup/Quit").gameObject.activeSelf;
        var state2 = _popup.transform.Find("PostStoryPopup/Restart").gameObject.activeSelf;
        var state3 = _popup.transform.Find("PostStoryPopup/Next").gameObject.activeSelf;

        _popup.transform.Find("PostStoryPopup/Quit").gameObject.SetActive(false);
        _popup.transform.Find("PostStoryPopup/Restart").gameObject.SetActive(false);
        _popup.transform.Find("PostStoryPopup/Next").gameObject.SetActive(false);
        _popup.transform.Find("PostStoryPopup").gameObject.GetComponent<ShareScreenHandler>().OnShare();
        LeanTween.delayedCall(gameObject, 1f, () =>
            {
                _popup.transform.Find("PostStoryPopup/Quit").gameObject.SetActive(state1);
                _popup.transform.Find("PostStoryPopup/Restart").gameObject.SetActive(state2);
                _popup.transform.Find("PostStoryPopup/Next").gameObject.SetActive(state3);
                links.SetActive(false);
                ehdi.SetActive(false);
                _popup.transform.Find("GameOverPopup").gameObject.translateLocal(-120, 0, 0);
                _popup.transform.Find("PostStoryPopup").gameObject.translateLocal(-120, 0, 0);
            });
    }
}
