/*
 * Hides the restore button as soon as its object starts.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class IAPRestoreButton : MonoBehaviour 
{
    void Start ()
    {
        this.gameObject.SetActive (false);
	}
	
	void Update ()
    {
	}
}
