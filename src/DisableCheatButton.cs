/*
 * Hides its own GameObject on Awake, keeping the button out of view.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class DisableCheatButton : MonoBehaviour 
{
	void Awake ()
    {
		gameObject.SetActive(false);
	}
	
	void Start () 
    {
	}
	
	void Update () 
    {
	}
}
