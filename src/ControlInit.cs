/*
 * On first play, opens the controls popup over CanvasTransition with cancel-out turned off;
 * confirming it loads the Tutorial scene through the main camera's scene handler.
 */
using UnityEngine;

public class ControlInit : MonoBehaviour
{
	void Start()
	{
		if (SaveManager.Instance.FirstPlay())
		{
			var popup = (GameObject) Instantiate(AssetManager.Instance.Load("UI/Popup/PopupControls"), Vector3.zero,
				new Quaternion());
			popup.name = "PopupControls";
			popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
			popup.GetComponent<PopupConfirmHandler>().SetCallBacks(doTutorial, null);
			popup.GetComponent<PopupConfirmHandler>().SetCancelOut(false);
		}
	}
	
	private void doTutorial()
	{
		GameObject.Find("Main Camera").GetComponent<UISceneHandler>().LoadNewSceneWithTransition("Tutorial");
	}
}
