/*
 * Turns keyboard keys, Rewired actions and screen touches into the values other code polls: the
 * Key methods, MoveForce and JumpForce. Keyboard keys come from two fixed tables chosen by
 * PlayerNumber, while Rewired input always comes from player 0. Each Update either turns any
 * Rewired button or left/right input into a synthetic drag, or, with touch input on, tracks a move
 * finger on the left 55% of the screen. The jump zone on the right is read every frame, and with
 * no real touches the mouse acts as finger 0.
 */
using UnityEngine;
using System.Collections.Generic;
using Rewired;

public class PlayerControl : MonoBehaviour {
	private Dictionary<int, Dictionary<string, KeyCode>> _playerKeys;

	public int PlayerNumber = 1;
	// Touch input
	public bool TouchInput;
	public Vector3 TouchStart;
	public Vector3 TouchMoving;
	public Vector3 TouchEnd;
	public bool TouchDidRelease = false;
	public float TouchTime = -1f;
	public float TouchOffTime = 1f;
	public float TouchThreshold = Screen.width * 0.008f;
	private int _touchMoveID = -1;
	/// <summary>
	/// Seconds of off time needed before a new move touch is accepted.
	/// </summary>
	private const float touchOffLimit = 0.06f;
	/// <summary>
	/// Swipe distance in pixels: vertical travel must exceed it while horizontal travel stays below
	/// it.
	/// </summary>
	private const float touchVerticalLimit = 50f;
	private const float touchSwapLimit = 0.3f;

	// touch pressure
	public float MoveForce = 1f;
	private float PressureMax = 6.667f;
	private float PressureWalk = 0.8f;
	public float JumpForce = 1f;
	private float PressureJump = 0.6f;
	public float MousePressure = 1f;
	private List<Touch> _inputTouches = new List<Touch>();

	// key emulate
	private bool _touchToKeyLeft;
	private bool _touchToKeyRight;
	private bool _touchToKeyWalk;
	private bool _touchToKeyUp;
	private bool _touchToKeyDown;
	private bool _touchToKeyJumpDown;
	private bool _touchToKeyJump;
	private bool _touchToKeyJumpUp;
	private bool _buttonToKeyLeft;
	private bool _buttonToKeyRight;
	private bool _didRelease;
	
	private Player _rePlayer; // The Rewired Player
	void Awake()
	{
		// Get the Rewired Player object for this player.
		_rePlayer = ReInput.players.GetPlayer(0);
	}

	// Use this for initialization
	void Start () {
		// 0.8% of screen width, e.g. 15.36 px on a 1920-pixel-wide screen.
		TouchThreshold = Screen.width * 0.008f;
		initControlSets();

		if (!SaveManager.Instance.GetGamepad())
        {
            TouchInput = true;
        }
        else
        {
            TouchInput = false;
        }

		// A connected joystick adds ShootManualModifier at start; Update also adds it on the first
		// Shoot press if it is missing.
		if (ReInput.controllers.joystickCount != 0) {
			gameObject.AddComponent<ShootManualModifier> ();
		}
	}

	/// <summary>
	/// Drops held movement and jump-press state and recentres the on-screen pad; setting
	/// TouchOffTime to 0 makes the next move touch wait out touchOffLimit again.
	/// </summary>
	public void ReleaseInput()
	{
		_didRelease = true;
		_touchToKeyLeft = false;
		_touchToKeyRight = false;
		_touchToKeyJumpDown = false;
		_buttonToKeyLeft = false;
		_buttonToKeyRight = false;
		JoyPadTracking.CurrentPos = JoyPadTracking.StartPos;
		TouchEnd = TouchStart;
		TouchMoving = TouchStart;
		TouchTime = -1f;
		TouchOffTime = 0f;
		_touchToKeyWalk = false;
		refreshTouches();
	}

	/// <summary>
	/// PlayerNumber must be 1 or 2, the only keys here; the keyboard lookups throw for any other
	/// value.
	/// </summary>
	void initControlSets()
	{
		_playerKeys = new Dictionary<int, Dictionary<string, KeyCode>>();
		Dictionary<string, KeyCode> dicP1 = new Dictionary<string, KeyCode>();
		dicP1["up"] = KeyCode.W;
		dicP1["down"] = KeyCode.S;
		dicP1["left"] = KeyCode.A;
		dicP1["right"] = KeyCode.D;
		dicP1["fire"] = KeyCode.Period;
		dicP1["swapUp"] = KeyCode.LeftShift;
		dicP1["swapDown"] = KeyCode.CapsLock;
		dicP1["jump"] = KeyCode.Space;
		dicP1["slash"] = KeyCode.Comma;
		dicP1["dash"] = KeyCode.Slash;
		_playerKeys[1] = dicP1;
		Dictionary<string, KeyCode> dicP2 = new Dictionary<string, KeyCode>();
		dicP2["up"] = KeyCode.UpArrow;
		dicP2["down"] = KeyCode.DownArrow;
		dicP2["left"] = KeyCode.LeftArrow;
		dicP2["right"] = KeyCode.RightArrow;
		dicP2["fire"] = KeyCode.Keypad2;
		dicP2["swapUp"] = KeyCode.Keypad6;
		dicP2["swapDown"] = KeyCode.Keypad7;
		dicP2["jump"] = KeyCode.Keypad0;
		dicP2["slash"] = KeyCode.Keypad1;
		dicP2["dash"] = KeyCode.Keypad3;
		_playerKeys[2] = dicP2;
	}

	public bool KeyUp()
	{
		return Input.GetKey(_playerKeys[PlayerNumber]["up"]);
	}
	public bool KeyDown()
	{
		return Input.GetKey(_playerKeys[PlayerNumber]["down"]);
	}
	public bool KeyLeft()
	{
		return _touchToKeyLeft || _buttonToKeyLeft || (_rePlayer.GetAxisRaw ("Walk") < 0f);
	}
	public bool KeyRight()
	{
		return _touchToKeyRight || _buttonToKeyRight || (_rePlayer.GetAxisRaw ("Walk") > 0f);
	}
	/// <summary>
	/// KeyFire is true only on the frame a press starts, HoldFire on every frame it is held.
	/// </summary>
	public bool KeyFire()
	{
		return Input.GetKeyDown(_playerKeys[PlayerNumber]["fire"]) || (_rePlayer.GetButtonDown ("Shoot"));
	}
	public bool HoldFire()
	{
		return Input.GetKey(_playerKeys[PlayerNumber]["fire"]) || (_rePlayer.GetButton ("Shoot"));
	}
	public bool KeyWalk()
	{
		return KeyLeft() || KeyRight() || _touchToKeyWalk;
	}
	public bool KeySwapUp()
	{
		return Input.GetKeyDown(_playerKeys[PlayerNumber]["swapUp"]);
	}
	public bool KeySwapDown()
	{
		return Input.GetKeyDown(_playerKeys[PlayerNumber]["swapDown"]);
	}
	public bool KeyJumpDown()
	{
		return _touchToKeyJumpDown || (_rePlayer.GetButtonDown ("Jump"));
	}
	public bool KeyJump()
	{
		return _touchToKeyJump || (_rePlayer.GetButton ("Jump"));
	}
	public bool KeyJumpUp()
	{
		return _touchToKeyJumpUp || (_rePlayer.GetButtonUp ("Jump"));
	}
	public bool KeySlash()
	{
		return Input.GetKeyDown(_playerKeys[PlayerNumber]["slash"]);
	}
	public bool KeyDash()
	{
		return Input.GetKeyDown(_playerKeys[PlayerNumber]["dash"]);
	}
	/// <summary>
	/// Only touches in the move zone, or the finger already tracked, set MoveForce, capped at 1.25;
	/// a later qualifying touch overwrites an earlier one.
	/// </summary>
	void keyPressure()
	{
		refreshTouches();
		foreach (Touch touch in _inputTouches)
		{
			if (touch.position.x < Screen.width * 0.55f || touch.fingerId == _touchMoveID)
			{
				PressureProc(touch, out MoveForce, PressureWalk);
				MoveForce = Mathf.Min(1.25f, MoveForce);
			}
		}		
	}
	public void ButtonsToKeys(bool left, bool right)
	{
		_buttonToKeyLeft = left;
		_buttonToKeyRight = right;
		keyPressure();
	}


	// Update is called once per frame
	void Update () {
		// Button or left/right input takes priority over touch tracking: the touch vectors are
		// zeroed and TouchMoving.x is placed one unit past TouchThreshold in the held direction,
		// e.g. -16.36 with a threshold of 15.36.
		if (_rePlayer.GetAnyButton() || KeyLeft() || KeyRight()) {
			TouchStart = Vector3.zero;
			TouchMoving = Vector3.zero;
			TouchEnd = Vector3.zero;
			if (KeyLeft()) {
				TouchMoving.x = -1f * (TouchThreshold + 1);
				keyPressure();
			} else if (KeyRight()) {
				TouchMoving.x = 1f * (TouchThreshold + 1);
				keyPressure();
			} else {
				TouchMoving.x = 0f;
			}
		} else if (TouchInput) {
			touchInput(); 
		}
		touchJump();

		if (_rePlayer.GetButtonDown ("Shoot")) {

			if (gameObject.GetComponent<ShootManualModifier> () == null) {
				gameObject.AddComponent<ShootManualModifier> ();
			}
		} 
	}


	
	/// <summary>
	/// Tracks one move finger in three cases: a new touch after enough off time starts tracking; an
	/// ended touch, an earlier release or a finger sliding right of 55% ends it and checks for a
	/// swipe; otherwise the drag point follows the finger.
	/// </summary>
	void touchInput()
	{
		refreshTouches();
		foreach (Touch touch in _inputTouches)
		{
			if (touch.position.x < Screen.width * 0.55f || touch.fingerId == _touchMoveID)
			{
				PressureProc(touch, out MoveForce, PressureWalk);
				MoveForce = Mathf.Min(1.25f, MoveForce);
				if (TouchOffTime > touchOffLimit && touch.phase == TouchPhase.Began)
				{
					TouchDidRelease = false;
					TouchStart = touch.position;
					TouchTime = 0;
					_touchMoveID = touch.fingerId;
					JoyPadTracking.StartPos = TouchStart;
					JoyPadTracking.CurrentPos = TouchStart;
				}
				else if (TouchOffTime > touchOffLimit && (touch.phase == TouchPhase.Ended || TouchDidRelease || touch.position.x >= Screen.width * 0.55f))
				{
					TouchDidRelease = true;
					TouchEnd = touch.position;
					TouchTime = -1;
					TouchOffTime = 0;
					_touchMoveID = -1;
					// Example: start (100, 200), end (120, 280) gives upward travel 80 > 50 and
					// sideways 20 < 50, so _touchToKeyUp is set if touch.deltaTime is under 0.3 s.
					if (TouchEnd.y - TouchStart.y > touchVerticalLimit && Mathf.Abs(TouchEnd.x - TouchStart.x) < touchVerticalLimit && touch.deltaTime < touchSwapLimit)
					{
						_touchToKeyUp = true;
						_touchToKeyDown = false;
					}
					else if (TouchEnd.y - TouchStart.y < -1f * touchVerticalLimit && Mathf.Abs(TouchEnd.x - TouchStart.x) < touchVerticalLimit && touch.deltaTime < touchSwapLimit)
					{
						_touchToKeyDown = true;
						_touchToKeyUp = false;
					}
					else 
					{
						_touchToKeyDown = false;
						_touchToKeyUp = false;
					}
					JoyPadTracking.CurrentPos = TouchStart;
				}
				else if (!TouchDidRelease)
				{
					TouchMoving = touch.position;
					JoyPadTracking.CurrentPos = TouchMoving;
				}
				else
				{
					_touchToKeyDown = false;
					_touchToKeyUp = false;
				}

			}
		}
		// TouchTime is -1 while no finger is tracked; otherwise it counts up and walking is
		// reported, and between touches the off time counts up instead.
		if (TouchTime > -1)
		{
			TouchTime += Time.deltaTime;
			_touchToKeyWalk = true;
		}
		else
		{
			_touchToKeyWalk = false;
			if (TouchOffTime > -1)
			{
				TouchOffTime += Time.deltaTime;
			}
		}
	}
	
	/// <summary>
	/// Only the first touch in the right 34% of the screen and below 85% of its height drives
	/// jumping; its phase sets exactly one of the down, held or up flags.
	/// </summary>
	void touchJump()
	{
		refreshTouches();
		bool detect = false;
		foreach (Touch touch in _inputTouches)
		{
			if (touch.position.x >= Screen.width * 0.66f && touch.position.y <= Screen.height * 0.85f && !detect)
			{
				detect = true;
				PressureProc(touch, out JumpForce, PressureJump);
				JumpForce = Mathf.Min(1.15f, JumpForce);
				if (touch.phase == TouchPhase.Began)
				{
					_touchToKeyJumpDown = true;
					_touchToKeyJump = false;
					_touchToKeyJumpUp = false;
					JumpPadTracking.DidJumpStart = true;
				}
				else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
				{
					_touchToKeyJumpDown = false;
					_touchToKeyJump = true;
					_touchToKeyJumpUp = false;
				}
				else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					_touchToKeyJumpDown = false;
					_touchToKeyJump = false;
					_touchToKeyJumpUp = true;
					JumpPadTracking.DidJumpEnd = true;
				}
				JumpPadTracking.CurrentPos = touch.position;
			}
		}
		// With no touch in the zone, a jump that was pressed or held is reported as released for
		// one frame; on the next frame all three flags are false.
		if (!detect)
		{
			_touchToKeyJumpUp = _touchToKeyJump || _touchToKeyJumpDown;
			_touchToKeyJumpDown = false;
			_touchToKeyJump = false;
		}
	}
	
	void LateUpdate() {
	}

	/// <summary>
	/// The mouse touch is added only when the left button is pressed, held or released this frame,
	/// since mouseToTouch otherwise returns Canceled.
	/// </summary>
	void refreshTouches()
	{
		_inputTouches.Clear();
		_inputTouches.AddRange(Input.touches);
		if (_inputTouches.Count == 0)
		{ // Emulate a touch with the mouse when on the PC
			Touch mouseTouch = mouseToTouch();
			if (mouseTouch.phase != TouchPhase.Canceled)
			{
				_inputTouches.Add(mouseTouch);
			}
		}
	}
	
	/// <summary>
	/// Rounds pressure up to a tenth, divides by the mean and maps to 0.5 plus half that ratio,
	/// floored at 0.66; e.g. pressure 0.42 with mean 0.8 gives 0.5 / 0.8 = 0.625, then 0.8125. With
	/// pressure off the output is 1.
	/// </summary>
	void PressureProc(Touch touch, out float output, float mean)
	{
		if (SaveManager.Instance.TouchPressure)
		{
			float newVal = touch.pressure * 10f;
			newVal = Mathf.Ceil(newVal);
			newVal = newVal / 10f;
			newVal = newVal / mean;
			float newStrength = 0.5f + (0.5f * newVal);
			output = Mathf.Max(0.66f, newStrength);
		}
		else
		{
			output = 1f;
		}
	}
	
	Touch mouseToTouch()
	{
		Touch tempTouch = new Touch();
		tempTouch.position = Input.mousePosition;
		tempTouch.fingerId = 0;
		tempTouch.phase = TouchPhase.Canceled;
		
		// With TouchPressure on, the default MousePressure of 1 gives MoveForce 1.125 and
		// JumpForce 1.15 after the caps.
		tempTouch.pressure = MousePressure;
		
		if (Input.GetMouseButtonDown(0))
			tempTouch.phase = TouchPhase.Began;
		else if (Input.GetMouseButton(0))
			tempTouch.phase = TouchPhase.Stationary;
		else if (Input.GetMouseButtonUp(0))
			tempTouch.phase = TouchPhase.Ended;
		
		return tempTouch;
	}
}
