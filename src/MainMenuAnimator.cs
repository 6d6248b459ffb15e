/*
 * Animates the main menu in and picks at most one startup popup. Awake puts the characters, side
 * panes, title and glows into their hidden starting states, tweens them into place and checks the
 * daily resets. Start sets the mode to ENDLESS, shows the end-credits movie if flagged, and one
 * second later runs updateLogin. updateLogin refreshes the activities badge and walks a priority
 * chain in which each popup is tried only if none before it was shown.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuAnimator : MonoBehaviour 
{
	/// <summary>
	/// These flags are static, so they last across scene reloads for the whole run.
	/// </summary>
	private static bool DidRoulettePopup = false;
	private static bool DidAdsPopup = false;

	private bool _didPopup;
	private GameObject _internalAd;

	void Awake()
	{
	    // Running these in Awake applies the hidden starting states before the first frame is
	    // drawn.
	    moveChars();
	    movePanes();
	    buttonGlows();
        DailyManager.Instance.CheckDailyResets();
	}

	void Start () 
	{
		GameManager.Instance.Mode = GameMode.ENDLESS;

        if(SagaMapManager.Instance.TriggerPostCredits)
        {
            SagaMapManager.Instance.TriggerPostCredits = false;
            GameObject popup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupMovie/7_EndCreds"));
            // Reparenting keeps the world position, so the scale is reset to 1 afterwards.
            popup.transform.SetParent(GameObject.Find("Canvas").transform);
            GOMacros.SetScale(popup, 1, 1, 1);
        }

        LeanTween.delayedCall(gameObject, 1, () => 
            {
                updateLogin();   
            });
	}
	
	void Update () 
	{
	}

	private void buttonGlows()
	{
		List<GameObject> glowButtons = new List<GameObject>();

		glowButtons.Add(gameObject.transform.Find("Left").Find("Story").gameObject);
		glowButtons.Add(gameObject.transform.Find("Left").Find("Modes").gameObject);
		glowButtons.Add(gameObject.transform.Find("Left").Find("Achievements").gameObject);

		glowButtons.Add(gameObject.transform.Find("Right").Find("Tutorial").gameObject);
		glowButtons.Add(gameObject.transform.Find("Right").Find("Activities").gameObject);
		glowButtons.Add(gameObject.transform.Find("Right").Find("About").gameObject);

		foreach(GameObject go in glowButtons)
		{
			// Each of the six buttons gets a child named Glow that copies its sprite, uses the
			// buttonHexes material and starts fully transparent.
			GameObject glow = new GameObject();
			glow.transform.SetParent(go.gameObject.transform);
			// Adding the Image is what gives the new object its RectTransform, so it must come
			// before the lookup below.
			glow.AddComponent<Image>();
			glow.name = "Glow";
			(glow.GetComponent<RectTransform>()).anchoredPosition = new Vector2(0,0);
			glow.GetComponent<Image>().sprite = go.GetComponent<Image>().sprite;
			GOMacros.SetScale(glow, 1,1,1);
			glow.GetComponent<Image>().SetNativeSize();
			glow.GetComponent<Image>().material = AssetManager.Instance.LoadMaterial("Particles/buttonHexes");
			glow.GetComponent<Image>().color = new Color(1,1,1,0);

			// Same mutual-capture loop as the dialog arrow: alpha rises to 0.8 over 2 s, falls to
			// 0 over 2 s, and repeats forever.
			System.Action up = () => {};
			System.Action down = () => {};
			up = () =>
	        {
	            LeanTween.alpha(glow.GetComponent<RectTransform>(), 0.8f, 2).setOnComplete(down);
	        };
	        down = () =>
	        {
	            LeanTween.alpha(glow.GetComponent<RectTransform>(), 0, 2).setOnComplete(up);
	        };
	        up();
		}
	}

	private void movePanes()
	{
		Component leftPane = gameObject.transform.Find("Left");
		Vector2 pos = leftPane.GetComponent<RectTransform>().anchoredPosition;
		// Each pane starts 500 units off toward its own side and slides back to its saved position
		// over 0.5 s, after a 0.3 s delay.
		leftPane.GetComponent<RectTransform>().anchoredPosition = pos + new Vector2(-500,0);
        LeanTween.move(leftPane.GetComponent<RectTransform>(), pos, 0.5f).setDelay(0.3f);

        Component rightPane = gameObject.transform.Find("Right");
        Vector2 pos2 = rightPane.GetComponent<RectTransform>().anchoredPosition;
		rightPane.GetComponent<RectTransform>().anchoredPosition = pos2 + new Vector2(500,0);
        LeanTween.move(rightPane.GetComponent<RectTransform>(), pos2, 0.5f).setDelay(0.3f);
	}

	private void moveChars()
	{
		List<GameObject> chars = new List<GameObject>();

		chars.Add(gameObject.transform.Find("Center").Find("Ehdi").gameObject);
		chars.Add(gameObject.transform.Find("Center").Find("Raffa").gameObject);
		chars.Add(gameObject.transform.Find("Center").Find("Queen").gameObject);

		chars.Add(gameObject.transform.Find("Center").Find("Lucy").gameObject);
		chars.Add(gameObject.transform.Find("Center").Find("Matta").gameObject);
		chars.Add(gameObject.transform.Find("Center").Find("Ballsy").gameObject);

		List<Vector3> endPos = new List<Vector3>();
        foreach(GameObject go in chars)
        {
        	// The final position is saved before the character is moved to the centre origin (0,0)
        	// and made transparent.
        	Vector2 pos = go.GetComponent<RectTransform>().anchoredPosition;
        	endPos.Add(pos);
			go.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);

	        // The delay ranges from 0.6 to 1.2 s, so the six characters arrive out of step.
	        float delay = (UnityEngine.Random.Range(0.3f,0.9f)) + 0.3f;

			go.GetComponent<Image>().color = new Color(0,0,0,0);
	        // The colour goes to black over 0.2 s and then to white over the next 0.2 s, on this
	        // image only, since recursion is off.
	        LeanTween.color(go.GetComponent<RectTransform>(), Color.black, 0.2f).setDelay(delay).setRecursive(false);
	        LeanTween.color(go.GetComponent<RectTransform>(), Color.white, 0.2f).setDelay(delay+0.2f).setRecursive(false);
	        // UIHover is added only when the elastic move ends, so hovering cannot start
	        // mid-flight.
	        LeanTween.move(go.GetComponent<RectTransform>(), pos, 0.8f).setEase(LeanTweenType.easeOutElastic).setDelay(delay).setOnComplete(() =>
	            {
	            	go.AddComponent<UIHover>();
	            });
	    }

	    GameObject title = gameObject.transform.Find("Center").Find("Title").gameObject;
	    GOMacros.SetScale(title, 0, 0, 0);
	    LeanTween.scale(title.GetComponent<RectTransform>(), new Vector3(1,1,1), 0.8f).setEase(LeanTweenType.easeOutElastic).setDelay(0.3f);
	    GameObject boost = gameObject.transform.Find("Center").Find("Boost").gameObject;
	    GOMacros.SetScale(boost, 0, 0, 0);
	    LeanTween.scale(boost.GetComponent<RectTransform>(), new Vector3(1,1,1), 0.8f).setEase(LeanTweenType.easeOutElastic).setDelay(0.9f);
	}

	private void updateLogin()
	{
		// The activities badge is shown when any of the four daily tasks is not done today, or
		// when a roulette spin exists with no time left.
		if( DailyManager.Instance.DidDailyLogin != LoginStatus.LoggedInThisDay 
		|| 	DailyManager.Instance.DidDailyCollect != LoginStatus.LoggedInThisDay 
		|| 	DailyManager.Instance.DidDailyEndless != LoginStatus.LoggedInThisDay 
		|| 	DailyManager.Instance.DidDailyStory != LoginStatus.LoggedInThisDay 
		|| ( DailyManager.Instance.CurrentRoulette > 0 && DailyManager.Instance.RouletteTimeLeft().Ticks == 0)
		)
		{
        	gameObject.transform.Find("ActivitiesNotif").GetComponent<NotifIconHandler>().RemoveIcon();
        	gameObject.transform.Find("ActivitiesNotif").GetComponent<NotifIconHandler>().AddIcon();
		}

		DailyManager.Instance.PopupDailyQuests(false);

		// Once the roulette popup has appeared in this run, _didPopup starts true and every later
		// step is skipped.
		_didPopup = DidRoulettePopup;

		if(!_didPopup)
		{
			// A restore or controls popup already under CanvasTransition counts as shown, because
			// a found object converts to true.
			_didPopup = _didPopup || GameObject.Find("CanvasTransition/PopupRestore");
		}
		if(!_didPopup)
		{
			_didPopup = _didPopup || GameObject.Find("CanvasTransition/PopupControls");
		}

		if(!_didPopup)
		{
			if(IAPManager.Instance.DidRestorePurchases)
	    	{
	    		GameObject popup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), new Vector3(0,0,-40), new Quaternion());
	    		popup.name = "PopupRestore";
	    		popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
	    		popup.GetComponent<PopupConfirmHandler>().SetText("Purchase Restored", IAPManager.Instance.RestoredPurchases);
	    		FeedbackManager.Instance.NotifSuccess();
	    		// The flag and text are cleared after use, so the restored-purchase notice appears
	    		// once.
	    		IAPManager.Instance.DidRestorePurchases = false;
	    		IAPManager.Instance.RestoredPurchases = "";
	    		_didPopup = true;
	    	}
		}

        _internalAd = GameObject.Find("CanvasTransition").transform.Find("IndigoAds").gameObject;
        _internalAd.GetComponent<CustomAd>().StartDownloader();

		if(!_didPopup)
		{
			// The internal ad is tried at most once per run. If it will not display, the object is
			// hidden again and the chain continues.
			if(!DidAdsPopup)
			{
	            _internalAd.SetActive(true);
	            if(_internalAd.GetComponent<CustomAd>().WillDisplayAd)
	            {
	                _internalAd.SetActive(true);
	                UISelector.Instance.Select(_internalAd.transform.Find("InternalAd").gameObject);
	                DidAdsPopup = true;
	                _didPopup = true;
	            }
	            else
	            {
	                _internalAd.SetActive(false);
	                _didPopup = false;
	            }
	        }
		}

		bool firstPlay = SaveManager.Instance.FirstPlay();
		if(!_didPopup)
		{
			// Shown when a returning player's saved version differs from the app's. LastVersion is
			// updated first, so the same version does not trigger it again.
			if(!firstPlay && SaveManager.Instance.LastVersion != Application.version)
	    	{
	            SaveManager.Instance.LastVersion = Application.version;
	    		this.gameObject.GetComponent<WhatsNew>().Popup();
				_didPopup = true;
	    	}
		}

		if(!_didPopup)
		{
			// The daily login popup needs a returning player on an unchanged version who has not
			// logged in today, and UpdateDailyLogin runs before the popup.
			if(!firstPlay && SaveManager.Instance.LastVersion == Application.version)
		    {
				if(DailyManager.Instance.DidDailyLogin != LoginStatus.LoggedInThisDay)
				{
					DailyManager.Instance.UpdateDailyLogin();
					DailyManager.Instance.PopupDailyLogin();
					_didPopup = true;
				}
		    }
		}

		if(!_didPopup)
		{
        	if(NewsFeedDownloader.DidUpdateNews)
        	{
        		// The news flag is cleared before the popup, so the same news is not shown twice.
        		NewsFeedDownloader.DidUpdateNews = false;
            	GameObject popup = (GameObject)Instantiate(AssetManager.Instance.Load("NewsFeed/PopupNewsFeed"), Vector3.zero, new Quaternion());
                popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
                popup.GetComponent<PopupConfirmHandler>().SetCallBacks(null, null);
                popup.GetComponent<PopupConfirmHandler>().SetCancelOut(true);
        		_didPopup = true;
        	}
		}

		if(!_didPopup)
		{
   			// The roulette popup is tried last, only for returning players with a spin ready, and
   			// a coroutine waits for its ad.
   			if(!firstPlay && DailyManager.Instance.CurrentRoulette > 0)
   			{
				if(DailyManager.Instance.RouletteTimeLeft().Ticks == 0)
				{			
					StartCoroutine(waitForRouletteAd());
				}
			}
		}
	}

	private IEnumerator waitForRouletteAd()
	{
		AdRoulette roulette = GameObject.Find("Canvas/UIBackButton/Video").GetComponent<AdRoulette>();
	
		// Polls readiness every 0.5 s. As a coroutine on this component, it ends if this
		// GameObject is destroyed or deactivated first.
		while(!roulette.IsReady())
		{
			yield return new WaitForSeconds(0.5f);
		}

		DidRoulettePopup = true;
		_didPopup = true;

		GameObject popup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, new Quaternion());
		popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
		popup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("roulette_spin"), LocalizableText.getLocalTextAt("roulette_next_spin"));
		// Confirming the popup calls DoActivateRoulette on the Video button's AdRoulette.
		popup.GetComponent<PopupConfirmHandler>().SetCallBacks(roulette.DoActivateRoulette, null);
		FeedbackManager.Instance.NotifSuccess();
	}

	public void OnCloseInternalAd()
	{
		// Hides the internal ad and moves UI selection back to the Story button.
		_internalAd.SetActive(false);
		UISelector.Instance.Select(gameObject.transform.Find("Left").Find("Story").gameObject);
	}
}
