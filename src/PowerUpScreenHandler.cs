/*
 * Offers the player a pick of three upgrades in a paused popup: rescuing one of fourteen
 * characters as an ally, or raising one of nine stats. OnEnable caches the shared popup canvas and
 * wires gamepad navigation around the cancel or ad button, so it must have run before ShowPopUp
 * uses those cached objects. ShowPopUp stores the owner, rebuilds the option table, rolls three
 * distinct eligible entries, binds each button to selectPower and then ClosePopUp, and pauses game
 * time. selectPower applies the chosen effect once per opening. ClosePopUp shrinks the popup,
 * resumes time and, for an ending popup, ends the scene.
 */
using System.Collections.Generic;
using Reign.Core.EntityFactory;
using UnityEngine;
using UnityEngine.UI;


public class PowerUpScreenHandler : MonoBehaviour
{
	GamePauseHandler _pauseHandler;
    /// <summary>
    /// Root "Popup" object under CanvasTransition that holds every popup panel; this class only
    /// shows its PowerUpPopup child.
    /// </summary>
    GameObject _selectScreen;
    /// <summary>
    /// Player object the popup was opened for; rescued allies join its clones and stat upgrades
    /// change its own components.
    /// </summary>
    GameObject _owner;
	/// <summary>
	/// Set from ShowPopUp's endScene argument; when true, ClosePopUp calls OnSceneEnd once the
	/// shrink animation finishes.
	/// </summary>
	bool _isEnding;

    /// <summary>
    /// Each value is the last list position in _rescuePowers for its group, so displayOptions and
    /// selectPower classify a position with a chain of &lt;= tests. Aliens is 13 because positions
    /// 0 to 13 are characters; each stat then takes two positions, so Health covers 14 and 15,
    /// Shield 16 and 17, and so on up to Speed at 30 and 31.
    /// </summary>
    private enum RescIndex
	{
		Aliens = 13,
		Health = 15,
		Shield = 17,
		Damage = 19,
		Magnet = 21,
		Jump = 23,
		Range = 25,
		Cooldown = 27,
		Burst = 29,
		Speed = 31
	};
	
    /// <summary>
    /// One entry of the option table: a display name (a character name or a localized stat label)
    /// and a Resources sprite path. Lookups elsewhere use the entry's list position, not the index
    /// field.
    /// </summary>
    private struct RescuePower
	{
		public int index;
		public string name;
		public string icon;
		
        public RescuePower(int i, string n, string s)
		{
            this.index = i;
            this.name = n;
            this.icon = s;
        }
    };

    /// <summary>
    /// Rebuilt on every roll; its length, 32, is the upper bound for the random draws.
    /// </summary>
    List <RescuePower> _rescuePowers;

    void Awake()
	{
	}

	
	// Use this for initialization
	void Start() {}

    /// <summary>
    /// Runs each time the component is enabled and caches the pause handler and popup root that
    /// ShowPopUp, rollChoices and ClosePopUp rely on.
    /// </summary>
    void OnEnable()
	{
        _pauseHandler = GameObject.Find("CanvasUI").GetComponent<GamePauseHandler>();
        _selectScreen = GameObject.Find("CanvasTransition").transform.Find("Popup").gameObject;

		var _popup = _selectScreen.transform.Find("PowerUpPopup")?.gameObject;

		var _selection1 = _popup.transform.Find("Selection1")?.gameObject;
		var _selection2 = _popup.transform.Find("Selection2")?.gameObject;
		var _selection3 = _popup.transform.Find("Selection3")?.gameObject;
		var _selectioncancel = _popup.transform.Find("SelectionCancel")?.gameObject;
		var _selectionad = _popup.transform.Find("SurvivalAds")?.gameObject;
		
		// Survival mode shows the ad button in place of the cancel button; whichever is shown is
		// linked to all three selections by the navigation calls, so a gamepad can reach it.
		if (GameManager.Instance.Mode == GameMode.SURVIVAL)
		{
			_selectioncancel?.SetActive(false);
			_selectionad?.SetActive(true);
			UISelector.Instance.SetNavUp(_selectionad, _selection2, true);
			UISelector.Instance.SetNavLeft(_selectionad, _selection1, false);
			UISelector.Instance.SetNavRight(_selectionad, _selection3, false);
			
			UISelector.Instance.SetNavDown(_selection1, _selectionad, false);
			UISelector.Instance.SetNavDown(_selection3, _selectionad, false);
		}
		else
		{
			_selectioncancel?.SetActive(true);
			_selectionad?.SetActive(false);
			UISelector.Instance.SetNavUp(_selectioncancel, _selection2, true);
			UISelector.Instance.SetNavLeft(_selectioncancel, _selection1, false);
			UISelector.Instance.SetNavRight(_selectioncancel, _selection3, false);
			
			UISelector.Instance.SetNavDown(_selection1, _selectioncancel, false);
			UISelector.Instance.SetNavDown(_selection3, _selectioncancel, false);
		}
	}

	// Update is called once per frame
	void Update() {}

    void updateList()
	{
    }

    /// <summary>
    /// Shows only the power-up panel among the shared popup's children, then rolls and binds the
    /// options; the panels must exist, since the Find results are used without checks.
    /// </summary>
    private void initPowers()
	{
        _selectScreen.transform.Find("PowerUpPopup").gameObject.SetActive(true);
        _selectScreen.transform.Find("PausePopup").gameObject.SetActive(false);
        _selectScreen.transform.Find("GameOverPopup").gameObject.SetActive(false);
        _selectScreen.transform.Find("PostStoryPopup").gameObject.SetActive(false);
        _selectScreen.transform.Find("PreAchievements").gameObject.SetActive(false);
        
        rollChoices();
    }

    private void rollChoices()
	{
        int min = 0;
        int max;

        GameObject powerPopup = _selectScreen.transform.Find("PowerUpPopup").gameObject;

        // First Choice
        if (_rescuePowers != null)
		{
			_rescuePowers.Clear();
            _rescuePowers.TrimExcess();
        }
        // A fresh list each time, with the stat names localized at roll time, so a language change
        // shows up at the next opening.
        _rescuePowers = new List<RescuePower>();

        _rescuePowers.Add(new RescuePower(0, "Ehdi", "Sprites/Powerups/powerup_eddy"));
        _rescuePowers.Add(new RescuePower(1, "Raffa", "Sprites/Powerups/powerup_rifle"));
        _rescuePowers.Add(new RescuePower(2, "Queen Bey", "Sprites/Powerups/powerup_missile"));
        _rescuePowers.Add(new RescuePower(3, "Lucy", "Sprites/Powerups/powerup_tank"));
        _rescuePowers.Add(new RescuePower(4, "Matta", "Sprites/Powerups/powerup_sniper"));
        _rescuePowers.Add(new RescuePower(5, "Ballsy", "Sprites/Powerups/powerup_energy"));
		_rescuePowers.Add(new RescuePower(6, "Geist", "Sprites/Powerups/powerup_geist"));
		_rescuePowers.Add(new RescuePower(7, "Cov", "Sprites/Powerups/powerup_cov"));
        _rescuePowers.Add(new RescuePower(8, "Spice", "Sprites/Powerups/powerup_fire"));
        _rescuePowers.Add(new RescuePower(9, "Boomer", "Sprites/Powerups/powerup_bomber"));
        _rescuePowers.Add(new RescuePower(10, "Buzz", "Sprites/Powerups/powerup_buzz"));
        _rescuePowers.Add(new RescuePower(11, "Raz", "Sprites/Powerups/powerup_razor"));
        _rescuePowers.Add(new RescuePower(12, "Goblyn", "Sprites/Powerups/powerup_goblyn"));
        _rescuePowers.Add(new RescuePower(13, "Nort", "Sprites/Powerups/powerup_tron"));
        // Each stat is added twice and each character once, so before rejection a stat is twice as
        // likely to be drawn: each stat holds 2 of the 32 slots, each character 1 of 32. Both
        // copies share a name, and that name is what the duplicate checks below compare.
        _rescuePowers.Add(new RescuePower((int)RescIndex.Health, LocalizableText.getLocalTextAt("power_health"), "Sprites/Powerups/asset_up_health"));
        _rescuePowers.Add(new RescuePower((int)RescIndex.Health, LocalizableText.getLocalTextAt("power_health"), "Sprites/Powerups/asset_up_health"));
        _rescuePowers.Add(new RescuePower((int)RescIndex.Shield, LocalizableText.getLocalTextAt("power_shield"), "Sprites/Powerups/asset_up_shield"));
        _rescuePowers.Add(new RescuePower((int)RescIndex.Shield, LocalizableText.getLocalTextAt("power_shield"), "Sprites/Powerups/asset_up_shield"));
        _rescuePowers.Add(new RescuePower((int)RescIndex.Damage, LocalizableText.getLocalTextAt("power_damage"), "Sprites/Powerups/asset_up_damage"));
        _rescuePowers.Add(new RescuePower((int)RescIndex.Damage, LocalizableText.getLocalTextAt("power_damage"), "Sprites/Powerups/asset_up_damage"));
        _rescuePowers.Add(new RescuePower((int)RescIndex.Magnet, LocalizableText.getLocalTextAt("power_coins"), "Sprites/Powerups/asset_magnet"));
        _rescuePowers.Add(new RescuePower((int)RescIndex.Magnet, LocalizableText.getLocalTextAt("power_coins"), "Sprites/Powerups/asset_magnet"));
        _rescuePowers.Add(new RescuePower((int)RescIndex.Jump, LocalizableText.getLocalTextAt("power_jump"), "Sprites/Powerups/asset_up_jump"));
        _rescuePowers.Add(new RescuePower((int)RescIndex.Jump, LocalizableText.getLocalTextAt("power_jump"), "Sprites/Powerups/asset_up_jump"));
        _rescuePowers.Add(new RescuePower((int)RescIndex.Range, LocalizableText.getLocalTextAt("power_range"), "Sprites/Powerups/asset_up_range"));
        _rescuePowers.Add(new RescuePower((int)RescIndex.Range, LocalizableText.getLocalTextAt("power_range"), "Sprites/Powerups/asset_up_range"));
        _rescuePowers.Add(new RescuePower((int)RescIndex.Cooldown, LocalizableText.getLocalTextAt("power_aspeed"), "Sprites/Powerups/asset_cooldown"));
        _rescuePowers.Add(new RescuePower((int)RescIndex.Cooldown, LocalizableText.getLocalTextAt("power_aspeed"), "Sprites/Powerups/asset_cooldown"));
        _rescuePowers.Add(new RescuePower((int)RescIndex.Burst, LocalizableText.getLocalTextAt("power_projectiles"), "Sprites/Powerups/asset_up_bullet"));
        _rescuePowers.Add(new RescuePower((int)RescIndex.Burst, LocalizableText.getLocalTextAt("power_projectiles"), "Sprites/Powerups/asset_up_bullet"));
		_rescuePowers.Add(new RescuePower((int)RescIndex.Speed, LocalizableText.getLocalTextAt("power_bspeed"), "Sprites/Powerups/asset_up_speed"));
        _rescuePowers.Add(new RescuePower((int)RescIndex.Speed, LocalizableText.getLocalTextAt("power_bspeed"), "Sprites/Powerups/asset_up_speed"));

        min = 0;
        // Example: 14 characters plus 9 stats times 2 gives 32, and Random.Range with int bounds
        // draws 0 to 31 inclusive.
        max = _rescuePowers.Count;
        int choice_1 = Random.Range(min, max);
        // An index is redrawn if it is at or below RescIndex.Aliens and that character is unavailable,
        // or if it is already in AlienIndices or LockedAlienIndices. The loop only ends once an
        // eligible index comes up.
        while (!SaveManager.CharacterAvailable(choice_1) && choice_1 <= (int)RescIndex.Aliens
               || GameManager.Instance.AlienIndices().Contains(choice_1)
               || GameManager.Instance.LockedAlienIndices().Contains(choice_1))
		{
            choice_1 = Random.Range(min, max);
        }

        // Second Choice
        int choice_2 = Random.Range(min, max);
        // Names are compared rather than positions, so drawing 15 after 14 is rejected as a second
        // Health. The character names all differ, so the same test also blocks offering the same
        // rescue twice.
        while (_rescuePowers[choice_1].name == _rescuePowers[choice_2].name
               || (!SaveManager.CharacterAvailable(choice_2) && choice_2 <= (int)RescIndex.Aliens)
               || GameManager.Instance.AlienIndices().Contains(choice_2)
               || GameManager.Instance.LockedAlienIndices().Contains(choice_2))
		{
            choice_2 = Random.Range(min, max);
        }

        // Third Choice
        int choice_3 = Random.Range(min, max);
        // Same test as the second choice, now against both earlier picks, so the three offers all
        // differ.
        while (_rescuePowers[choice_1].name == _rescuePowers[choice_3].name
            || _rescuePowers[choice_2].name == _rescuePowers[choice_3].name
            || (!SaveManager.CharacterAvailable(choice_3) && choice_3 <= (int)RescIndex.Aliens)
            || GameManager.Instance.AlienIndices().Contains(choice_3)
            || GameManager.Instance.LockedAlienIndices().Contains(choice_3))
		{
            choice_3 = Random.Range(min, max);
        }

        // The tutorial replaces the rolled picks with the fixed character positions 1, 3 and 2,
        // which skips the availability checks above.
        if (GameManager.Instance.IsTutorial())
		{
            int availableChars = SaveManager.AvailalbleCharacters.Count;
            choice_1 = 1;
            choice_2 = 3;
            choice_3 = 2;
        }

        // Each selection slot fills its own children named "Image" and "Text".
        displayOptions(choice_1,
            powerPopup.transform.Find("Selection1").Find("Image").gameObject.GetComponent<Image>(),
            powerPopup.transform.Find("Selection1").Find("Text").gameObject.GetComponent<Text>());

        displayOptions(choice_2,
            powerPopup.transform.Find("Selection2").Find("Image").gameObject.GetComponent<Image>(),
            powerPopup.transform.Find("Selection2").Find("Text").gameObject.GetComponent<Text>());

        displayOptions(choice_3,
            powerPopup.transform.Find("Selection3").Find("Image").gameObject.GetComponent<Image>(),
            powerPopup.transform.Find("Selection3").Find("Text").gameObject.GetComponent<Text>());

        // The buttons are reused on every opening, so old listeners are removed first; otherwise
        // earlier closures would also fire and apply stale choices. selectPower is added before
        // ClosePopUp, so the effect is applied before the close runs.
        powerPopup.transform.Find("Selection1").gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
        powerPopup.transform.Find("Selection1").gameObject.GetComponent<Button>().onClick.AddListener(delegate ()
		{
            selectPower(choice_1);
        });

        // This close listener needs no removal of its own, because the RemoveAllListeners call
        // above clears both listeners on the next roll.
        powerPopup.transform.Find("Selection1").gameObject.GetComponent<Button>().onClick.AddListener(delegate ()
		{
            ClosePopUp();
        });

        powerPopup.transform.Find("Selection2").gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
        powerPopup.transform.Find("Selection2").gameObject.GetComponent<Button>().onClick.AddListener(delegate ()
		{

            selectPower(choice_2);
        });

        powerPopup.transform.Find("Selection2").gameObject.GetComponent<Button>().onClick.AddListener(delegate ()
		{

            ClosePopUp();
        });

        powerPopup.transform.Find("Selection3").gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
        powerPopup.transform.Find("Selection3").gameObject.GetComponent<Button>().onClick.AddListener(delegate ()
		{
            selectPower(choice_3);
        });

        powerPopup.transform.Find("Selection3").gameObject.GetComponent<Button>().onClick.AddListener(delegate ()
		{
            ClosePopUp();
        });
    }


    /// <summary>
    /// For a character position, shows the saved character name after the localized rescue prefix
    /// and the character's own sprite at native size, scaled to 0.68, and drops any Icon child left
    /// from an earlier stat display. For a stat position, shows a shared container sprite at scale
    /// 1, with a new centered Icon child that carries the stat's sprite and replaces any previous
    /// one.
    /// </summary>
    void displayOptions(int i, Image img, Text text)
	{
        Debug.Log("DISPLAY " + i);
        if (i <= (int)RescIndex.Aliens)
		{
            // The name comes from the saved character data while the sprite comes from the table
            // entry.
            SaveManager.CharacterData c = SaveManager.Instance.CharData[i];
            text.text = LocalizableText.getLocalTextAt("power_rescue") + c.name;
            img.sprite = AssetManager.Instance.LoadSprite(_rescuePowers[i].icon);
            img.SetNativeSize();
			img.gameObject.transform.localScale = new Vector3(0.68f, 0.68f, 1.0f);

			if (img.gameObject.transform.Find("Icon"))
				Destroy(img.gameObject.transform.Find("Icon").gameObject);
        }
        else if (i <= _rescuePowers.Count)
		{
            text.text = _rescuePowers[i].name;
            img.sprite = AssetManager.Instance.LoadSprite("Sprites/Powerups/asset_powerup_container");
            img.SetNativeSize();
			img.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			
			if (img.gameObject.transform.Find("Icon"))
				Destroy(img.gameObject.transform.Find("Icon").gameObject);

			GameObject iconObj = new GameObject();
			iconObj.name = "Icon";
			iconObj.transform.SetParent(img.gameObject.transform);
			iconObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			iconObj.transform.localPosition = Vector3.zero;
			Image iconImg = iconObj.AddComponent<Image>();
	        iconImg.sprite = AssetManager.Instance.LoadSprite(_rescuePowers[i].icon);
			iconImg.SetNativeSize();
        }
    }
    
    /// <summary>
    /// Guards selectPower, so only the first click after ShowPopUp applies an effect.
    /// </summary>
    bool _didTake = false;
    /// <summary>
    /// Camera orthographic size at the moment the popup opened; ClosePopUp zooms back to it.
    /// </summary>
    float _prevZoom;
    
    /// <summary>
    /// Opens the picker for newOwner. _didTake is reset so one new pick is accepted, the zoom is
    /// saved for ClosePopUp, and initPowers rolls and binds the options before the screen is shown.
    /// endScene hides the LoadingFade text and makes the close end the scene.
    /// </summary>
    public void ShowPopUp(GameObject newOwner, bool endScene = false)
	{
        _didTake = false;
        _prevZoom = GameObject.Find("Main Camera").GetComponent<Camera>().orthographicSize;
        _owner = newOwner;
        _isEnding = endScene;

        initPowers();
		
		if (_isEnding)
            GameObject.Find("CanvasTransition").transform.Find("LoadingFade").Find("Text").gameObject.SetActive(false);
		
		_pauseHandler.PauseGameTime(true);
		_selectScreen.SetActive(true);
		
		var popup = _selectScreen.transform.Find("PowerUpPopup")?.gameObject;
		// The panel starts at zero scale and grows to full size over 0.33 seconds.
		popup.SetScale(0, 0, 0);
		
		LeanTween.scale(popup, new Vector3(1.0f, 1.0f, 1.0f), 0.33f);

        _owner.GetComponent<CharControl>().ReleaseInput();

        // Focus starts on the first option for gamepad navigation, after the owner's input has
        // been released.
        UISelector.Instance.Select(_selectScreen.transform.Find("PowerUpPopup/Selection1").gameObject);

        FeedbackManager.Instance.NotifSuccess();
	}

    /// <summary>
    /// Applies the option at list position i. Positions 0 to 13 spawn an ally; higher positions go
    /// through the &lt;= chain on RescIndex. Example: i = 20 fails the Health test (15) and the
    /// Shield test (17) and passes Damage (19), so damage rises by 2.
    /// </summary>
    void selectPower(int i)
	{
        Debug.Log("SELECT OPTION " + i);
        if (_didTake)
            return;
        _didTake = true;
		
		if (i <= (int)RescIndex.Aliens)
        {
            // The new ally is placed in GameStage at the owner's position, gets player and touch
            // input turned off and CloneNumber 0, and is registered with the owner through
            // CloneAdd before its entity is reset.
            GameObject ally = GameManager.Instance.CreateAlien(i);
            GOMacros.SetVisible(ally, true);
            ally.SetActive(true);
            ally.transform.SetParent(GameObject.Find("GameStage").transform);
            ally.transform.position = _owner.transform.position;
            ally.GetComponent<CharControl>().ReceivePlayerInput = false;
            ally.GetComponent<PlayerControl>().TouchInput = false;
            ally.GetComponent<CharControl>().CloneNumber = 0;
            _owner.GetComponent<CharControl>().CloneAdd(ally);
            ally.GetComponent<Entity>().ResetEntity();

            AnalyticsService.Manager.LogPowerup("Rescue " + ally.name, (int)GameManager.Instance.Mode, GameManager.Instance.GetGameModeLevel());
            AnalyticsService.Manager.LogPowerupAlien(_rescuePowers[i].name, (int)GameManager.Instance.Mode, GameManager.Instance.GetGameModeLevel());
        }
        else if (i <= _rescuePowers.Count)
        {
            AnalyticsService.Manager.LogPowerup(_rescuePowers[i].name, (int)GameManager.Instance.Mode, GameManager.Instance.GetGameModeLevel());
            
            List<GameObject> lst = new List<GameObject>() { _owner };
            lst.AddRange(_owner.GetComponent<CharControl>().CloneList);

            BuffBase b;

			GameObject _live = _owner;
            // Each stat keeps one buff on the owner, keyed by its name. The first pick creates it
            // and applies it with -1, and later picks reuse it, so GenericBonus counts how many
            // times that stat was taken.
            b = _live.GetComponent<BuffList>().GetBuffWithGenericName(_rescuePowers[i].name);
            if (b == null)
			{
				b = new BuffBase();
                b.Apply(_live, _owner, -1);
				b.GenericName = _rescuePowers[i].name;
            }

            // Every branch raises GenericBonus and sets the text to the localized level label plus
            // the new count, with the stat's icon, so a second health pick shows level 2.
            if (i <= (int)RescIndex.Health)
			{
                // Adds 3 to max health and then resets the entity.
                _owner.GetComponent<Entity>().AddMaxHealth(3);
                _owner.GetComponent<Entity>().ResetEntity();

                b.GenericBonus++;
                b.DisplayText = LocalizableText.getLocalTextAt("game_lvl") + b.GenericBonus;
                b.DisplayIcon = (Sprite)AssetManager.Instance.Load(_rescuePowers[i].icon);
				
                Debug.Log("SELECT OPTION " + b.GenericName);
            }
            else if (i <= (int) RescIndex.Shield)
            {
                //1 shield up
                _owner.GetComponent<Entity>().AddMaxShield(3);
                _owner.GetComponent<Entity>().ResetEntity();
     
                b.GenericBonus++;
                b.DisplayText = LocalizableText.getLocalTextAt("game_lvl") + b.GenericBonus;
                b.DisplayIcon = (Sprite)AssetManager.Instance.Load(_rescuePowers[i].icon);
				
                Debug.Log("SELECT OPTION " + b.GenericName);
            }
            else if (i <= (int)RescIndex.Damage)
            {                
                // 2 damage up
                _owner.GetComponent<ShootBase>().Damage += 2;
                
                b.GenericBonus++;
                b.DisplayText = LocalizableText.getLocalTextAt("game_lvl") + b.GenericBonus;
                b.DisplayIcon = (Sprite)AssetManager.Instance.Load(_rescuePowers[i].icon);
				
                Debug.Log("SELECT OPTION " + b.GenericName);
            }
            else if (i <= (int)RescIndex.Magnet)
			{
                // 3 magnet up
                if (_owner.GetComponent<CoinMagnet>())
                    _owner.GetComponent<CoinMagnet>().Radius += 3.0f;
                else
                    _owner.AddComponent<CoinMagnet>();

                b.GenericBonus++;
                b.DisplayText = LocalizableText.getLocalTextAt("game_lvl") + b.GenericBonus;
                b.DisplayIcon = (Sprite)AssetManager.Instance.Load(_rescuePowers[i].icon);
				
                Debug.Log("SELECT OPTION " + b.GenericName);
            }
            else if (i <= (int)RescIndex.Jump)
			{
                // 4 jump up
                _owner.GetComponent<CharControl>().MaxJumps ++;
				
                b.GenericBonus++;
                b.DisplayText = LocalizableText.getLocalTextAt("game_lvl") + b.GenericBonus;
                b.DisplayIcon = (Sprite)AssetManager.Instance.Load(_rescuePowers[i].icon);
				
                Debug.Log("SELECT OPTION " + b.GenericName);
            }
            else if (i <= (int)RescIndex.Range)
			{
                // 5 range up
                _owner.GetComponent<ShootBase>().TargetRange += 1.0f;
				
                b.GenericBonus++;
                b.DisplayText = LocalizableText.getLocalTextAt("game_lvl") + b.GenericBonus;
                b.DisplayIcon = (Sprite)AssetManager.Instance.Load(_rescuePowers[i].icon);
				
                Debug.Log("SELECT OPTION " + b.GenericName);
            }
            else if (i <= (int)RescIndex.Cooldown)
			{
                // 6 cooldown up
                _owner.GetComponent<ShootBase>().Cooldown -= 0.08f;
				
                b.GenericBonus++;
                b.DisplayText = LocalizableText.getLocalTextAt("game_lvl") + b.GenericBonus;
                b.DisplayIcon = (Sprite)AssetManager.Instance.Load(_rescuePowers[i].icon);
				
                Debug.Log("SELECT OPTION " + b.GenericName);
            }
            else if (i <= (int)RescIndex.Burst)
			{
                // 7 burst up
                _owner.GetComponent<ShootBase>().Burst += 1;
				
                b.GenericBonus++;
                b.DisplayText = LocalizableText.getLocalTextAt("game_lvl") + b.GenericBonus;
                b.DisplayIcon = (Sprite)AssetManager.Instance.Load(_rescuePowers[i].icon);
				
                Debug.Log("SELECT OPTION " + b.GenericName);
            }
            else if (i <= (int)RescIndex.Speed)
			{
                // 8 speed up
                _owner.GetComponent<ShootBase>().BulletSpeed += 1.0f;
				
                b.GenericBonus++;
                b.DisplayText = LocalizableText.getLocalTextAt("game_lvl") + b.GenericBonus;
                b.DisplayIcon = (Sprite)AssetManager.Instance.Load(_rescuePowers[i].icon);
				
                Debug.Log("SELECT OPTION " + b.GenericName);
            }
        }
    }


    /// <summary>
    /// The shrink's completion callback resumes time, hides the popup root and ends the scene for
    /// an ending popup. The camera zoom back to the saved size and the rescue particle start at
    /// once, without waiting for the shrink.
    /// </summary>
    public void ClosePopUp()
	{
        LeanTween.scale(_selectScreen.transform.Find("PowerUpPopup").gameObject, new Vector3(0.0f, 0.0f, 0.0f), 0.15f).setOnComplete(() =>
		{
			_pauseHandler.PauseGameTime(false);
            _selectScreen.SetActive(false);

			if (_isEnding)
				GameManager.Instance.OnSceneEnd();
		});

        GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraTarget>().ZoomCamera(_prevZoom, 1.0f, _owner);

        // The particle spawns at the owner's position on the Obstacles sorting layer, and
        // ParticleAutoDestroy is attached after it starts playing.
        Object clone = Instantiate(Resources.Load("RescueParticle"), _owner.transform.position, new Quaternion());
        GameObject obj = clone as GameObject;
        ParticleSystem part = obj.GetComponent<ParticleSystem>();
        part.Play();
        part.GetComponent<Renderer>().sortingLayerName = "Obstacles";

        obj.AddComponent<ParticleAutoDestroy>();
    }

    /// <summary>
    /// Opens the popup, as a non-ending popup, for whatever object the main camera is following.
    /// </summary>
    public void CheatPopup()
    {
        ShowPopUp(GameObject.Find("Main Camera").GetComponent<CameraTarget>().TargetObject);
    }
}
