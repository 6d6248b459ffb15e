/*
 * Moves a jump button image to follow a static touch position and plays a press pulse when a
 * static start flag is raised. Both values are read once per frame in Update. The button's images
 * are made transparent when a physical joystick is connected.
 */
using UnityEngine;
using UnityEngine.UI;

public class JumpPadTracking : MonoBehaviour 
{
    public static Vector2 CurrentPos;
    /// <summary>
    /// Each flag is cleared in the first Update that sees it, so each raise triggers at most one
    /// reaction.
    /// </summary>
    public static bool DidJumpStart;
    public static bool DidJumpEnd;

    private float               _screenAR;
    private float               _width;
    private GameObject _button;
    private RectTransform       _rect;
    private Vector2             _percPos;
    private CanvasScaler        _canvas;
    private Rewired.Player      _rePlayer;

    #region Unity Events

    // Called by Unity3D...
    private void Awake()
    {
        _rect       = gameObject.GetComponent<RectTransform>();
        _canvas     = _rect.parent.gameObject.GetComponent<CanvasScaler>();
        CurrentPos  = Vector2.zero;
        _percPos    = Vector2.zero;
        DidJumpStart = false;
        DidJumpEnd = false;
        _rePlayer   = Rewired.ReInput.players.GetPlayer( 0 );
    }

    // Called by Unity3D...
    private void Start()
    {
        if ( Rewired.ReInput.controllers.joystickCount > 0 )
        {
            transform.Find( "Image" ).GetComponent<Image>().color = new Color( 0f, 0f, 0f, 0f );
            transform.Find( "Image2" ).GetComponent<Image>().color = new Color( 0f, 0f, 0f, 0f );
        }
    }

    private void Update()
    {
        if ( CurrentPos != Vector2.zero )
        {
            _screenAR = (float)Screen.height / (float)Screen.width;
            // Dividing the reference height by height/width gives the canvas width in reference
            // units. For example, 1920×1080 with reference height 1080 gives width 1920.
            _width                  = _canvas.referenceResolution.y / _screenAR;
            // X is the negative distance from the right edge: a touch at 1440 of 1920 px gives
            // −(1920 − 0.75 × 1920) = −480.
            _percPos.x              = -1f * ( _width - ( CurrentPos.x / Screen.width ) * _width );
            _percPos.y              = CurrentPos.y / Screen.height * _canvas.referenceResolution.y;
            _rect.anchoredPosition  = _percPos;
        }

        if ( DidJumpStart )
        {
            DidJumpStart = false;
            // The pulse grows to 0.7 over 0.2 s, then a delayed tween settles it at 0.6 after
            // another 0.2 s.
            LeanTween.scale( _rect, new Vector3( 0.7f, 0.7f, 0.7f ), 0.2f );
            LeanTween.scale( _rect, new Vector3( 0.6f, 0.6f, 0.6f ), 0.2f ).setDelay( 0.2f );
        }
        if ( DidJumpEnd )
        {
            DidJumpEnd = false;
        }
    }

    #endregion
}
