/*
 * Opens the level list for one sector, but only after SagaMapManager confirms the sector's
 * purchase. It highlights that sector's node on the saga map and sets each level button to show
 * stars or a lock, depending on the sector's lastLevel. On the first visit to a sector it records
 * the dialog as shown, saves, and displays a dialog that only responds through its Box child.
 * LoadLevel then starts a campaign game for the stored sector and the chosen level. The purchase
 * callbacks only toggle a spinner on the Canvas.
 */
using UnityEngine;
using UnityEngine.UI;
using GAF;

public class LevelSelectHandler : MonoBehaviour {
    
    SagaMapHandler _sagaMap;
	int _sector = 0;
	int _level = 0;
    /// <summary>
    /// Highest level reached in the open sector; buttons numbered above it are locked.
    /// </summary>
    int _lastLevel = 1;
	GameObject _spinner;

	void Start () {
        _sagaMap = GameObject.Find ("Map").GetComponent<SagaMapHandler> ();
	}
	
	void Update () {

	}

    void startSpinner () {
        _spinner = GameObject.Find ("Canvas").transform.Find ("Spinner").gameObject;
        _spinner.SetActive (true);
    }

    void endSpinner () {
        _spinner = GameObject.Find ("Canvas").transform.Find ("Spinner").gameObject;
        _spinner.SetActive (false);
    }

    /// <summary>
    /// i is the one-based sector number. If the purchase check fails, nothing opens and _sector
    /// keeps its previous value.
    /// </summary>
    public void PopUpLevels (int i) {
        if (!checkPurchasedReceipt (i)) {
            return;
        }
        UISelector.Instance.SelectOnPopup (gameObject, gameObject.transform.Find ("Levels/Level1").gameObject);
        _sector = i;
        gameObject.SetActive (true);
        _lastLevel = SagaMapManager.Instance.Sectors [i-1].lastLevel;
        // The popup can be opened before Start has run, so the map handler is looked up here if it
        // is still missing.
        if (_sagaMap == null) {
            _sagaMap = GameObject.Find ("Map").GetComponent<SagaMapHandler> ();
        }
        _sagaMap.SelectNode (i);
        // GetComponentsInChildren walks the whole subtree, so the parent check below keeps only
        // the direct children of Levels.
        foreach (Transform child in gameObject.transform.Find ("Levels").gameObject.GetComponentsInChildren<Transform> ()) {
            if (child.parent == gameObject.transform.Find ("Levels")) {
                LevelButtonHandler h = child.gameObject.GetComponent<LevelButtonHandler> ();
                if (h != null) {
                    h.Sector = _sector;
                    // Child names are expected to be "Level" followed by a number. Substring(5)
                    // strips those five letters, so "Level7" gives 7, which is unlocked when 7 <=
                    // _lastLevel. A name not in this form makes int.Parse throw.
                    if (int.Parse (child.gameObject.name.Substring (5)) <= _lastLevel) {
                        h.UpdateStars ();
                    } else {
                        h.LockStars ();
                    }
                }
            }
        }

        // The sector entry is read into a local, changed, stored back and saved before the dialog
        // is created, so the dialog appears only once per sector.
        if (!SagaMapManager.Instance.Sectors [i-1].didDialog) {
            SagaMapManager.SectorData data = SagaMapManager.Instance.Sectors [i-1];
            data.didDialog = true;
            SagaMapManager.Instance.Sectors [i-1] = data;
            SagaMapManager.Instance.SaveSectors ();
            Component dialog = DialogManager.Instance.CreateDialog (GameObject.Find ("CanvasDialog"), SagaMapManager.Instance.Sectors [i-1].dialogSpeaker, SagaMapManager.Instance.Sectors [i-1].dialogText);
            // The dialog's own GenericButton, button and raycast target are switched off so the
            // surrounding area does not react. Only the Box child is left clickable, with a fresh
            // GenericButton.
            dialog.gameObject.GetComponent<GenericButton> ().enabled = false;
            dialog.gameObject.GetComponent<Button> ().interactable = false;
            dialog.gameObject.GetComponent<Image> ().raycastTarget = false;
            dialog.gameObject.transform.Find ("Box").gameObject.GetComponent<Button> ().interactable = true;
            dialog.gameObject.transform.Find ("Box").gameObject.AddComponent<GenericButton> ();
        }
    }

    public void PopDown () {
        UISelector.Instance.ReselectOnClose (gameObject);
        gameObject.SetActive (false);
    }

    /// <summary>
    /// Uses the _sector stored by the last PopUpLevels call; before any call it is 0.
    /// </summary>
    public void LoadLevel (int i) {
        _level = i;
        GameManager.Instance.StartNewCampaignGame (_sector, _level);
    }
    
    // Store Stuffs

    bool checkPurchasedReceipt (int nextSector) {
        // The return value decides whether PopUpLevels continues. purchasedStory and
        // purchaseFailed are handed over as the success and failure callbacks.
        return SagaMapManager.Instance.CheckPurchaseMap (new System.Action (purchasedStory), new System.Action (purchaseFailed), nextSector);
    }

    void buyStory () {
        startSpinner ();
    }

    void purchasedStory () {
        endSpinner ();
    }

    void purchaseFailed () {
        endSpinner ();
    }
}
