/*
 * Gives a UI button analytics, a press animation and a click sound. Start logs every click under
 * the GameObject name and adds EventTrigger entries that grow the button to 1.05 with a quiet
 * sound on press and shrink it back to 1 on release.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(EventTrigger))]
public class GenericButton : MonoBehaviour 
{
	private Button _button;
	private EventTrigger _trigger;
	private AudioSource _audioSource;

	void Start () 
	{
		_button = gameObject.GetComponent<Button>();
		_button.onClick.AddListener(()=>{AnalyticsManager.Instance.LogButtonEvent(gameObject.name);});

		_trigger = gameObject.GetComponent<EventTrigger>();

		EventTrigger.Entry entry_up = new EventTrigger.Entry();
        entry_up.eventID = EventTriggerType.PointerUp;
        entry_up.callback.AddListener((eventData) => { LeanTween.scale(gameObject, new Vector3(1,1,1), 0.15f); });
        _trigger.triggers.Add(entry_up);

        _audioSource = gameObject.AddComponent<AudioSource>();
        EventTrigger.Entry entry_down = new EventTrigger.Entry();
        entry_down.eventID = EventTriggerType.PointerDown;
        entry_down.callback.AddListener((eventData) => { 
        	LeanTween.scale(gameObject, new Vector3(1.05f,1.05f,1.05f), 0.15f); 
        	_audioSource.PlayOneShot(Resources.Load<AudioClip>("Audio/target"), 0.05f);
        });
        _trigger.triggers.Add(entry_down);
	}

	public void RemoveTriggers()
	{
		// Clears every EventTrigger entry, which stops the press animation and sound. The
		// analytics listener lives on the Button, so it stays.
		_trigger.triggers.Clear();
	}
	
	void Update () 
	{
	}
}
