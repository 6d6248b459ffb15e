/*
 * Raises in-game events from a plain, non-MonoBehaviour singleton: stage clear, continue-or-quit
 * on death, campaign dialogs, unlock popups and the story ending. Coroutines cannot run on a plain
 * class, so init finds or creates a persistent "GameEventRoutines" object and runs them on its
 * GameEventRoutine component. _lastEntity holds the object passed to ContinueOnEntityDeath or
 * ExitStage and is later handed to the continue, popup and power-up handlers. Each exit begins
 * three coroutines together; stageDidExit reads _clearDelay, which stageClearEnd may raise, so
 * they share timing as well as state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// GameEvent manager.
/// Responsible to generate game event such as endless unlock, aliens unlock and the like
/// </summary>
public class GameEventManager
{
	private static GameEventManager _instance;
	private GameObject _routineObject;
	private GameEventRoutine _routine;
	private GameObject _lastEntity;
	private float _clearDelay;
	public GameEventManager()
	{
		Trace.Log("NEW GAME EVENT MANAGER");	
	}

	/// <summary>
	/// Lazily builds the single instance and runs init once, so _routine is set before any
	/// coroutine starts.
	/// </summary>
	public static GameEventManager Instance
	{
		get {
			if (_instance == null) { 
				_instance = new GameEventManager();
				_instance.init();
			}
			return _instance;
		}
	}

	/// <summary>
	/// If "GameEventRoutines" already exists, it is reused as is, without another DontDestroyOnLoad
	/// or AddComponent call.
	/// </summary>
	public void init()
	{
		_routineObject = GameObject.Find ("GameEventRoutines");
		if (_routineObject == null) {
			_routineObject = new GameObject("GameEventRoutines");
			GameObject.DontDestroyOnLoad (_routineObject);
			_routineObject.AddComponent<GameEventRoutine>();
		}
		_routine = _routineObject.GetComponent<GameEventRoutine>();
	}

	public void UpdateScore(int score)
	{
		if (GameObject.Find ("CanvasUI") ) {
			// "D6" pads to six digits, so a score of 42 shows as "000042".
			GameObject.Find ("CanvasUI").transform.Find ("Coins").gameObject.GetComponent<Text> ().text = score.ToString ("D6");	
		}
	}

	public void ContinueOnEntityDeath(GameObject last)
	{
		_lastEntity = last;
		// An open continue popup keeps its callbacks; a second death only replaces _lastEntity,
		// which those callbacks then use.
		if (GameObject.Find ("PopupContinue(Clone)") != null ) 
			return;
		// Tutorials skip the popup and pause and continue at once.
		if (GameManager.Instance.IsTutorial ()) {
			onContinueEntity ();
			return;
		}
		GameObject.Find ("CanvasUI").GetComponent<GamePauseHandler> ().PauseGameTime (true);
		GameObject obj = (GameObject)GameObject.Instantiate(AssetManager.Instance.Load("UI/Popup/PopupContinue"),Vector3.zero,default(Quaternion));
		obj.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
		obj.GetComponent<PopupContinueHandler> ().SetCallBacks (onContinueEntity,onQuitEntity);
		FeedbackService.Manager.NotifWarning();
	}

	private void onContinueEntity()
	{
		// ENDLESS, BOSSRUSH and SURVIVAL route through GameOverHandler; any other mode, such as
		// CAMPAIGN, routes through PostStoryHandler.
		if (GameManager.Instance.Mode == GameMode.ENDLESS || GameManager.Instance.Mode == GameMode.BOSSRUSH || GameManager.Instance.Mode == GameMode.SURVIVAL) {
			GameObject.Find ("CanvasUI").GetComponent<GameOverHandler>().OnContinue(_lastEntity);
		}
		else {
			GameObject.Find ("CanvasUI").GetComponent<PostStoryHandler>().OnContinue(_lastEntity);
		}
	}

	private void onQuitEntity()
	{
		if (GameManager.Instance.Mode == GameMode.ENDLESS || GameManager.Instance.Mode == GameMode.BOSSRUSH || GameManager.Instance.Mode == GameMode.SURVIVAL) {
			GameObject.Find ("CanvasUI").GetComponent<GameOverHandler>().OpenPopup(_lastEntity);
		}
		else {
			GameObject.Find ("CanvasUI").GetComponent<PostStoryHandler>().OpenPopup(_lastEntity, false);
		}
	}

	public void ExitStage(GameObject last)
	{
		_lastEntity = last;
		// Resets the extra wait so a bonus from an earlier exit does not carry over.
		_clearDelay = 0;

		GameObject.Find("CanvasTransition").GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
		GameObject.Find("CanvasTransition").GetComponent<Canvas>().worldCamera = Camera.main;
		GameObject.Find ("CanvasTransition").transform.Find ("LoadingFade").Find ("Text").gameObject.SetActive (false);


		GameObject.Find("CanvasUI").GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
		GameObject.Find("CanvasUI").GetComponent<Canvas>().worldCamera = Camera.main;
		GameObject.Find ("CanvasUI").GetComponent<GamePauseHandler> ().PauseGameTime (true);

		if (GameObject.Find ("CanvasTransition")) {
			GameObject.Find ("CanvasTransition").GetComponent<LoadingTransition> ().StartTransition (false);
			GameObject.Find ("CanvasTransition").transform.Find ("LoadingFade").Find ("Text").gameObject.SetActive (false);
		}

		GameObject obj = GameObject.Find ("CanvasTransition").transform.Find ("Clear").gameObject;
		obj.SetActive (true);
		GOMacros.SetScale (obj, 1, 0, 1);

		// Half-speed slow motion during the clear banner; stageDidExit restores 1 after its waits.
		Time.timeScale = 0.5f;

		// The three coroutines start together, so their waits overlap rather than run in sequence.
		_routine.StartCoroutine (stageClear());
		_routine.StartCoroutine (stageClearEnd());
		_routine.StartCoroutine (stageDidExit());

		AudioManager.Instance.PlayOneShot ((AudioClip)AssetManager.Instance.Load("Audio/powerup"), 1);
	}

	private IEnumerator stageClear()
	{
		AchievementManager.Instance.AddAchievementCounter (AchievementManager.ACHIEVEMENT_STAGES, 1);
		yield return new WaitForEndOfFrame ();
		// Waits a frame before scaling the "Clear" banner from its zero Y scale, set in ExitStage,
		// up to 1 over 0.1 s.
		if (GameObject.Find ("CanvasTransition").transform.Find ("Clear")) {
			LeanTween.scaleY (GameObject.Find ("CanvasTransition").transform.Find ("Clear").gameObject, 1f, 0.1f);
		}

		// hide gamepad UI
		GameObject.Find("RandomMissionUI/CanvasGamepad")?.SetActive(false);
	}

	private IEnumerator stageClearEnd()
	{
		// Starts at 0.4 s of scaled time, before stageDidExit reads _clearDelay after 0.66 s. This
		// order is what lets the 3-second bonus delay the exit.
		yield return new WaitForSeconds (0.4f);
		if (GameObject.Find ("CanvasTransition").transform.Find ("Clear")) {
			LeanTween.scaleY (GameObject.Find ("CanvasTransition").transform.Find ("Clear").gameObject, 0f, 0.1f);
		}
		if (GameManager.Instance.Mode == GameMode.ENDLESS) {
			if (!GameManager.Instance.IsTutorial ()) {

				// DAILY MISSIONS
				DailyService.Manager.UpdateDailyEndless();
				// When DidDailyEndless is 1, the exit waits 0.66 + 3 = 3.66 s of scaled time,
				// giving time for the daily quest popup.
				if (DailyService.Manager.DidDailyEndless == 1){
					_clearDelay += 3;
				}
				DailyService.Manager.PopupDailyQuests(false);
			}
		}
	}
	
	private IEnumerator stageDidExit()
	{
		// The pause handler is fetched before waiting, so the same handler is unpaused afterwards.
		GamePauseHandler pause = GameObject.Find ("CanvasUI").GetComponent<GamePauseHandler>();
		yield return new WaitForSeconds (0.66f);
		yield return new WaitForSeconds (_clearDelay);

		pause.PauseGameTime (false);
		Time.timeScale = 1;

		if (GameManager.Instance.Mode == GameMode.ENDLESS) {
			// Every fourth endless level shows the power-up screen: CurrentLevel 3, 7 or 11 gives
			// 4, 8 or 12, which are divisible by 4. Level 5 in WebDemoMode opens the game-over
			// popup instead.
			if ((GameManager.Instance.CurrentLevel + 1) % 4 == 0) {
				GameObject.Find ("CanvasUI").GetComponent<PowerUpScreenHandler> ().ShowPopUp (_lastEntity,true);
			} else if (SaveManager.WebDemoMode && GameManager.Instance.CurrentLevel == 5) {
				GameObject.Find ("CanvasUI").GetComponent<GameOverHandler> ().OpenPopup (_lastEntity);
			} else {
				GameManager.Instance.OnSceneEnd ();
			}
		} else if (GameManager.Instance.Mode == GameMode.CAMPAIGN) {
			// SURVIVAL matches no branch here, so none of these actions runs for it after the
			// clear.
			GameObject.Find ("CanvasUI").GetComponent<PostStoryHandler> ().OpenPopup(_lastEntity, true);
		} else if (GameManager.Instance.Mode == GameMode.BOSSRUSH) {
			GameManager.Instance.OnSceneEnd ();
		} 
	}

	public void AddCampaignDialog(int sector,int level)
	{
		// Sector and level are 1-based. Sector 2, level 3 reads Sectors[1].levels[2]. The work is
		// deferred by 0.016 s.
		LeanTween.delayedCall (0.016f, () => {
			DialogBoxHandler dialog = DialogManager.Instance.CreateDialog (GameObject.Find ("CanvasDialog"),
				              SagaMapManager.Instance.Sectors [sector - 1].levels [level - 1].dialogSpeaker,
				              SagaMapManager.Instance.Sectors [sector - 1].levels [level - 1].dialogText);
			// The dim layer is made transparent and the outer button and raycast are turned off,
			// so only the "Box" child takes clicks.
			GOMacros.SetColor (dialog.gameObject.transform.Find ("Dim").gameObject, 0, 0, 0, 0);
			dialog.gameObject.GetComponent<GenericButton> ().enabled = false;
			dialog.gameObject.GetComponent<Button> ().interactable = false;
			dialog.gameObject.GetComponent<Image> ().raycastTarget = false;
			dialog.gameObject.transform.Find ("Box").gameObject.GetComponent<Button> ().interactable = true;
			dialog.gameObject.transform.Find ("Box").gameObject.AddComponent<GenericButton> ();
			dialog.gameObject.SetActive (true);
			// The 6-second auto-close is tied to the dialog object. The null check covers a dialog
			// that was already closed.
			LeanTween.delayedCall (dialog.gameObject, 6f, () => {
				if (dialog != null) {
					dialog.GetComponentInChildren<DialogBoxHandler>().ClosePopup ();	
				}
			});
		});

	}

	public void EndlessUnlocked()
	{
		GameObject obj = (GameObject)GameObject.Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"),Vector3.zero,default(Quaternion));
		obj.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
		obj.GetComponent<PopupConfirmHandler> ().SetText (LocalizableText.getLocalTextAt ("popup_congratulations"),LocalizableText.getLocalTextAt("popup_endlessunlock"));
		// With null callbacks, the popup only notifies. The unlock is saved right after it
		// appears.
		obj.GetComponent<PopupConfirmHandler> ().SetCallBacks (null,null);
		SaveManager.Instance.SetEndlessUnlocked (true);

		FeedbackService.Manager.NotifSuccess();
	}

	public void StoryUnlockAlien(int sector)
	{
		// Indexed directly by sector: 0 gives "0_Intro" and 5 gives "5_Ballsy". Any value outside
		// 0 to 5 throws.
		List<string> prefabNames = new List<string> ();
		prefabNames.Add ("0_Intro");
		prefabNames.Add ("1_Raffa");
		prefabNames.Add ("2_Queen");
		prefabNames.Add ("3_Lucy");
		prefabNames.Add ("4_Matta");
		prefabNames.Add ("5_Ballsy");

		GameObject canvasTrans = GameObject.Find("CanvasTransition");
		canvasTrans.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
		canvasTrans.GetComponent<Canvas>().worldCamera = Camera.main;
		GameObject canvasUI = GameObject.Find("CanvasUI");
		canvasUI.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
		canvasUI.GetComponent<Canvas>().worldCamera = Camera.main;

		GameObject game, bg, bg2;
		game = GameObject.Find("GameStage");
		bg = GameObject.Find("Backgrounds/InnerArea");
		bg2 = GameObject.Find("Backgrounds/OuterArea");
		// The stage and both backgrounds are hidden so the movie popup plays on its own.
		game.SetActive (false);
		bg.SetActive (false);
		bg2.SetActive (false);

		GameObject obj = (GameObject)GameObject.Instantiate(AssetManager.Instance.Load("UI/Popup/PopupMovie/"+prefabNames[sector]));
		obj.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
		GOMacros.SetScale (obj, 1, 1, 1);

		//Save Aliens Unlocked
		SaveManager.Instance.SetUnitUnlocked(sector, true);
		// Flushes the unlock to disk at once instead of waiting for the next save.
		PlayerPrefs.Save ();
	}

	public void EndCampaignLevel(int sector, System.Action callback) 
	{
		// For sectors up to 5 that are available, CheckPurchaseMap gets the callback and
		// storyEndToMenu. The callback runs here only when it returns true. Any other sector ends
		// the story.
		if(sector <= 5 && SaveManager.SectorAvailable(sector)) {
			if(SagaMapManager.Instance.CheckPurchaseMap(callback, storyEndToMenu, sector)) {
				callback();
			}
			return;
		}

		storyEnding();
	}

	/// <summary>
	/// Handles end of the story mode
	/// </summary>
	private void storyEnding()
	{
		// Both flags are set before the popup so the epilogue and post-credits are queued for the
		// map screen.
		SagaMapManager.Instance.TriggerEpilogue = true;
		SagaMapManager.Instance.TriggerPostCredits = true;

		GameObject obj = (GameObject)GameObject.Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"),Vector3.zero,default(Quaternion));
		obj.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
		obj.GetComponent<PopupConfirmHandler> ().SetText (LocalizableText.getLocalTextAt ("popup_congratulations"),LocalizableText.getLocalTextAt("popup_bossrushunlock"));
		// Confirm and cancel both lead back to the map, so the popup cannot end anywhere else.
		obj.GetComponent<PopupConfirmHandler> ().SetCallBacks(storyEndToMenu, storyEndToMenu);
		SaveManager.Instance.SetBossRushUnlocked (true);

		FeedbackService.Manager.NotifSuccess();
	}

	private void storyEndToMenu()
	{
		GameObject.Find("Main Camera").GetComponent<UISceneHandler>().LoadNewSceneWithTransition("MapScreen");
	}
}
