/*
 * Starts play after preloading. StartGame marks the game as not yet started on the pause handler,
 * tells GameManager the scene started and runs transition. After a second, transition starts the
 * loading transition, then opens the achievements popup once or unpauses, and can start replay
 * recording. After one more second it sets DidGameStart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PreloaderFinished : MonoBehaviour {
	private GamePauseHandler _pauseHandler;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void StartGame()
	{
		_pauseHandler = GameObject.Find("CanvasUI").GetComponent<GamePauseHandler>();
		_pauseHandler.DidGameStart = false;

		GameManager.Instance.OnSceneStart();
		StartCoroutine(transition());
	}
	
	IEnumerator transition() {
		yield return new WaitForSeconds(1);
		if (GameManager.Instance.IsTutorial()) {
			GameManager.Instance.GameStarted = true;
		}
		// Game time stays paused through the transition; only the branch without the popup
		// unpauses it here.
		_pauseHandler.PauseGameTime(true);
		GameObject.Find("CanvasTransition").GetComponent<LoadingTransition>().StartTransition(true);
		yield return new WaitForSeconds(0.2f);
		if (GameManager.Instance.ShowAchievements && GameObject.Find("CanvasUI").GetComponent<PreAchievementsHandler>() != null)
		{
			GameObject.Find("CanvasUI").GetComponent<PreAchievementsHandler>().OpenPopup();
		}
		else
		{
			_pauseHandler.PauseGameTime(false);
		}
		GameManager.Instance.ShowAchievements = false;
		if(ReplayService.Manager.AutoRecording)
		{
			ReplayService.Manager.StartRecording();
		}
		yield return new WaitForSeconds(1);
		_pauseHandler.DidGameStart = true;
	}

}
