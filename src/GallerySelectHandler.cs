/*
 * Shows a gallery popup of nine movie slots, marks each one unlocked or locked from saga-map star
 * progress, and plays the chosen one. Start fills a list of asset paths, where slot number minus
 * one is the list index. PopUp registers the popup with UISelector, activates it, and toggles each
 * slot's Title and Lock children through isUnlocked. ViewMovie plays slot 1 as a full-screen
 * handheld movie and instantiates any other unlocked slot as a popup prefab under the Canvas.
 * PopDown hands selection back and hides the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GallerySelectHandler : MonoBehaviour {

    List<string> _movieNames = new List<string> ();

    void Start () {
        // The list is rebuilt here, replacing the one from the field initializer. Slot s maps to
        // _movieNames[s-1], so slot 3 loads "UI/Popup/PopupMovie/2_Queen".
        _movieNames = new List<string> ();
        _movieNames.Add ("splash_intro.mp4");
        _movieNames.Add ("UI/Popup/PopupMovie/0_Intro");
        _movieNames.Add ("UI/Popup/PopupMovie/1_Raffa");
        _movieNames.Add ("UI/Popup/PopupMovie/2_Queen");
        _movieNames.Add ("UI/Popup/PopupMovie/3_Lucy");
        _movieNames.Add ("UI/Popup/PopupMovie/4_Matta");
        _movieNames.Add ("UI/Popup/PopupMovie/5_Ballsy");
        _movieNames.Add ("UI/Popup/PopupMovie/6_End");
        _movieNames.Add ("UI/Popup/PopupMovie/7_EndCreds");
	}
	
	void Update () {

	}

    public void PopUp () {
        UISelector.Instance.SelectOnPopup (gameObject, gameObject.transform.Find ("Movies/Movie1").gameObject);
        gameObject.SetActive (true);
        // check if movie is unlocked
        for (int s = 1; s <= 9; s ++) {
            GameObject movie = gameObject.transform.Find ("Movies/Movie" + s).gameObject;
            GameObject title = movie.transform.Find ("Title").gameObject;
            GameObject lock1 = movie.transform.Find ("Lock").gameObject;
            if (isUnlocked (s)) {
                title.SetActive (true);
                lock1.SetActive (false);
            } else {
                title.SetActive (false);
                lock1.SetActive (true);
            }
        }
    }

    public void PopDown () {
        UISelector.Instance.ReselectOnClose (gameObject);
        gameObject.SetActive (false);
    }

    /// <summary>
    /// Slot 1 skips both the unlock check and the list and plays the handheld file directly. Other
    /// slots load _movieNames[i-1] only when unlocked, so clicking a locked slot does nothing.
    /// </summary>
    public void ViewMovie (int i) {
        if (i == 1) {
            StartCoroutine(playMP4());
        } else {
            if (isUnlocked (i)) {
                GameObject go = (GameObject) Instantiate (AssetManager.Instance.Load (_movieNames [i-1]));
                go.transform.SetParent (GameObject.Find ("Canvas").transform);
                GOMacros.SetScale (go, 1f, 1f, 1f);
            }
        }
    }

    /// <summary>
    /// Starts full-screen playback, which the player can cancel by input, then waits four
    /// end-of-frame points before finishing.
    /// </summary>
    IEnumerator playMP4 () {
        Handheld.PlayFullScreenMovie ("splash_intro.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
        yield return new WaitForEndOfFrame ();
        yield return new WaitForEndOfFrame ();
        yield return new WaitForEndOfFrame ();
        yield return new WaitForEndOfFrame ();
    }

    /// <summary>
    /// Slots 1 and 2 are open from the start. Slots 3 to 7 need at least one star on the eleventh
    /// level (index 10) of sectors 1 to 5. Slots 8 and 9 reuse sector 5's check. Any other number
    /// returns false.
    /// </summary>
    bool isUnlocked (int i) {
        switch (i) {
            case 1: return true;
            case 2: return true;
            case 3: return SagaMapManager.Instance.Sectors[0].levels[10].stars>0;
            case 4: return SagaMapManager.Instance.Sectors[1].levels[10].stars>0;
            case 5: return SagaMapManager.Instance.Sectors[2].levels[10].stars>0;
            case 6: return SagaMapManager.Instance.Sectors[3].levels[10].stars>0;
            case 7: return SagaMapManager.Instance.Sectors[4].levels[10].stars>0;
            case 8: return SagaMapManager.Instance.Sectors[4].levels[10].stars>0;
            case 9: return SagaMapManager.Instance.Sectors[4].levels[10].stars>0;
        }
        return false;
    }
}
