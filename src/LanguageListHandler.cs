using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LanguageListHandler : MonoBehaviour {

	private bool _initialized;

	void Start () 
	{
		// The flag stays false while the value is assigned, so the change callback fired by that
		// assignment returns early.
		_initialized = false;
		//correctly select the current index at the list
		gameObject.GetComponent<Dropdown>().value = LocalizableText.Languages.IndexOf(LocalizableText.getCurrentLanguage());
		_initialized = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(transform.Find("Dropdown List") && transform.Find("Dropdown List").GetComponent<Canvas>())
		{
			//forces the dropdown to be always on front of everything
			transform.Find("Dropdown List").GetComponent<Canvas>().overrideSorting = true;
		}
	}

	/// <summary>
	/// Callback for the dropdown
	/// forces a reload of the current scene for the language to be completely surely correctly loaded
	/// </summary>
	public void DoChangeLanguage()
	{
		if(!_initialized)
			return;

		LocalizableText.setCurrentLanguage(LocalizableText.Languages[gameObject.GetComponent<Dropdown>().value]);
		// Reloading the active scene makes every text run its localization again in the new
		// language.
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}

	void OnDestroy()
	{
		//when the list is destroyed, you may be at the options menu or somewhere else that shold not be diable 
		//by this canvas, so we are destroying the blocker every time this canvas is destryed. (the object is greated by the CanvasController)
		foreach(Canvas component in gameObject.GetComponentsInParent<Canvas>())
		{
			// Only root canvases are checked, and only their direct child named "Blocker" is
			// destroyed.
			if(component.isRootCanvas && component.transform.Find("Blocker") != null)
			{
				Destroy(component.transform.Find("Blocker").gameObject);
			}
		}
	}
}
