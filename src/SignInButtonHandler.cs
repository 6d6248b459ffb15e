/*
 * Button handler that starts sign-in through GamesServicesManager.DynamicSignIn when tapped.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SignInButtonHandler : MonoBehaviour 
{
	void Awake ()
    {
	}

    public void DoSignIn()
    {
        GamesServicesManager.Instance.DynamicSignIn();
    }
}
