/*
 * Drives the on-screen controls: picks the button pad or the touch joystick from the saved
 * setting, scales the pad from the saved size, and passes left, right and stop presses to the
 * PlayerControl of the first living, non-clone Player-tagged character. Init must run before
 * padToggled, because it caches the pause menu's control image that padToggled uses. TogglePad
 * opens a popup and moves three canvases to camera space; the popup callback puts them back to
 * overlay and applies the new choice.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Rewired;

public class VirtualPadHandler : MonoBehaviour 
{
	/// <summary>
	/// The character that input goes to, refreshed by findAlien.
	/// </summary>
	private GameObject FirstAlien;
	private GameObject _controls, _joy;
	/// <summary>
	/// Pointer-enter entries built once in Update; DoLeft and DoRight move them between the Left
	/// and Right triggers.
	/// </summary>
	private EventTrigger.Entry _leftSwipe;
	private EventTrigger.Entry _rightSwipe;
	private Image _controlImage;
	private Player _rePlayer;

	void Awake()
	{
		_rePlayer = ReInput.players.GetPlayer(0);
	}

	void Start () 
	{
		FirstAlien = null;
		if(ReInput.controllers.joystickCount > 0)
		{
			// Alpha 0 hides both side images while leaving them in place.
			transform.gameObject.transform.Find("Left/Image").GetComponent<Image>().color = new Color(0, 0, 0, 0);
			transform.gameObject.transform.Find("Right/Image").GetComponent<Image>().color = new Color(0, 0, 0, 0);
		}
	}

	public void Init()
	{
		_controlImage = GameObject.Find("CanvasTransition").transform.Find("Popup").Find("PausePopup").Find("Image").Find("Controls").Find("Image").gameObject.GetComponent<Image>();

		_controls = GameObject.Find("CanvasGamepad").transform.Find("Controls").gameObject;
		_joy = GameObject.Find("CanvasGamepad").transform.Find("Joy").gameObject;

		// The saved flag activates exactly one: true shows Controls and hides Joy, false does the
		// reverse, and the pause menu picture follows.
		_controls.SetActive(SaveManager.Instance.GetGamepad());
		_joy.SetActive(!SaveManager.Instance.GetGamepad());
		if(_controls.activeSelf)
		{
			_controlImage.sprite = AssetManager.Instance.LoadSprite("UI/Version6/img_on_screen");
		}
		else
		{
			_controlImage.sprite = AssetManager.Instance.LoadSprite("UI/Version6/img_touch_screen");
		}

		resetScale();
	}

	void resetScale()
	{
		// The saved size maps linearly to a scale: size 0 gives 0.25 and size 5 gives 0.25 + 5 *
		// 0.15 = 1.0. Outside mobile and the editor the on-screen pad is hidden at scale 0.
		float scale = 0.25f + SaveManager.Instance.GetGamepadSize()*0.15f;
		GOMacros.SetScale(_controls, scale, scale, 1);
		if(!Application.isMobilePlatform && !Application.isEditor)
		{
			_controls.transform.localScale = Vector3.zero;
		}
	}
	
	void Update () 
	{
		// With a character cached, its TouchInput is cleared each frame; otherwise a search runs.
		if(FirstAlien)
		{
			if(FirstAlien.GetComponent<PlayerControl>().TouchInput)
			{
				FirstAlien.GetComponent<PlayerControl>().TouchInput = false;
			}
		}else{
			findAlien();
		}

		// Both fields stay non-null after the first frame, so the entries are built only once and
		// are not added to any trigger here.
		if(_leftSwipe == null && _rightSwipe == null)
		{
			_leftSwipe = new EventTrigger.Entry();
			_leftSwipe.eventID = EventTriggerType.PointerEnter;
			_leftSwipe.callback.AddListener((eventData) => 
			                                {
				DoLeft();
			});
			
			_rightSwipe = new EventTrigger.Entry();
			_rightSwipe.eventID = EventTriggerType.PointerEnter;
			_rightSwipe.callback.AddListener((eventData) => 
			                                 {
				DoRight();
			});
		}
	}

	void findAlien()
	{
		// A search runs only when the cache is empty, dead, or a clone (CloneNumber other than
		// -1). The first Player-tagged object that passes wins. If none passes, FirstAlien keeps
		// its old value, which may be null.
		if(FirstAlien == null || FirstAlien.GetComponent<Entity>().IsDead() || FirstAlien.GetComponent<CharControl>().CloneNumber != -1)
		{
			GameObject[] characters = GameObject.FindGameObjectsWithTag("Player");
			foreach (GameObject go in characters) 
			{
				if(go.GetComponent<CharControl>() != null && !go.GetComponent<Entity>().IsDead() && go.GetComponent<CharControl>().CloneNumber == -1)
				{
					FirstAlien = go;
					break;
				}
			}
		}

		return;
	}

	public void TogglePad()
	{
		GameObject popup = (GameObject)Object.Instantiate(AssetManager.Instance.Load("UI/Popup/PopupControls"), Vector3.zero, new Quaternion());
		popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
		// padToggled is passed as the first callback and null as the second.
		popup.GetComponent<PopupConfirmHandler>().SetCallBacks(() => padToggled(), null);

		GameObject canvasTransition = GameObject.Find("CanvasTransition");
		// While the popup is open, all three canvases render in camera space on Camera.main;
		// padToggled returns them to overlay.
		canvasTransition.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
		canvasTransition.GetComponent<Canvas>().worldCamera = Camera.main;
		
		GameObject canvasUI = GameObject.Find("CanvasUI");
		canvasUI.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
		canvasUI.GetComponent<Canvas>().worldCamera = Camera.main;
		
		GameObject canvasGamepad = GameObject.Find("CanvasGamepad");
		canvasGamepad.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
		canvasGamepad.GetComponent<Canvas>().worldCamera = Camera.main;
	}

	void padToggled()
	{
		GameObject canvasTransition = GameObject.Find("CanvasTransition");
		canvasTransition.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
		
		GameObject canvasUI = GameObject.Find("CanvasUI");
		canvasUI.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
		
		GameObject canvasGamepad = GameObject.Find("CanvasGamepad");
		canvasGamepad.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;

		findAlien();

		// Controls and Joy are looked up again here before the saved choice is applied, and
		// TouchInput is set to match the active control.
		_controls = GameObject.Find("CanvasGamepad").transform.Find("Controls").gameObject;
		_joy = GameObject.Find("CanvasGamepad").transform.Find("Joy").gameObject;

		if(SaveManager.Instance.GetGamepad())
		{
			_controls.SetActive(true);
			_joy.SetActive(false);
			FirstAlien.GetComponent<PlayerControl>().TouchInput = false;
		}
		else
		{
			_controls.SetActive(false);
			_joy.SetActive(true);
			FirstAlien.GetComponent<PlayerControl>().TouchInput = true;
		}

		if(_controls.activeSelf)
		{
			_controlImage.sprite = AssetManager.Instance.LoadSprite("UI/Version6/img_on_screen");
		}
		else
		{
			_controlImage.sprite = AssetManager.Instance.LoadSprite("UI/Version6/img_touch_screen");
		}

		// Input is released after the switch, then resetScale runs, which also hides the pad again
		// off mobile.
		FirstAlien.GetComponent<PlayerControl>().ReleaseInput();
		resetScale();
	}

	/// <summary>
	/// Clears both directions and removes both entries, so neither side reacts to a pointer
	/// entering until DoLeft or DoRight adds one back.
	/// </summary>
	public void StopMove()
	{
		findAlien();
		FirstAlien.GetComponent<PlayerControl>().ButtonsToKeys(false, false);
		transform.gameObject.transform.Find("Left").gameObject.GetComponent<EventTrigger>().triggers.Remove(_leftSwipe);
		transform.gameObject.transform.Find("Right").gameObject.GetComponent<EventTrigger>().triggers.Remove(_rightSwipe);
	}
	
	/// <summary>
	/// Passes true, false to ButtonsToKeys, takes the entry off Left and arms Right; a pointer
	/// entering Right then calls DoRight.
	/// </summary>
	public void DoLeft()
	{
		findAlien();
		FirstAlien.GetComponent<PlayerControl>().ButtonsToKeys(true, false);
		transform.gameObject.transform.Find("Left").gameObject.GetComponent<EventTrigger>().triggers.Remove(_leftSwipe);
		transform.gameObject.transform.Find("Right").gameObject.GetComponent<EventTrigger>().triggers.Add(_rightSwipe);
	}
	
	/// <summary>
	/// Mirror of DoLeft: passes false, true, disarms Right and arms Left, so entering Left calls
	/// DoLeft.
	/// </summary>
	public void DoRight()
	{
		findAlien();
		FirstAlien.GetComponent<PlayerControl>().ButtonsToKeys(false, true);
		transform.gameObject.transform.Find("Left").gameObject.GetComponent<EventTrigger>().triggers.Add(_leftSwipe);
		transform.gameObject.transform.Find("Right").gameObject.GetComponent<EventTrigger>().triggers.Remove(_rightSwipe);
	}

	/// <summary>
	/// Only refreshes the cached character.
	/// </summary>
	public void DoJump()
	{
		findAlien();
	}

	public void DoSwitchUp()
	{
		findAlien();
		findAlien();
	}

	public void DoSwitchDown()
	{
		findAlien();
		findAlien();
	}
}
