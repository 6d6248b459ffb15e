/*
 * Drives the character info and upgrade panels of the character scroller. SetInfo fills one
 * character's name, description and select/unlock/upgrade buttons. SetUpgrades fills the upgrade
 * rows with icons, level bars and buy buttons. Both read ownership from SaveManager (available,
 * unlocked, or holding alien tickets) and then rewire gamepad navigation through UISelector.
 * _currentIndex, set by SetInfo and SetUpgrades, is the character that ResetUpgrades,
 * DoUpgradeUnitSlot, DoUnlockWithConfirm and doBuyUnitUnlock act on, so one of the setters must
 * run first; purchases spend coins through SaveManager and then redraw through the setters.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class CharInfoHandler : MonoBehaviour
{
	/// <summary>
	/// Character the action methods operate on. It stays 0 until SetInfo shows an accessible
	/// character or SetUpgrades gets past its lock check.
	/// </summary>
	private int _currentIndex;
	private CharacterScrollerHandler _charScroll;
	/// <summary>
	/// Finds the scroller by its absolute hierarchy path. SetInfo and SetUpgrades read its
	/// IsUpgrades/IsInfo flags, and SetUpgrades calls DoCharSelect on it.
	/// </summary>
	private void Awake()
	{
		_charScroll = GameObject.Find("Canvas/Character Scroller/Scroll View").GetComponent<CharacterScrollerHandler>();
	}
	
	// Use this for initialization
	private void Start ()
	{
		// Passes 0 to UpdateCoins, the same call a purchase makes with the negative price, so the
		// coin display is touched once at scene start with a zero amount.
		Camera.main.GetComponent<UISceneHandler>().UpdateCoins(0);
	}
	
	// Update is called once per frame
	private void Update () {
		
	}

	public void SetInfo(int index)
	{
		// Does nothing unless this object has both NameBg and Description children, so the
		// component is inert on panels built without them.
		if (gameObject.transform.Find("NameBg") && gameObject.transform.Find("Description"))
		{
			var name = gameObject.transform.Find("NameBg/Name").GetComponent<Text>();
			var desc = gameObject.transform.Find("Description").gameObject.GetComponent<Text>();

			var upgradeButton = GameObject.Find("Canvas/Character Info/Image/UpgradesButton").gameObject;
			var infoButton = GameObject.Find("Canvas/Upgrade Info/InfoButton").gameObject;
			var selectButton = GameObject.Find("Canvas/Character Scroller/PlayButton").gameObject;
			var unlockButton = GameObject.Find("Canvas/Character Info/Image/UnlockButton").gameObject;
			var soon = GameObject.Find("Canvas/Character Info/Image/Soon");
			var coinButton = GameObject.Find("Canvas/UICoins/BuyCoins");
			
			// && binds tighter than ||, so the character is shown when it is in range and
			// available, or when it is unlocked, or when it holds alien tickets; any other case
			// falls to the ??? branch below.
			if (index < SaveManager.Instance.CharData.Count && SaveManager.CharacterAvailable(index)  || (SaveManager.Instance.GetUnitUnlocked(index) || SaveManager.Instance.GetTicketsAlien(index) > 0))
			{
				var charData = SaveManager.Instance.CharData[index];
				var unlockPrice = SaveManager.Instance.GetAlienPrice();
				
				name.text = charData.name;
				desc.text = charData.description;
				desc.resizeTextForBestFit = true;
				desc.resizeTextMinSize = 14;
				desc.resizeTextMaxSize = 24;
				// Counts as owned when it is unlocked and available, or holds tickets; a character
				// that is unlocked but unavailable takes the locked branch.
				if ((SaveManager.Instance.GetUnitUnlocked(index) && SaveManager.CharacterAvailable(index)) || SaveManager.Instance.GetTicketsAlien(index) > 0)
				{
					upgradeButton.SetActive(true);
					selectButton.GetComponent<Button>().interactable = true;
					selectButton.GetComponent<Image>().color = Color.white;
					unlockButton.SetActive(false);
					if (soon)
					{
						soon.SetActive(false);
					}
					// Select's right neighbour depends on the open side panel: the info button
					// while the upgrades panel shows, the upgrades button while the info panel
					// shows.
					if (_charScroll.IsUpgrades)
					{
						UISelector.Instance.SetNavRight(selectButton, infoButton, true);
						UISelector.Instance.SetNavDown(coinButton, infoButton, false);
					}
					else if (_charScroll.IsInfo)
					{
						UISelector.Instance.SetNavRight(selectButton, upgradeButton, true);
						UISelector.Instance.SetNavDown(coinButton, upgradeButton, false);
					}
				}
				else
				{
					upgradeButton.SetActive(false);
					selectButton.GetComponent<Button>().interactable = false;
					selectButton.GetComponent<Image>().color = Color.gray;
					// A locked but available character gets a priced unlock button; an unavailable
					// one gets the Soon marker instead.
					if (SaveManager.CharacterAvailable(index))
					{
						unlockButton.SetActive(true);
						if (soon)
						{
							soon.SetActive(false);
						}
						UISelector.Instance.SetNavRight(selectButton, unlockButton, true);
						UISelector.Instance.SetNavDown(coinButton, unlockButton, false);
						// The hint appends the raw index to the localized text, e.g. index 3 shows
						// char_complete's text followed by 3. An index above the sector count gets
						// an empty hint.
						if (index <= SagaMapManager.Instance.Sectors.Count)
						{
							unlockButton.transform.Find("Sector").GetComponent<Text>().text = LocalizableText.getLocalTextAt("char_complete") + index;
						}
						else
						{
							unlockButton.transform.Find("Sector").GetComponent<Text>().text = "";
						}
						unlockButton.transform.Find("Price").GetComponent<Text>().text = unlockPrice + "";
						// Shows the notification icon only when the alien price equals 500 and the
						// balance covers it. Both branches remove the icon first, so each call
						// starts with no icon.
						if (SaveManager.Instance.GetAlienPrice() == 500 && SaveManager.Instance.GetAlienPrice() <= SaveManager.Instance.GetCoins())
						{
							GameObject.Find("UnlockButton").GetComponent<NotifIconHandler>().RemoveIcon();
							GameObject.Find("UnlockButton").GetComponent<NotifIconHandler>().AddIcon();
						}
						else
						{
							GameObject.Find("UnlockButton").GetComponent<NotifIconHandler>().RemoveIcon();
						}
					}
					else
					{
						unlockButton.SetActive(false);
						if (soon)
						{
							soon.SetActive(true);
						}
					}
				}
				// Set only for characters that passed the check above; a hidden character leaves
				// the previous index in place.
				_currentIndex = index;
			}
			else
			{
				name.text = "???";
				desc.text = LocalizableText.getLocalTextAt("char_classified");

				upgradeButton.SetActive(false);
				selectButton.GetComponent<Button>().interactable = false;
				selectButton.GetComponent<Image>().color = Color.gray;

				unlockButton.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Clears upgrade slots 0 through 6 and re-locks the current character, then redraws. Because
	/// the unit is now locked, SetUpgrades sends the player back to character select unless the
	/// unit holds alien tickets.
	/// </summary>
	public void ResetUpgrades()
	{
		SaveManager.Instance.ResetUpgradeForUnit(_currentIndex, 0);
		SaveManager.Instance.ResetUpgradeForUnit(_currentIndex, 1);
		SaveManager.Instance.ResetUpgradeForUnit(_currentIndex, 2);
		SaveManager.Instance.ResetUpgradeForUnit(_currentIndex, 3);
		SaveManager.Instance.ResetUpgradeForUnit(_currentIndex, 4);
		SaveManager.Instance.ResetUpgradeForUnit(_currentIndex, 5);
		SaveManager.Instance.ResetUpgradeForUnit(_currentIndex, 6);
		SaveManager.Instance.SetUnitUnlocked(_currentIndex, false);
		SetUpgrades(_currentIndex);

		// In web demo mode the coin balance is adjusted by -999999 and then by +2000, and the
		// character is unlocked again.
		if (SaveManager.WebDemoMode)
		{
			SaveManager.Instance.AddCoins(-999999);
			SaveManager.Instance.AddCoins(2000);
			SaveManager.Instance.SetUnitUnlocked(_currentIndex, true);
		}
		
		// Has the scroller refresh its lock display after the unlock flag changed.
		GameObject.Find("Canvas").transform.Find("Character Scroller/Scroll View").gameObject.GetComponent<CharacterScrollerHandler>().UpdateLocked();
	}

	/// <summary>
	/// Price of the next level of a non-unique upgrade, indexed by the level already owned: owning
	/// 0 levels costs 100, owning 2 costs 700, owning 4 costs 2500. Callers reach it only with
	/// levels 0 to 4, because level 5 is handled as maxed before any call.
	/// </summary>
	private int getUpgradePrice(int level)
	{
		var multiplicators = new int[5];
		multiplicators[0] = 100;
		multiplicators[1] = 300;
		multiplicators[2] = 700;		
		multiplicators[3] = 1500;
		multiplicators[4] = 2500;
		
		return multiplicators[level];
	}

	/// <summary>
	/// Redraws the upgrade list for a character and makes that character current. A character that
	/// is not both available and unlocked, and has no alien tickets, is sent back to character
	/// select instead, with select's navigation pointed at the unlock button.
	/// </summary>
	public void SetUpgrades(int index)
	{
		var selectButton = GameObject.Find("Canvas/Character Scroller/PlayButton").gameObject;
		var infoButton = GameObject.Find("Canvas/Upgrade Info/InfoButton").gameObject;
		var upgradeButton = GameObject.Find("Canvas/Character Info/Image/UpgradesButton").gameObject;
		var unlockButton = GameObject.Find("Canvas/Character Info/Image/UnlockButton").gameObject;
		var coinButton = GameObject.Find("Canvas/UICoins/BuyCoins");

		if (!SaveManager.CharacterAvailable(index) || !SaveManager.Instance.GetUnitUnlocked(index))
		{
			if (SaveManager.Instance.GetTicketsAlien(index) <= 0)
			{
				_charScroll.DoCharSelect();
				UISelector.Instance.SetNavRight(selectButton, unlockButton, true);
				UISelector.Instance.SetNavDown(coinButton, unlockButton, true);
				return;
			}
		}
		
		// Stops here when this object has no Scroll View child, leaving _currentIndex unchanged.
		if (gameObject.transform.Find("Scroll View") == null)
		{
			return;
		}
		// The comparison runs before _currentIndex is reassigned below. The list snaps to its
		// first row only when switching characters, not when redrawing after a purchase.
		if (_currentIndex != index)
		{
			gameObject.transform.Find("Scroll View").gameObject.GetComponent<ScrollFilmLayer>().SnapToIndex(0);
		}
		_currentIndex = index;
		var charData = SaveManager.Instance.CharData[_currentIndex];
		
		if (SaveManager.CharacterAvailable(_currentIndex) || SaveManager.Instance.GetUnitUnlocked(_currentIndex) || SaveManager.Instance.GetTicketsAlien(_currentIndex) > 0)
		{
			foreach (var upgradeData in charData.upgrades)
			{
				// Each upgrade fills the row named Upgrade plus its index, e.g. index 2 fills
				// Content/Upgrade2.
				var child = gameObject.transform.Find("Scroll View/Viewport/Content/Upgrade" + upgradeData.index).gameObject;
				child.transform.Find("Name").gameObject.GetComponent<Text>().text = upgradeData.name;
				child.transform.Find("Description").gameObject.GetComponent<Text>().text = upgradeData.description;
				child.transform.Find("Image").gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>(upgradeData.icon);
				child.transform.Find("Image").gameObject.GetComponent<Image>().SetNativeSize();

				var level = SaveManager.Instance.GetUpgradeForUnit(_currentIndex, upgradeData.index);
				// Stored levels above 5 are drawn as 5, the length of the bar.
				level = Mathf.Min(level, 5);

				if (upgradeData.unique)
				{
					child.transform.Find("Levels/Unique").gameObject.SetActive(true);
					child.transform.Find("Levels/Image").gameObject.SetActive(false);
				}
				else
				{
					child.transform.Find("Levels/Image").gameObject.SetActive(true);
					
					child.transform.Find("Levels/Image/1").gameObject.SetActive(true);
					child.transform.Find("Levels/Image/2").gameObject.SetActive(true);
					child.transform.Find("Levels/Image/3").gameObject.SetActive(true);
					child.transform.Find("Levels/Image/4").gameObject.SetActive(true);
					child.transform.Find("Levels/Image/5").gameObject.SetActive(true);

					// Bars 1 to level get the filled sprite and bars level+1 to 5 the empty one;
					// level 3 fills bars 1–3 and empties bars 4–5.
					for (var i = 1; i < level + 1; i++)
					{
						child.transform.Find("Levels/Image").Find(i + "").gameObject.GetComponent<Image>().sprite =
							Resources.Load<Sprite>("UI/Version6/ui_progress_bar");
					}

					for (var i = level + 1; i < 6; i++)
					{
						child.transform.Find("Levels/Image").Find(i + "").gameObject.GetComponent<Image>().sprite =
							Resources.Load<Sprite>("UI/Version6/ui_progress_bar_empty");
					}
					
					child.transform.Find("Levels/Unique").gameObject.SetActive(false);
				}
		
				var buyPrice = upgradeData.price;
				var buyButton = child.transform.Find("BuyUpgrade").gameObject;
				
				if (SaveManager.Instance.GetUnitUnlocked(_currentIndex) || SaveManager.Instance.GetTicketsAlien(_currentIndex) > 0)
				{
					// Writes the listed price first; for non-unique upgrades it is replaced below
					// by the tiered price, so upgradeData.price only stays visible on unique ones.
					buyButton.transform.Find("Text").gameObject.GetComponent<Text>().text = buyPrice.ToString();

					// A unique upgrade is maxed after one purchase and the others after five. A
					// maxed row shows the localized max label and the max sprite instead of a
					// price.
					if (upgradeData.unique && level > 0 ||
					    !upgradeData.unique && level > 4)
					{
						buyButton.transform.Find("Max").gameObject.GetComponent<Text>().text = LocalizableText.getLocalTextAt("char_max");
						buyButton.SetActive(true);
						buyButton.SetColor(255, 255, 255, 255);
						buyButton.transform.Find("Max").gameObject.SetActive(true);
						buyButton.transform.Find("Text").gameObject.SetActive(false);
						buyButton.transform.Find("Image").gameObject.SetActive(false);	
						buyButton.GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite("UI/Version6/btn_upgrade_max");
					}
					else
					{
						buyButton.SetActive(true);
						buyButton.SetColor(255, 255, 255, 255);
						buyButton.transform.Find("Max").gameObject.SetActive(false);
						buyButton.transform.Find("Text").gameObject.SetActive(true);
						buyButton.transform.Find("Image").gameObject.SetActive(true);
						buyButton.GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite("UI/Version6/btn_upgrade");
						
						if (!upgradeData.unique)
						{
							buyButton.transform.Find("Text").gameObject.GetComponent<Text>().text = getUpgradePrice(level).ToString();
						}
					}
				}
				else
				{
					buyButton.transform.Find("Max").gameObject.GetComponent<Text>().text = LocalizableText.getLocalTextAt("char_unlock");
					buyButton.SetActive(true);
					buyButton.SetColor(255, 255, 255, 255);
					buyButton.transform.Find("Max").gameObject.SetActive(true);
					buyButton.transform.Find("Text").gameObject.SetActive(false);
					buyButton.transform.Find("Image").gameObject.SetActive(false);
				}
			}
		}
		else
		{
			foreach (var upgradeData in charData.upgrades)
			{
				var child = gameObject.transform.Find("Scroll View/Viewport/Content/Upgrade" + upgradeData.index).gameObject;
				child.transform.Find("Name").gameObject.GetComponent<Text>().text = "???";
				child.transform.Find("Description").gameObject.GetComponent<Text>().text = LocalizableText.getLocalTextAt("char_classified");
				child.transform.Find("Image").gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Version6/img_help");
				child.transform.Find("Image").gameObject.GetComponent<Image>().SetNativeSize();

				var level = SaveManager.Instance.GetUpgradeForUnit(_currentIndex, upgradeData.index);
				level = Mathf.Min(level, 5);

				child.transform.Find("Levels/Unique").gameObject.SetActive(false);
				child.transform.Find("Levels/Image").gameObject.SetActive(false);
				
				child.transform.Find("BuyUpgrade").gameObject.SetActive(false);
			}
		}

		// In the upgrades view, moving down from the coin button lands on Upgrade6's buy button.
		if (_charScroll.IsUpgrades)
		{
			UISelector.Instance.SetNavRight(selectButton, infoButton, true);
			UISelector.Instance.SetNavDown(coinButton, GameObject.Find("Canvas/Upgrade Info/Scroll View/Viewport/Content/Upgrade6/BuyUpgrade"), false);
		}
		else if (_charScroll.IsInfo)
		{
			UISelector.Instance.SetNavRight(selectButton, upgradeButton, true);
			UISelector.Instance.SetNavDown(coinButton, upgradeButton, false);
		}
	}

	/// <summary>
	/// index is an upgrade slot, used both for the saved level and as the position in the
	/// character's upgrades list. A locked character opens the unlock confirmation instead, and a
	/// maxed upgrade is ignored.
	/// </summary>
	public void DoUpgradeUnitSlot(int index)
	{
		if (!SaveManager.Instance.GetUnitUnlocked(_currentIndex))
		{
			DoUnlockWithConfirm();
			return;
		}
		
		var currentLevelIndex = SaveManager.Instance.GetUpgradeForUnit(_currentIndex, index);
		var coins = SaveManager.Instance.GetCoins();
		var charData = SaveManager.Instance.CharData[_currentIndex];
		var upgradeData = SaveManager.Instance.CharData[_currentIndex].upgrades[index];
		
		if (upgradeData.unique && currentLevelIndex > 0 ||
			!upgradeData.unique && currentLevelIndex > 4)
		{
			return;
		}
		// A non-unique upgrade costs the tier price for its owned level, e.g. 300 at level 1; a
		// unique one costs its own listed price.
		var buyPrice = getUpgradePrice(currentLevelIndex);
		if(upgradeData.unique)
		{
			buyPrice = upgradeData.price;
		}
		// The level is saved before the coins are deducted. Analytics gets the new level (old + 1)
		// and the price, and then the list is redrawn. With too few coins the coin shop opens
		// instead.
		if (coins >= buyPrice)
		{
			
			SaveManager.Instance.AddUpgradeForUnit(_currentIndex, index);
			SaveManager.Instance.AddCoins(-buyPrice);
			AnalyticsManager.Instance.LogAlienBuy(charData.name, false, upgradeData.name, currentLevelIndex + 1, buyPrice);
			Camera.main.GetComponent<UISceneHandler>().UpdateCoins(-buyPrice);
			SetUpgrades(_currentIndex);
		}
		else
		{
			GameObject.Find("Main Camera").GetComponent<UISceneHandler>().BuyCoins();
		}
	}

	/// <summary>
	/// Opens a confirm popup quoting the current alien price: confirming calls doBuyUnitUnlock, and
	/// cancelling has no callback. Parenting with worldPositionStays false keeps the popup's own
	/// layout under CanvasTransition.
	/// </summary>
	public void DoUnlockWithConfirm()
	{
		var charData = SaveManager.Instance.CharData[_currentIndex];
		var unlockPrice = SaveManager.Instance.GetAlienPrice();
		
		var confirmPopup = (GameObject) Instantiate(AssetManager.Instance.Load("UI/Popup/PopupConfirm"), Vector3.zero, new Quaternion());
		confirmPopup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
		confirmPopup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("confirm_alienbuy_title"), LocalizableText.getLocalTextAt("confirm_alienbuy_mes1") + unlockPrice + LocalizableText.getLocalTextAt("confirm_alienbuy_mes2"));
		confirmPopup.GetComponent<PopupConfirmHandler>().SetCallBacks(doBuyUnitUnlock, null);
		
		FeedbackManager.Instance.NotifWarning();
	}
	
	/// <summary>
	/// Popup callback. Coins are checked at confirmation time, not when the popup opened. The price
	/// is read before BuyAlienUnlock, so analytics logs the price paid; the info panel, the upgrade
	/// list and the scroller's lock state are then refreshed.
	/// </summary>
	public void doBuyUnitUnlock()
	{
		Debug.Log("UNLOCKING " + _currentIndex);
		
		var coins = SaveManager.Instance.GetCoins();
		var charData = SaveManager.Instance.CharData[_currentIndex];
		var unlockPrice = SaveManager.Instance.GetAlienPrice();
		
		if (coins >= unlockPrice)
		{
			AnalyticsManager.Instance.LogAlienBuy(charData.name, true, "Unlock", 1, unlockPrice);
			SaveManager.Instance.BuyAlienUnlock();
			SaveManager.Instance.SetUnitUnlocked(_currentIndex, true);
			SetInfo(_currentIndex);
			SetUpgrades(_currentIndex);
			
			GameObject.Find("Canvas").transform.Find("Character Scroller/Scroll View").gameObject.GetComponent<CharacterScrollerHandler>().UpdateLocked();
		}
		else
		{
			GameObject.Find("Main Camera").GetComponent<UISceneHandler>().BuyCoins();
		}
	}
	
	/// <summary>
	/// Scrolls the upgrade list back to its first row; this needs a Scroll View child.
	/// </summary>
	public void DoSnapFirst()
	{
		gameObject.transform.Find("Scroll View").gameObject.GetComponent<ScrollFilmLayer>().SnapToIndex(0);
	}
}
