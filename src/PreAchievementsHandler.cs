/*
 * Shows and hides the PreAchievements panel inside the shared transition popup, first hiding the
 * other panels and animating the scale over 0.15 seconds. Start must run before either method.
 * OpenPopup does not pause time; ClosePopup resumes it at once and hides the panel and popup root
 * only after the shrink finishes.
 */
using UnityEngine;


public class PreAchievementsHandler : MonoBehaviour
{
	GameObject _popup;
	GamePauseHandler _pauseHandler;
	
	void Start()
	{
		_popup = GameObject.Find("CanvasTransition").transform.Find("Popup").gameObject;
		_pauseHandler = GameObject.Find("CanvasUI").GetComponent<GamePauseHandler>();
	}
	
	// Update is called once per frame
	void Update () {}


	public void OpenPopup()
	{
		// Must crash if these do not exist
		_popup.transform.Find("PowerUpPopup").gameObject.SetActive(false);
		_popup.transform.Find("PausePopup").gameObject.SetActive(false);
		_popup.transform.Find("GameOverPopup").gameObject.SetActive(false);
		_popup.transform.Find("PreAchievements").gameObject.SetActive(true);
		
		_popup.SetActive(true);
		
		var popup = _popup.transform.Find("PreAchievements")?.gameObject;
		popup.SetScale(0, 0, 0);
		
		LeanTween.scale(popup, new Vector3(1.0f, 1.0f, 1.0f), 0.15f);
    }
	

	public void ClosePopup()
	{
		// Time resumes before the shrink animation starts, not when it ends.
		_pauseHandler.PauseGameTime(false);
		
		LeanTween.scale(_popup.transform.Find("PreAchievements").gameObject, new Vector3(0.0f, 0.0f, 0.0f), 0.15f).setOnComplete(() =>
		{
            _popup.transform.Find("PreAchievements").gameObject.SetActive(false);
            _popup.SetActive(false);
		});
	}

}
