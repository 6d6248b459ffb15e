/*
 * Places an on-screen joystick's base and knob from two static touch positions given in screen
 * pixels. The positions are mapped into this panel's rect. The knob is held at a fixed 40-unit
 * radius once the touch has moved far enough. The visuals are hidden when a physical joystick is
 * connected.
 */
using UnityEngine;
using UnityEngine.UI;

public class JoyPadTracking : MonoBehaviour 
{
    /// <summary>
    /// This class only zeroes these in Awake and reads them in Update; a zero CurrentPos hides
    /// nothing but stops tracking.
    /// </summary>
    public static Vector2 StartPos;
    public static Vector2 CurrentPos;

    private GameObject _start;
    private GameObject _end;
    private RectTransform _startRect;
    private RectTransform _endRect;
    private RectTransform _rect;
    private Vector2 _percPos;
    private float _angle;
    private float _dist;
    private Rewired.Player _rePlayer;

    // Called by Unity3D...
    private void Awake()
    {
        _start          = transform.Find( "Start" ).gameObject;
        _end            = transform.Find( "End" ).gameObject;
        _startRect      = _start.GetComponent<RectTransform>();
        _endRect        = _end.GetComponent<RectTransform>();
        _rect           = gameObject.GetComponent<RectTransform>();
        StartPos        = Vector2.zero;
        CurrentPos      = Vector2.zero;
        _percPos        = Vector2.zero;
        _rePlayer       = Rewired.ReInput.players.GetPlayer( 0 );
    }

    // Called by Unity3D...
    private void Start()
    {
        if ( Rewired.ReInput.controllers.joystickCount > 0 )
        {
            // Setting alpha to zero hides the base and knob images but keeps the objects active.
            transform.Find( "Start" ).GetComponent<Image>().color = new Color( 0f, 0f, 0f, 0f );
            transform.Find( "End" ).GetComponent<Image>().color = new Color( 0f, 0f, 0f, 0f );
        }
    }

    // Called by Unity3D...
    private void Update() 
    {
        // The pad is drawn only for a touch that started in the left 66% of the screen.
        if ( ( CurrentPos != Vector2.zero && StartPos.x / Screen.width < 0.66f ) )
        {
            // Start
            _percPos.x = Mathf.Min( 0.66f, StartPos.x / (float)Screen.width ) * _rect.rect.width;
            // Positions are clamped to 66% of the width and 80% of the height. For example,
            // Screen.width 1000, StartPos.x 300 and a rect width 600 give 0.3 × 600 = 180.
            _percPos.y = Mathf.Min( 0.8f, StartPos.y / (float)Screen.height ) * _rect.rect.height;
            _startRect.anchoredPosition = _percPos;

            // Current
            _percPos.x = Mathf.Min( 0.66f, CurrentPos.x / (float)Screen.width ) * _rect.rect.width;
            _percPos.y = Mathf.Min( 0.8f, CurrentPos.y / (float)Screen.height ) * _rect.rect.height;
            // This distance is in screen pixels, but the 40-unit offset below is in rect units.
            _dist = Vector2.Distance( StartPos, CurrentPos );
            // Below 30 px the knob sits at the finger's position; from 30 px on it sits 40 units
            // from the base in the finger's direction.
            if ( _dist >= 30f ) 
            {
                _angle = Mathf.Atan2( _percPos.y - _startRect.anchoredPosition.y, _percPos.x - _startRect.anchoredPosition.x );
                _percPos.x = _startRect.anchoredPosition.x + Mathf.Cos( _angle ) * 40f;
                _percPos.y = _startRect.anchoredPosition.y + Mathf.Sin( _angle ) * 40f;
            }
            _endRect.anchoredPosition = _percPos;
        }
    }
}
