/*
 * Button handler that forwards a tap to GamesServicesManager to open the platform's achievements
 * screen.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class NativeAchievementsButtonHandler : MonoBehaviour 
{
	void Awake ()
    {
	}

    public void DoOpenNativeAchievements()
    {
        GamesServicesManager.Instance.OpenNativeAchievements();
    }
}
