/*
 * Opens the given link with Application.OpenURL, for calls from UI events.
 */
using UnityEngine;

public class OpenURLHandler : MonoBehaviour {

    public void BrowserLink (string link) {
        Application.OpenURL (link);
    }
}
