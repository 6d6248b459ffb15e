/*
 * Runs the game-over screen. OpenPopup runs once per component, guarded by _didPopup. It switches
 * both canvases to camera space, shows only the GameOverPopup child, saves scores for the current
 * mode, fills in current and best results, pauses game time, scales the popup in and selects
 * Restart. After that, the "UIStart" button or OnRestart restarts by mode, and OnContinue resumes
 * from the last checkpoint and counts continues. OnShare moves the popup aside for one second
 * while a share capture runs.
 */
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameOverHandler : MonoBehaviour
{
    private GameObject _lastUnit;
    private GameObject _popup;
    private GamePauseHandler _pauseHandler;
    /// <summary>
    /// Set by OpenPopup and reset only in Start; while true, later OpenPopup calls return early and
    /// "UIStart" restarts the game.
    /// </summary>
    private bool _didPopup;
    private int _continues = 0;
    private Player _rePlayer;

    void Start()
    {
        _popup = GameObject.Find("CanvasTransition").transform.Find("Popup").gameObject;
        _pauseHandler = GameObject.Find("CanvasUI").GetComponent<GamePauseHandler>();
        _didPopup = false;
        _continues = 0;

        _rePlayer = ReInput.players.GetPlayer(0);
    }

    void Update()
    {
        // Restart by button is only listened for after the popup has opened.
        if (_didPopup && _rePlayer.GetButtonDown("UIStart")) {
            OnRestart();
        }
    }

    public void OpenPopup(GameObject lastAlien)
    {
        if (_didPopup) {
            return;
        }

        GameObject transitionCanvas = GameObject.Find("CanvasTransition");
        // Both canvases are set to render through Camera.main in screen-space camera mode.
        transitionCanvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
        transitionCanvas.GetComponent<Canvas>().worldCamera = Camera.main;
        GameObject.Find("CanvasTransition").transform.Find("LoadingFade/Text").gameObject.SetActive(false);

        GameObject uiCanvas = GameObject.Find("CanvasUI");
        uiCanvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
        uiCanvas.GetComponent<Canvas>().worldCamera = Camera.main;

        _didPopup = true;
        _lastUnit = lastAlien;
        if (_lastUnit != null) {
            // The last unit may be null; when present, its CharControl releases input so it stops
            // reacting behind the popup.
            _lastUnit.GetComponent<CharControl>().ReleaseInput();
        }
        _popup.transform.Find("PowerUpPopup").gameObject.SetActive(false);
        _popup.transform.Find("PausePopup").gameObject.SetActive(false);
        _popup.transform.Find("GameOverPopup").gameObject.SetActive(true);
        _popup.transform.Find("PostStoryPopup").gameObject.SetActive(false);
        _popup.transform.Find("PreAchievements").gameObject.SetActive(false);

        if (GameManager.Instance.Mode == GameMode.ENDLESS) {
            // Scores are saved before the Best fields are read below, so the Best texts show the
            // save manager's values after this run.
            SaveManager.Instance.SetLastScore(GameManager.Instance.GetCurrentScore(), GameManager.Instance.CurrentLevel);
            SaveManager.Instance.SetHighScoreEndless(GameManager.Instance.GetCurrentScore(), GameManager.Instance.CurrentLevel);
        } else if (GameManager.Instance.Mode == GameMode.BOSSRUSH) {
            SaveManager.Instance.SetHighScoreBoss(GameManager.Instance.GetCurrentScore(), GameManager.Instance.CurrentLevel);
        } else if (GameManager.Instance.Mode == GameMode.SURVIVAL) {
            SaveManager.Instance.SetHighScoreSurvival(GameManager.Instance.GetCurrentScore(), GameManager.Instance.CurrentLevel);
        }

        if (GameManager.Instance.Mode == GameMode.ENDLESS) {
            _popup.transform.Find("GameOverPopup/Score/Level").gameObject.GetComponent<Text>().text = LocalizableText.getLocalTextAt("game_lvl") + " " + GameManager.Instance.CurrentLevel;
        } else if (GameManager.Instance.Mode == GameMode.BOSSRUSH) {
            _popup.transform.Find("GameOverPopup/Score/Level").gameObject.GetComponent<Text>().text = LocalizableText.getLocalTextAt("game_boss") + " " + GameManager.Instance.CurrentLevel;;
        } else if (GameManager.Instance.Mode == GameMode.SURVIVAL) {
            // Survival uses a fixed "WAVE " prefix instead of a localized key.
            _popup.transform.Find("GameOverPopup/Score/Level").gameObject.GetComponent<Text>().text ="WAVE " + GameManager.Instance.CurrentLevel;;
        }
        // "D6" pads the integer to six digits, so 42 shows as "000042".
        _popup.transform.Find("GameOverPopup/Score/Coins").gameObject.GetComponent<Text>().text = GameManager.Instance.GetCurrentScore().ToString("D6");

        if (GameManager.Instance.Mode == GameMode.ENDLESS) {
            _popup.transform.Find("GameOverPopup/Best/Level").gameObject.GetComponent<Text>().text = LocalizableText.getLocalTextAt("game_lvl") + " " + SaveManager.Instance.GetHighLvlEndless();
            _popup.transform.Find("GameOverPopup/Best/Coins").gameObject.GetComponent<Text>().text = SaveManager.Instance.GetHighScoreEndless().ToString("D6");
        } else if (GameManager.Instance.Mode == GameMode.BOSSRUSH) {
            _popup.transform.Find("GameOverPopup/Best/Level").gameObject.GetComponent<Text>().text = LocalizableText.getLocalTextAt("game_boss") + " " + SaveManager.Instance.GetHighLvlBoss();
            _popup.transform.Find("GameOverPopup/Best/Coins").gameObject.GetComponent<Text>().text = SaveManager.Instance.GetHighScoreBoss().ToString("D6");
        } else if (GameManager.Instance.Mode == GameMode.SURVIVAL) {
            _popup.transform.Find("GameOverPopup/Best/Level").gameObject.GetComponent<Text>().text = "WAVE " + SaveManager.Instance.GetHighLvlSurvival();
            _popup.transform.Find("GameOverPopup/Best/Coins").gameObject.GetComponent<Text>().text = SaveManager.Instance.GetHighScoreSurvival().ToString("D6");
        }

        float mult = GameManager.Instance.CoinMultiplier;
        
        // Web demo mode hides the title and Best block, shows the Demo block and moves Score, Quit
        // and Restart into fixed positions.
        if (SaveManager.WebDemoMode) {
            GameObject.Find("RandomMissionUI/CanvasTransition").transform.Find("LoadingFade/Text").gameObject.SetActive(false);
            _popup.transform.Find("GameOverPopup/TitleImg").gameObject.SetActive(false);
            _popup.transform.Find("GameOverPopup/Best").gameObject.SetActive(false);
            _popup.transform.Find("GameOverPopup/Demo").gameObject.SetActive(true);
            _popup.transform.Find("GameOverPopup/Score").GetComponent<RectTransform>().anchoredPosition = new Vector2(190f, -30f);
            _popup.transform.Find("GameOverPopup/Quit").GetComponent<RectTransform>().anchoredPosition= new Vector2(130f, -185f);
            _popup.transform.Find("GameOverPopup/Restart").GetComponent<RectTransform>().anchoredPosition = new Vector2(250f, -185f);
        }

        // Game time stays paused until OnContinue unpauses it.
        this._pauseHandler.PauseGameTime(true);
        _popup.SetActive(true);

        // Zero scale first, so the tween grows the popup from nothing to full size in 0.15 s.
        GOMacros.SetScale(_popup.transform.Find("GameOverPopup").gameObject, 0, 0, 0);
        LeanTween.scale(_popup.transform.Find("GameOverPopup").gameObject, new Vector3(1.0f, 1.0f, 1.0f), 0.15f);

        UISelector.Instance.Select(_popup.transform.Find("GameOverPopup/Restart").gameObject);

        GameObject.Find("RandomMissionUI/CanvasGamepad")?.SetActive(false);

        // Ends the score session after this run's scores have been saved and displayed.
        GameManager.Instance.EndScores();
    }

    public void OnContinue(GameObject lastAlien)
    {
        this._lastUnit = lastAlien;
        if (_lastUnit != null) {
            _lastUnit.GetComponent<CharControl>().ReleaseInput();
        }
        this._pauseHandler.PauseGameTime(false);
        // The camera resets to the last checkpoint before the alien is continued.
        GameObject.Find("Main Camera").GetComponent<CameraTarget>().ResetCamera(GameManager.Instance.LastCheckpoint);
        GameManager.Instance.ContinueAlien();
        // Counts continues for this component; only Start resets it, and GetContinues reads it.
        this._continues++;
    }

    public void OnRestart()
    {
        this.ClosePopup();
        // Scenes whose name contains "Boss" just reload and skip OnGameOver.
        if (SceneManager.GetActiveScene().name.Contains("Boss")) {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            return;
        }
        
        // In the other scenes OnGameOver runs first, then a new game starts for the mode. An
        // endless-mode tutorial reloads the current scene instead of starting a new endless game.
        GameManager.Instance.OnGameOver();
        if (GameManager.Instance.Mode == GameMode.ENDLESS) {
            if (GameManager.Instance.IsTutorial()) {
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            } else {
                GameManager.Instance.StartNewEndlessGame();
            }
        } else if (GameManager.Instance.Mode == GameMode.BOSSRUSH) {
            GameManager.Instance.StartNewBossGame();
        } else if (GameManager.Instance.Mode == GameMode.SURVIVAL) {
            GameManager.Instance.StartNewSurvivalGame();
        }
    }

    public int GetContinues()
    {
        return this._continues;
    }

    public void OnShare()
    {
        GameObject ehdi = _popup.transform.Find("Ehdi").gameObject;
        GameObject links = _popup.transform.Find("Links").gameObject;
        ehdi.SetActive(true);
        links.SetActive(true);
        // The 120-unit shift here is undone by the -120 shift in the delayed call, so the two must
        // stay equal.
        GOMacros.translateLocal(_popup.transform.Find("GameOverPopup").gameObject, 120f, 0, 0);
        GOMacros.translateLocal(_popup.transform.Find("PostStoryPopup").gameObject, 120f, 0, 0);
        _popup.transform.Find("GameOverPopup/Quit").gameObject.SetActive(false);
        _popup.transform.Find("GameOverPopup/Restart").gameObject.SetActive(false);
        _popup.transform.Find("GameOverPopup").gameObject.GetComponent<ShareScreenHandler>().OnShare();
        // After one second the buttons come back, the share overlays hide and both popups shift
        // back.
        LeanTween.delayedCall(gameObject, 1.0f, () => {
            _popup.transform.Find("GameOverPopup/Quit").gameObject.SetActive(true);
            _popup.transform.Find("GameOverPopup/Restart").gameObject.SetActive(true);
            links.SetActive(false);
            ehdi.SetActive(false);
            GOMacros.translateLocal(_popup.transform.Find("GameOverPopup").gameObject, -120f, 0, 0);
            GOMacros.translateLocal(_popup.transform.Find("PostStoryPopup").gameObject, -120f, 0, 0);
        });
    }

    public void ClosePopup()
    {
        // Closing shows LoadingFade and shrinks the popup; it neither deactivates _popup nor
        // resets _didPopup.
        GameObject.Find("CanvasTransition").transform.Find("LoadingFade").gameObject.SetActive(true);
        LeanTween.scale(_popup.transform.Find("GameOverPopup").gameObject, new Vector3(0.0f, 0.0f, 0.0f), 0.15f);
    }
}
