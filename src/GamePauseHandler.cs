/*
 * Runs the in-game pause menu. Opening it (from the Start button, Escape, the menu button or the
 * app being backgrounded) freezes the stage under the GameStage object. It records each enabled
 * behaviour, particle system and AnimatorBase it stops, then turns them back on when the menu
 * closes. The three lists, _paused and _popupOpened are the shared state that keeps a pause paired
 * with exactly one resume. Nothing happens until DidGameStart is set. Quit and restart go through
 * a confirm popup whose accept callback calls QuitGame or RestartGame.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;
using UnityEngine.UI;

public class GamePauseHandler : MonoBehaviour
{
    private bool               _paused;
    /// <summary>
    /// Only the components this class disabled are stored, so resuming re-enables just those and
    /// leaves ones that were already off untouched.
    /// </summary>
    private List<MonoBehaviour> _pausedBehaviors = new List<MonoBehaviour>();
    private List<ParticleSystem> _pausedParticles = new List<ParticleSystem>();
    private List<AnimatorBase> _pausedAnimatorRigs = new List<AnimatorBase>();
    private GameObject         _popup;
    private Image              _audioImage;
    private bool               _popupOpened;
    /// <summary>
    /// Set by WillWatchAd and cleared only when time resumes; while true, backgrounding the app
    /// does not open the pause popup.
    /// </summary>
    private bool               _watchingAd;
    private Rewired.Player _rePlayer;
    /// <summary>
    /// Gets or sets a value indicating whether the game was started.
    /// </summary>
    public bool DidGameStart;

    #region Object Accessors

    /// <summary>
    /// Assigned in Awake and cleared in OnDestroy, so it is null outside a live game scene.
    /// </summary>
    private static GamePauseHandler _instance;
    public static GamePauseHandler Instance
    {
        get
        {
            return _instance;
        }
    }

    #endregion

    #region Unity Events

    private void Awake()
    {
        _instance = this;
        _rePlayer = Rewired.ReInput.players.GetPlayer(0);
    }

    void Start()
    {
        // These name lookups run in Start, so the scene's canvases must already exist; _audioImage
        // has to be found before updateAudioIcon reads it.
        _popup        = GameObject.Find( "CanvasTransition" ).transform.Find( "Popup" ).gameObject;
        _audioImage   = _popup.transform.Find( "PausePopup" ).Find( "Image" ).Find( "Sound" ).Find( "Image" ).GetComponent<Image>();
        updateAudioIcon();

        GameObject.Find( "CanvasGamepad" ).transform.Find( "Controls" ).gameObject.GetComponent<VirtualPadHandler>().Init();
        _popupOpened  = false;
    }

    void OnDestroy()
    {
        _instance = null;
    }

    void Update()
    {
        // The back or Start input is ignored while an AndroidBackButtonPopup is showing, so that
        // popup keeps its own back handling.
        if ( ( _rePlayer.GetButtonDown( "UIStart" ) ||
            Input.GetKeyDown( KeyCode.Escape ) ) &&
            AndroidBackButtonPopup.Instance == null )
        {
            doBackAction();
        }
    }

    #endregion

    #region Time Flow Control

    public void WillWatchAd( bool b )
    {
        _watchingAd = true;
        // Releases the character's held input before the ad, so no button stays pressed when play
        // resumes.
        GameObject.Find( "Main Camera" ).GetComponent<CameraTarget>().TargetObject.GetComponent<CharControl>().ReleaseInput();
    }

    /// <summary>
    /// Pauses/unpauses the game, by pausing all game coroutines/animations/time flow
    /// </summary>
    /// <param name="pause">If set to <c>true</c>, pause.</param>
    public void PauseGameTime( bool pause )
    {
        if ( !DidGameStart )
        {
            return;
        }
        // The _paused guard makes repeated pause or resume calls no-ops, so the lists are never
        // overwritten or replayed twice.
        if ( pause && !_paused )
        {
            _paused = true;
            // TrimExcess after Clear frees the capacity left over from the previous pause.
            _pausedBehaviors.Clear();
            _pausedBehaviors.TrimExcess();
            _pausedParticles.Clear();
            _pausedParticles.TrimExcess();
            _pausedAnimatorRigs.Clear();
            _pausedAnimatorRigs.TrimExcess();

            LeanTween.pauseAll();

            GameObject gameStage = GameObject.Find( "GameStage" );
            if ( gameStage == null )
            {
                // Without a GameStage only tweens are paused; _paused is still true, so a later
                // resume runs with empty lists.
                return;
            }
            // This includes the GameStage transform itself. By default it finds only active
            // objects, so inactive children are not recorded.
            var trans = gameStage.GetComponentsInChildren<Transform>();
            foreach( var t in trans )
            {
                var comps = t.gameObject.GetComponents<MonoBehaviour>();
                foreach ( var c in comps )
                {
                    Renderer r = t.GetComponent<Renderer>();
                    if ( c.enabled && c != r )
                    {
                        _pausedBehaviors.Add( c );
                        c.enabled = false;
                    }
                }
                ParticleSystem particle = t.GetComponent<ParticleSystem>();
                if ( particle != null ) 
                {
                    _pausedParticles.Add( particle );
                    particle.Pause( true );
                }

                AnimatorBase anim = t.GetComponent<AnimatorBase>();
                if ( anim != null )
                {
                    _pausedAnimatorRigs.Add( anim );
                    // AnimatorBase rigs get Resume(false) here and Resume(true) on unpause.
                    anim.Resume( false );
                }
            }
        }
        else if ( !pause && _paused )
        {
            _watchingAd = false;
            _paused = false;
            LeanTween.resumeAll();
            // Each entry is null-checked because objects destroyed while paused compare equal to
            // null in Unity and must be skipped.
            foreach ( var m in _pausedBehaviors )
            {
                if ( m != null )
                {
                    m.enabled = true;
                }
            }
            _pausedBehaviors.Clear();
            _pausedBehaviors.TrimExcess();
            foreach( var p in _pausedParticles )
            {
                if ( p != null )
                {
                    p.Play( true );
                }
            }
            _pausedParticles.Clear();
            _pausedParticles.TrimExcess();
            foreach( var pr in _pausedAnimatorRigs ) 
            {
                if ( pr != null )
                {
                    pr.Resume( true );
                }
            }
            _pausedAnimatorRigs.Clear();
            _pausedAnimatorRigs.TrimExcess();
        }
    }

    #endregion

    #region Button Callbacks

    /// <summary>
    /// Called by the button's onClick callback, see the button
    /// 'Image' inside the 'Game' game-object in the Editor.
    /// </summary>
    public void OpenPopup()
    {
        if ( !DidGameStart )
        {
            return;
        }
        // Avoid open 2 popups!
        if ( _popupOpened )
        {
            return;
        }

        // Releases held movement input so the character does not keep running once time resumes.
        GameObject.Find( "Main Camera" ).GetComponent<CameraTarget>().TargetObject.GetComponent<CharControl>().ReleaseInput();

        // Only the PausePopup child is shown; the sibling popups under the same parent are hidden
        // first.
        _popup.transform.Find( "PowerUpPopup" ).gameObject.SetActive( false );
        _popup.transform.Find( "PausePopup" ).gameObject.SetActive( true );
        _popup.transform.Find( "GameOverPopup" ).gameObject.SetActive( false );
        _popup.transform.Find( "PostStoryPopup" ).gameObject.SetActive( false );
        _popup.transform.Find( "PreAchievements" ).gameObject.SetActive( false );

        PauseGameTime( true );
        _popup.SetActive( true );

        // The panel starts at zero scale and grows to full size over 0.15 s; cancelling first
        // stops any closing tween that is still shrinking it.
        GOMacros.SetScale( _popup.transform.Find( "PausePopup" ).gameObject, 0.0f, 0.0f, 0.0f );
        LeanTween.cancel( _popup.transform.Find( "PausePopup" ).gameObject );
        LeanTween.scale( _popup.transform.Find( "PausePopup" ).gameObject, new Vector3( 1.0f, 1.0f, 1.0f ), 0.15f );

        AudioManager.Instance.PauseBackground( true );

        _popupOpened = true;

        // Gives the Resume button focus so gamepad navigation starts there.
        UISelector.Instance.Select( _popup.transform.Find( "PausePopup/Image/Resume" ).gameObject );
    }

    /// <summary>
    /// Called by the button's onClick callback, see the button
    /// 'Image' inside the 'Game' game-object inside the 
    /// 'PausePopup' game-object in the Editor.
    /// </summary>
    public void ClosePopup()
    {
        // Avoid close 2 popups!
        if ( !_popupOpened )
        {
            return;
        }
        // Time resumes at once, but the panel only hides after its 0.15 s shrink. Until then
        // _popupOpened stays true, so OpenPopup is blocked during the animation.
        PauseGameTime( false );

        LeanTween.cancel( _popup.transform.Find( "PausePopup" ).gameObject );
        LeanTween.scale( _popup.transform.Find( "PausePopup" ).gameObject, new Vector3( 0.0f, 0.0f, 0.0f ), 0.15f ).setOnComplete( () => 
        {
            _popup.SetActive( false );
            _popupOpened = false;
        } );

        AudioManager.Instance.PauseBackground( false );
    }

    public void OnApplicationPause()
    {
        // Backgrounding opens the pause menu only when no popup is showing, no PopupContinue clone
        // exists and no ad is being watched.
        if ( !_popupOpened && !_popup.activeSelf && GameObject.Find( "PopupContinue(Clone)" ) == null && !_watchingAd )
        {
            OpenPopup();
        }
    }

    public void OnApplicationFocus()
    {
    }

    private void doBackAction()
    {
        // A back press opens the menu only when the popup root is inactive. While another popup
        // such as GameOverPopup holds it active with _popupOpened false, neither branch runs.
        if ( !_popupOpened && !_popup.activeSelf )
        {
            OpenPopup();
            return;
        }
        if ( _popupOpened && _popup.active )
        {
            ClosePopup();
        }
    }

    #endregion

    #region Confirm Popups

    public void QuitConfirm()
    {
        GameObject popupC = (GameObject)Instantiate( AssetManager.Instance.Load( "UI/Popup/PopupConfirm" ), Vector3.zero, default( Quaternion ) );
        // Passing false keeps the prefab's local layout under the canvas instead of its world
        // position.
        popupC.transform.SetParent( GameObject.Find( "CanvasTransition" ).transform, false );

        List<string> strings = new List<string>() 
        {
            LocalizableText.getLocalTextAt( "pause_quit_mes1" ),
            LocalizableText.getLocalTextAt( "pause_quit_mes2" ),
            LocalizableText.getLocalTextAt( "pause_quit_mes3" ),
            LocalizableText.getLocalTextAt( "pause_quit_mes4" )
        };

        // Random.Range with int bounds excludes the upper bound, so one of the four messages is
        // picked, indexes 0 to 3.
        popupC.GetComponent<PopupConfirmHandler>().SetText( LocalizableText.getLocalTextAt( "pause_quit" ), strings[Random.Range( 0, strings.Count )] );
        popupC.GetComponent<PopupConfirmHandler>().SetCallBacks( QuitGame, null ); 
        FeedbackManager.Instance.NotifWarning();
    }

    public void QuitGame()
    {
        ClosePopup(); // This will close the pause popup

        // Each quit adds one to the stored play count; for example, 4 becomes 5.
        SaveManager.Instance.SetRatingPlays( SaveManager.Instance.GetRatingPlays() + 1 );

        GameManager.Instance.OnGameOver();

        // Campaign games close the post-story popup and return to MapScreen; other modes close the
        // game-over popup and return to MainMenu.
        if ( GameManager.Instance.Mode == GameMode.CAMPAIGN )
        {
            gameObject.GetComponent<PostStoryHandler>().ClosePopup();

            GameObject.Find( "Main Camera" ).GetComponent<UISceneHandler>().LoadNewSceneWithTransition( "MapScreen" );
        }
        else
        {
            gameObject.GetComponent<GameOverHandler>().ClosePopup();

            GameObject.Find( "Main Camera" ).GetComponent<UISceneHandler>().LoadNewSceneWithTransition( "MainMenu" );
        }
    }

    /// <summary>
    /// Called by the button's onClick callback, see the button
    /// 'Restart' inside the 'PausePopup' game-object in the Editor.
    /// </summary>
    public void RestartConfirm()
    {
        GameObject popupC = (GameObject)Instantiate( AssetManager.Instance.Load( "UI/Popup/PopupConfirm" ), Vector3.zero, default( Quaternion ) );
        popupC.transform.SetParent( GameObject.Find( "CanvasTransition" ).transform, false );

        List<string> strings = new List<string>() 
        {
            LocalizableText.getLocalTextAt( "pause_quit_mes1" ),
            LocalizableText.getLocalTextAt( "pause_quit_mes2" ),
            LocalizableText.getLocalTextAt( "pause_quit_mes3" ),
            LocalizableText.getLocalTextAt( "pause_quit_mes4" )
        };

        // The title here is a fixed string, while the message is drawn from the quit texts.
        popupC.GetComponent<PopupConfirmHandler>().SetText( "Restart?", strings[Random.Range( 0, strings.Count )] );
        popupC.GetComponent<PopupConfirmHandler>().SetCallBacks( RestartGame, null ); 
        FeedbackManager.Instance.NotifWarning();
    }

    /// <summary>
    /// Called by the button's onClick callback, see the button
    /// 'Restart' game-object inside the 'PausePopup' game-object 
    /// in the Editor.
    /// </summary>
    public void RestartGame()
    {
        ClosePopup(); // This will close the pause popup

        // Restarting is handed to the same mode-specific handler that QuitGame uses.
        if ( GameManager.Instance.Mode == GameMode.CAMPAIGN )
        {
            gameObject.GetComponent<PostStoryHandler>().OnRestart();
        }
        else
        {
            gameObject.GetComponent<GameOverHandler>().OnRestart();
        }
    }

    #endregion

    #region Sound Callbacks

    public void ToggleSound()
    {
        AudioManager.Instance.ToggleSound();
        updateAudioIcon();
    }

    private void updateAudioIcon()
    {
        // The icon follows the saved audio setting, so it must be refreshed after each toggle.
        if ( SaveManager.Instance.GetAudioOn() )
        {
            _audioImage.sprite = AssetManager.Instance.LoadSprite( "UI/Version6/img_audio_on" );
        }
        else
        {
            _audioImage.sprite = AssetManager.Instance.LoadSprite( "UI/Version6/img_audio_off" );
        }
    }

    #endregion
}
