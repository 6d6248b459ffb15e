/*
 * Runs a character-select screen: it marks each portrait button as shown, shown with a ticket
 * count, or hidden behind a "?", highlights the chosen portrait, and sends its index to the
 * starter setting, the info and upgrade panels and a large display sprite. Awake loads the sprites
 * and builds the icons. Start records the panel positions, parks the upgrade panel off screen,
 * starts the display's bobbing tween and restores the last choice after short delays. DoUpgrade
 * and DoCharSelect swap the two panels by sliding them 960 units. The static fields carry the
 * choice between scene loads: OnDestroy writes them and Start reads LastSelectedChar.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Rewired;


public class CharacterScrollerHandler : MonoBehaviour
{
	/// <summary>
	/// Shared by all instances, so the selection survives the scene being unloaded; written in
	/// OnDestroy and read in Start.
	/// </summary>
	public static int LastSelectedChar = 0;
	public static int LastListedChar = 1;

	/// <summary>
	/// Button N stands for character index N here, in the save and lock lookups and in _displays,
	/// so the order must match. Each button needs an Image component and a child named "Image".
	/// </summary>
	public GameObject [] CharButtons;
	private GameObject _charInfo;
	private GameObject _upgradeInfo;
	private GameObject _charDisplay;
	private GameObject _content;
	private Vector3 _charStartPos;
	private Vector3 _upgradeStartPos;
	/// <summary>
	/// White in the character view and grey in the upgrade view; updateDisplay applies it to a
	/// visible character.
	/// </summary>
	private Color _displayColor = Color.white;
	int _lastSelected;
	int _lastListed;

	private Sprite _selectSprite;
	private Sprite _deselectSprite;
	/// <summary>
	/// Load order sets the index mapping: 14 sprites, so an index of 14 or more throws in
	/// updateDisplay.
	/// </summary>
	private List<Sprite> _displays;

	public bool IsUpgrades = false;
	public bool IsInfo = true;

	// Rewired
	private Rewired.Player _rePlayer;

	void Awake ()
	{
		_selectSprite = Resources.Load <Sprite>("UI/Version6/btn_portrait_select");
		_deselectSprite = Resources.Load <Sprite>("UI/Version6/btn_portrait_unselected");
		_displays = new List<Sprite>();
		_displays.Add(Resources.Load <Sprite>("Sprites/Aliens/Eddie/Character"));
		_displays.Add(Resources.Load <Sprite>("Sprites/Aliens/Rifle/Character"));
		_displays.Add(Resources.Load <Sprite>("Sprites/Aliens/Missile/Character"));
		_displays.Add(Resources.Load <Sprite>("Sprites/Aliens/Tank/Character"));
		_displays.Add(Resources.Load <Sprite>("Sprites/Aliens/Sniper/Character"));
		_displays.Add(Resources.Load <Sprite>("Sprites/Aliens/Energy/Character"));
		_displays.Add(Resources.Load <Sprite>("Sprites/Aliens/Geist/Character"));
		_displays.Add(Resources.Load <Sprite>("Sprites/Aliens/Cov/Character"));
		_displays.Add(Resources.Load <Sprite>("Sprites/Aliens/Fire/Character"));
		_displays.Add(Resources.Load <Sprite>("Sprites/Aliens/Bomb/Character"));
		_displays.Add(Resources.Load <Sprite>("Sprites/Aliens/Buzz/Character"));
		_displays.Add(Resources.Load <Sprite>("Sprites/Aliens/Razor/Character"));
		_displays.Add(Resources.Load <Sprite>("Sprites/Aliens/Goblyn/Character"));
		_displays.Add(Resources.Load <Sprite>("Sprites/Aliens/Tron/Character"));

		initIcons();
		demoButtons();

		// Rewired
		_rePlayer = ReInput.players.GetPlayer(0);
	}
	
	//SELECTION BUTTONS
	private void initIcons()
	{
		GameObject content = gameObject.transform.Find("Viewport/Content").gameObject;
		GameObject item;

		int index = 0;
		foreach(var btn in CharButtons)
		{
			item = btn.transform.Find("Image").gameObject;
			// Removes the ticket from an earlier pass so that calling this again through
			// UpdateLocked never stacks labels.
			if(item.transform.Find("AlienTicket(Clone)"))
				Destroy(item.transform.Find("AlienTicket(Clone)").gameObject);

			// A portrait is shown when its character is not locked or has at least one ticket.
			// Example: index 3 locked with 2 tickets is shown and labelled "x2"; locked with 0
			// tickets is hidden.
			if(!GameManager.Instance.LockedAlienIndices().Contains(index) || SaveManager.Instance.GetTicketsAlien(index) > 0)
			{
				GOMacros.SetScale(item, 1f, 1f, 1f);
				//REMOVE HELP
				if(item.transform.parent.Find("?"))
					Destroy(item.transform.parent.Find("?").gameObject);
				//INSTANTIATE TICKET
				if (GameManager.Instance.LockedAlienIndices().Contains(index))
				{	
					// Only locked characters get a ticket label; an unlocked one with tickets
					// shows just the portrait.
					GameObject ticket = (GameObject)Instantiate(AssetManager.Instance.Load("UI/AlienTicket"), Vector3.zero, default(Quaternion), item.transform);
					ticket.GetComponent<Text>().text = "x" + SaveManager.Instance.GetTicketsAlien(index);
					ticket.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
				}
			}
			else
			{
				// Scale 0 hides the portrait while its button keeps its slot in the list.
				GOMacros.SetScale(item, 0f, 0f, 0f);

				//INSTANTIATE QUESTION MARK
				if(item.transform.parent.Find("?"))
					Destroy(item.transform.parent.Find("?").gameObject);
				// The "?" image is a sibling of "Image" on the button, and any earlier one was
				// destroyed above, so each pass leaves one at most.
				GameObject img = new GameObject();
				img.transform.SetParent(item.transform.parent);
				img.AddComponent<Image>();
				img.name = "?";
				img.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
				GOMacros.SetScale(img, 1f, 1f, 1f);
				img.GetComponent<Image>().sprite = Resources.Load <Sprite>("UI/Version6/img_help");
				img.GetComponent<Image>().SetNativeSize();
			}

			// Counts buttons in array order, which ties each button to its character index.
			index++;
		}
	}

	/// <summary>
	/// In web demo mode this hides the back button and shows the tutorial in the CharacterSelect
	/// scene, and in any scene hides the buy-coins button and moves the coin counter to x = -152.
	/// </summary>
	private void demoButtons(){
		if(SaveManager.WebDemoMode){
			if(SceneManager.GetActiveScene().name == "CharacterSelect"){
				GameObject.Find("Canvas/UIBackButton").gameObject.SetActive(false);
				GameObject.Find("Canvas/UITutorial").gameObject.SetActive(true);
			}

			GameObject coins = GameObject.Find("UICoins");
			coins.transform.Find("BuyCoins").gameObject.SetActive(false);
			Vector2 pos = coins.GetComponent<RectTransform>().anchoredPosition;
			pos.x = -152f;
			coins.GetComponent<RectTransform>().anchoredPosition = pos;
		}
	}

	// Use this for initialization
	void Start ()
	{
		_content = gameObject.transform.Find("Viewport/Content").gameObject;
		_charInfo = GameObject.Find("Character Info");
		_upgradeInfo = GameObject.Find("Upgrade Info");
		// Captured before anything moves so the later slides can return exactly to these points.
		_charStartPos = _charInfo.GetComponent<RectTransform>().anchoredPosition3D;
		_upgradeStartPos = _upgradeInfo.GetComponent<RectTransform>().anchoredPosition3D;
		// The upgrade panel starts 960 units to the right; DoUpgrade slides it in and the info
		// panel out.
		_upgradeInfo.GetComponent<RectTransform>().anchoredPosition3D = _upgradeStartPos + new Vector3(960f, 0, 0);

		LeanTween.delayedCall(0.1f, () => {
			initCharDisplay();
		});

		//INIT SCROLLERS
		if(gameObject.GetComponent<ScrollFilmLayer>()!=null)
			gameObject.GetComponent<ScrollFilmLayer>().SnapToIndex(LastSelectedChar);
		
		if(gameObject.GetComponent<CarouselFilmLayer>()!=null)
			gameObject.GetComponent<CarouselFilmLayer>().SnapToIndex(LastSelectedChar);

		// Only with a ListPositionCtrl on the content is the restored index selected, 0.6 s later;
		// ButtonSelect throws if that index is outside CharButtons.
		if (_content.GetComponent<ListPositionCtrl>())
		{
			LeanTween.delayedCall(gameObject, 0.6f, () => {
				ButtonSelect(LastSelectedChar);
				Debug.Log("Select button " + CharButtons[LastSelectedChar]);
				Debug.Log("Select button " + LastSelectedChar);
			});
		}

		// The rate popup is created on each CharacterSelect load outside demo mode.
		if(SceneManager.GetActiveScene().name == "CharacterSelect"  && !SaveManager.WebDemoMode){
			GameObject popUp = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupRate"), Vector3.zero, default(Quaternion));
			popUp.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
			FeedbackManager.Instance.NotifSuccess();
		}

		// checkFirstUpgrade returns the flag as it was before the call, so the character tutorial
		// is only checked on a load after the upgrade tutorial already ran; both never show in the
		// same Start.
		if(checkFirstUpgrade())
			checkFirstCharacter();

		// Outside campaign mode the back button's listeners are replaced so it loads GamesScreen.
		if(SceneManager.GetActiveScene().name == "CharacterSelect" && GameManager.Instance.Mode != GameMode.CAMPAIGN){
			GameObject.Find("Canvas/UIBackButton/Button").GetComponent<Button>().onClick.RemoveAllListeners();
			GameObject.Find("Canvas/UIBackButton/Button").GetComponent<Button>().onClick.AddListener(() => 
			{
				Camera.main.GetComponent<UISceneHandler> ().LoadNewSceneWithTransition ("GamesScreen");
			});
		}
	}

	private void initCharDisplay(){
		_charDisplay = GameObject.Find("Character Display");
		if(_charDisplay != null)
		{
			// Both delegates exist before either body is written so each lambda can capture the
			// other; being captured variables, the later assignments are what the callbacks see.
			// The display then moves to y 290, then 270, 2 s each, in an endless loop.
			Action up = () => {};
			Action down = () => {};

			up = () => {
				LeanTween.move(_charDisplay.GetComponent<RectTransform>(), new Vector3(0, 290, 0), 2f).setEase(LeanTweenType.easeOutSine).setOnComplete(down);
			};

			down = () => {
				LeanTween.move(_charDisplay.GetComponent<RectTransform>(), new Vector3(0, 270, 0), 2f).setEase(LeanTweenType.easeOutSine).setOnComplete(up);
			};

			up();
		}
	}

	void Update ()
	{
		// Looked up by name each frame; the Start button opens the popup only while it is
		// inactive.
		GameObject popup = GameObject.Find("Canvas").transform.Find("Popup").gameObject;
		bool _popupIsActive = popup.activeSelf;

		if(_rePlayer.GetButtonDown("UIStart") && !_popupIsActive)
		{
			popup.GetComponent<SkipStageHandler>().OnPopUp();
		}
	}

	private void selectItem(GameObject item, int index)
	{
		// Resetting _lastListed to 0 means OnDestroy stores 0 after any selection.
		_lastSelected = index;
		_lastListed = 0;

		//TO STARTER

		GameManager.Instance.SetStarter(index);

		// Each panel is found again when missing, since selection can happen before Start has run
		// or the object exists.
		if(_charInfo == null)
			_charInfo = GameObject.Find("Character Info");
		
		if(_charInfo != null){
			// DontRequireReceiver lets the panel lack a handler without raising an error.
			_charInfo.SendMessage("SetInfo", index, SendMessageOptions.DontRequireReceiver);
		}

		if(_upgradeInfo == null)
			_upgradeInfo = GameObject.Find("Upgrade Info");
		
		if(_upgradeInfo != null)
			_upgradeInfo.SendMessage("SetUpgrades", index, SendMessageOptions.DontRequireReceiver);

		if(_charDisplay == null)
			_charDisplay = GameObject.Find("Character Display");
		
		if(_charDisplay != null){
			updateDisplay();
		}

		// Makes left from the play button lead back to the chosen portrait before focusing it.
		GameObject buyBtn = GameObject.Find("Canvas/Character Scroller/PlayButton").gameObject;
		UISelector.Instance.SetNavLeft(buyBtn, item, false);
		UISelector.Instance.Select(item);
	}

	public void ButtonSelect(int index)
	{
		//RESET PORTRAIT
		List<GameObject> listOfButtons = new List<GameObject>();
		listOfButtons.AddRange(CharButtons);

		// index must lie within CharButtons or the list indexer throws.
		GameObject selected = listOfButtons[index];

		//UPDATE HIGHLIGHTS		
		int _idx = 0;
		foreach(GameObject go in listOfButtons)
		{
			if(go == selected)
			{
				go.GetComponent<Image>().sprite = _selectSprite;
				// The selected portrait gets the select frame at full brightness; every other one
				// is dimmed to 64 of 255.
				GOMacros.SetColor(go.transform.Find("Image").gameObject, 255, 255, 255, 255);
			}else
			{
				go.GetComponent<Image>().sprite = _deselectSprite;
				GOMacros.SetColor(go.transform.Find("Image").gameObject, 64, 64, 64, 255);
			}
			_idx++;
		}

		selectItem(selected, index);
	}

	//DISPLAYS SELECTION
	private void updateDisplay()
	{
		if(_charDisplay == null)
			return;
		
		_charDisplay.GetComponent<Image>().sprite = _displays[_lastSelected];
		_charDisplay.GetComponent<Image>().SetNativeSize();
		
		// Available and neither locked nor ticketed gives _displayColor. Otherwise unlocked or
		// ticketed also gives _displayColor, and anything else is a black silhouette. Example:
		// locked, not unlocked, 0 tickets gives black.
		if(SaveManager.CharacterAvailable(_lastSelected) && !(GameManager.Instance.LockedAlienIndices().Contains(_lastSelected) || SaveManager.Instance.GetTicketsAlien(_lastSelected) > 0) )
		{
			_charDisplay.GetComponent<Image>().color = _displayColor;
		}else
		{
			if(SaveManager.Instance.GetUnitUnlocked(_lastSelected) || SaveManager.Instance.GetTicketsAlien(_lastSelected) > 0){
				_charDisplay.GetComponent<Image>().color = _displayColor;
			}else{
				_charDisplay.GetComponent<Image>().color = Color.black;
			}
		}
	}

	public void DoUpgrade()
	{
		IsUpgrades = true;
		IsInfo = false;

		// Refreshes the upgrade panel for the current choice before it slides in; both slides take
		// 0.2 s.
		_upgradeInfo.SendMessage("SetUpgrades", _lastSelected, SendMessageOptions.DontRequireReceiver);
		LeanTween.move(_charInfo.GetComponent<RectTransform>(), _charStartPos + new Vector3(960f, 0, 0), 0.2f);
		LeanTween.move(_upgradeInfo.GetComponent<RectTransform>(), _upgradeStartPos, 0.2f);

		//UPDATE COLORS
		_displayColor = Color.grey;
		// The sibling tint below runs only under the first condition used in updateDisplay.
		updateDisplayGlow();
		UISelector.Instance.SetNavRight(GameObject.Find("Canvas/Character Scroller/PlayButton"), GameObject.Find("Canvas/Upgrade Info/InfoButton"), true);
		UISelector.Instance.Select(GameObject.Find("Canvas/Upgrade Info/InfoButton"));
	}

	public void DoCharSelect()
	{
		IsUpgrades = false;
		IsInfo = true;

		_charInfo.SendMessage("SetInfo", _lastSelected, SendMessageOptions.DontRequireReceiver);
		LeanTween.move(_charInfo.GetComponent<RectTransform>(), _charStartPos, 0.2f);
		LeanTween.move(_upgradeInfo.GetComponent<RectTransform>(), _upgradeStartPos + new Vector3(960f, 0, 0), 0.2f);

		_displayColor = Color.white;
		updateDisplayGlow();
		UISelector.Instance.SetNavRight(GameObject.Find("Canvas/Character Scroller/PlayButton"), GameObject.Find("Canvas/Character Info/Image/UpgradesButton"), true);
		UISelector.Instance.Select(GameObject.Find("Canvas/Character Info/Image/UpgradesButton"));
	}

	private void updateDisplayGlow()
	{
		if(SaveManager.CharacterAvailable(_lastSelected) && !(GameManager.Instance.LockedAlienIndices().Contains(_lastSelected) || SaveManager.Instance.GetTicketsAlien(_lastSelected) > 0) ){
			// Pod, Glow and Character Display must be siblings of this scroller;
			// setRecursive(false) tints only each named object.
			LeanTween.color(gameObject.transform.parent.Find("Pod").GetComponent<RectTransform>(), _displayColor, 0.2f).setRecursive(false);
			LeanTween.color(gameObject.transform.parent.Find("Glow").GetComponent<RectTransform>(), _displayColor, 0.2f).setRecursive(false);
			LeanTween.color(gameObject.transform.parent.Find("Character Display").GetComponent<RectTransform>(), _displayColor, 0.2f).setRecursive(false);
		}
	}

	void OnDestroy ()
	{
		// Saves this instance's choice for the next one to restore in Start.
		LastSelectedChar = _lastSelected;
		LastListedChar = _lastListed;
	}

	/// <summary>
	/// Call after unlock or ticket changes: initIcons clears its own earlier tickets and "?" marks
	/// before rebuilding.
	/// </summary>
	public void UpdateLocked()
	{
		updateDisplay();
		initIcons();
	}

	private bool checkFirstUpgrade(){
		bool _first = SaveManager.Instance.FirstUpgrade;

		// Shown once: at 100 coins or more the popup appears, the upgrades button gets a notice
		// icon and the flag is saved as true.
		if(_first == false && SaveManager.Instance.GetCoins() >= 100){
			GameObject popup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, default(Quaternion));
			popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
			popup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("tutorial_upgrade"), LocalizableText.getLocalTextAt("tutorial_upgrade_mes"));
			popup.GetComponent <PopupConfirmHandler>().SetCallBacks (null, null);
			GameObject.Find("UpgradesButton").GetComponent<NotifIconHandler>().AddIcon();
			SaveManager.Instance.FirstUpgrade = true;
			FeedbackManager.Instance.NotifWarning();
		}

		return _first;
	}

	private bool checkFirstCharacter(){
		bool _first = SaveManager.Instance.FirstCharacter;

		// This check is strict: exactly 500 coins does not show the unlock tutorial.
		if(_first == false && SaveManager.Instance.GetCoins() > 500){
			GameObject popup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, default(Quaternion));
			popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
			popup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("tutorial_unlock"), LocalizableText.getLocalTextAt("tutorial_unlock_mes"));
			popup.GetComponent <PopupConfirmHandler>().SetCallBacks (null, null);
			SaveManager.Instance.FirstCharacter = true;
			FeedbackManager.Instance.NotifWarning();
		}

		return _first;
	}
}
