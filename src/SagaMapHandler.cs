/*
 * Builds the saga map screen. Start reads the last sector reached and queues afterStart for the
 * end of the frame. It may show the intro movie, which leads to a controls popup and then the
 * tutorial scene, or the epilogue movie, and finally the daily quests popup. afterStart colours
 * each node as open, grey or dark, fills its small stars from the sector average, and sets the dot
 * animations around the last sector. SelectNode, UnlockMap, ResetMap and AdvanceLevel highlight a
 * node, change saved sector data, or move campaign progress to the next level or sector and save
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SagaMapHandler : MonoBehaviour {

	/// <summary>
	/// Ordered by sector: index i is sector i+1 and matches Sectors[i].
	/// </summary>
	public List<GameObject> MapNodes = new List<GameObject> ();
	/// <summary>
	/// One-based number of the furthest sector reached.
	/// </summary>
	int _lastSector = 1;

	void Awake () {
		
	}

	void Start () {
		_lastSector = SagaMapManager.Instance.LastSector;
		StartCoroutine (afterStart ());
		// The intro plays only when sector 1's dialog has not been shown and the first tutorial
		// has not run. Closing it calls doTutorialPopup.
		if (!SagaMapManager.Instance.Sectors [0].didDialog && !GameManager.Instance.FirstTutorial) {
			GameObject movie = (GameObject) Instantiate (AssetManager.Instance.Load ("UI/Popup/PopupMovie/0_Intro"));
			movie.name = "0_Intro";
			movie.GetComponent<PopupMovieHandler> ().SetCloseCallback (doTutorialPopup);
			movie.transform.SetParent (GameObject.Find ("Canvas").transform);
			GOMacros.SetScale (movie, 1f, 1f, 1f);
		}
		// The flag is cleared before the epilogue is shown, so it plays once per trigger.
		if (SagaMapManager.Instance.TriggerEpilogue) {
			SagaMapManager.Instance.TriggerEpilogue = false;
			GameObject movie = (GameObject) Instantiate (AssetManager.Instance.Load ("UI/Popup/PopupMovie/6_End"));
			movie.transform.SetParent (GameObject.Find ("Canvas").transform);
			GOMacros.SetScale (movie, 1f, 1f, 1f);
		}
		DailyManager.Instance.PopupDailyQuests (false);
	}

	void doTutorialPopup () {
		StartCoroutine (popupTutorial ());
	}

	/// <summary>
	/// Waits three frames after the movie closes, then creates the controls popup. Confirming it
	/// starts the tutorial, and cancel-out is off, so tapping the background does not dismiss it.
	/// </summary>
	IEnumerator popupTutorial () {
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		GameObject go = (GameObject)Instantiate (AssetManager.Instance.Load ("UI/Popup/PopupControls"), Vector3.zero, new Quaternion ());
		go.name = "PopupControls";
		go.transform.SetParent (GameObject.Find ("CanvasTransition").transform, false);
		go.GetComponent<PopupConfirmHandler> ().SetCallBacks (doTutorial, null);
		go.GetComponent<PopupConfirmHandler> ().SetCancelOut (false);
	}

	/// <summary>
	/// Sets FirstTutorial before loading the Tutorial scene, so the intro condition in Start is
	/// false on later visits to the map.
	/// </summary>
	void doTutorial () {
		GameManager.Instance.Mode = GameMode.ENDLESS;
		GameManager.Instance.FirstTutorial = true;
		GameObject.Find ("Main Camera").GetComponent<UISceneHandler> ().LoadNewSceneWithTransition ("Tutorial");
	}

	/// <summary>
	/// A node is open if its sector comes before the last one reached, the whole story is
	/// purchased, or that sector is purchased. For example, with _lastSector = 3, indexes 0 to 2
	/// are open and later ones are grey unless purchased.
	/// </summary>
	IEnumerator afterStart () {
		yield return new WaitForEndOfFrame ();
		SelectNode (_lastSector);
		Debug.Log ("Last Sector " + _lastSector);
		for (int i = 0; i < MapNodes.Count; i ++) {
			Debug.Log ("Visit Node " + i);
            bool r = SaveManager.Instance.GetStoryPurchased ();
            bool p = SagaMapManager.Instance.Sectors [i].purchased;
            if (i < _lastSector || r || p) {
				MapNodes [i].GetComponent<MapNodeHandler> ().VisitedDots ();
				MapNodes [i].transform.Find ("Stars").gameObject.SetActive (true);
				MapNodes [i].transform.Find ("Stars").Find ("1").gameObject.GetComponent <Image> ().sprite = AssetManager.Instance.LoadSprite ("UI/Map/icon_star_sml_empty");
				MapNodes [i].transform.Find ("Stars").Find ("2").gameObject.GetComponent <Image> ().sprite = AssetManager.Instance.LoadSprite ("UI/Map/icon_star_sml_empty");
				MapNodes [i].transform.Find ("Stars").Find ("3").gameObject.GetComponent <Image> ().sprite = AssetManager.Instance.LoadSprite ("UI/Map/icon_star_sml_empty");
				// Fills the small stars up to the sector average, so an average of 2 fills "1" and
				// "2".
				for (int j = 0; j < SagaMapManager.Instance.SectorAverageStars (i); j ++) {
                    string n = (j + 1).ToString ();
                    MapNodes [i].transform.Find ("Stars").Find (n).gameObject.GetComponent<Image> ().sprite = AssetManager.Instance.LoadSprite ("UI/Map/icon_star_sml_full");
                }
                MapNodes [i].transform.Find ("Image").gameObject.GetComponent <Image> ().color = Color.white;
                MapNodes [i].GetComponent<Button> ().interactable = true;
            } else {
				MapNodes [i].GetComponent<MapNodeHandler> ().StopDots ();
				MapNodes [i].transform.Find ("Stars").gameObject.SetActive (false);
                MapNodes [i].transform.Find ("Image").gameObject.GetComponent <Image> ().color = new Color (0.33f, 0.33f, 0.33f);
                MapNodes [i].GetComponent<Button> ().interactable = false;
            }
            // This check runs after the open or grey branch and overrides it. An unavailable
            // sector is darkened, loses its triggers and is disabled, even if it was purchased.
            if (!SaveManager.SectorAvailable(i+1)) {
				MapNodes [i].GetComponent<GenericButton> ().RemoveTriggers ();
				MapNodes [i].GetComponent<MapNodeHandler> ().StopDots ();
				MapNodes [i].transform.Find ("Stars").gameObject.SetActive (false);
                MapNodes[i].transform.Find("Image").gameObject.GetComponent<Image>().color = new Color(0.05f, 0.05f, 0.05f);
                MapNodes[i].GetComponent<Button>().interactable = false;
            }
			// Index _lastSector-1 is the current sector, whose outgoing dots are stopped. Index
			// _lastSector-2 is the previous sector, whose dots toward the current node start
			// blinking. With _lastSector = 3, index 1 blinks and index 2 stops.
			if (i == _lastSector - 1) {
				MapNodes [i].GetComponent<MapNodeHandler> ().StopDots ();
			}
			if (i == _lastSector - 2) {
				MapNodes [i].GetComponent<MapNodeHandler> ().StopDots ();
				MapNodes [i].GetComponent<MapNodeHandler> ().AnimateDots ();
			}
		}
    }

	void Update () {

	}

	/// <summary>
	/// i is one-based: only node i-1 shows its Ring and Glow. An i of 0, or one past the end of the
	/// list, turns them all off.
	/// </summary>
	public void SelectNode (int i) {
        for (int j = 0; j < MapNodes.Count; j ++) {
            if (j == i - 1) {
                MapNodes[j].transform.Find ("Ring").gameObject.SetActive (true);
                MapNodes[j].transform.Find ("Glow").gameObject.SetActive (true);
            } else {
                MapNodes[j].transform.Find ("Ring").gameObject.SetActive (false);
                MapNodes[j].transform.Find ("Glow").gameObject.SetActive (false);
            }
        }
    }

    /// <summary>
    /// Reloading the scene after saving rebuilds the map from the changed data.
    /// </summary>
    public void UnlockMap () {
        SagaMapManager.Instance.UnlockSectors ();
        SagaMapManager.Instance.SaveSectors ();
        SceneManager.LoadScene ("AgentAliens/MapScreen");
    }

    public void ResetMap () {
        SagaMapManager.Instance.ResetSectors ();
        SagaMapManager.Instance.SaveSectors ();
        SceneManager.LoadScene ("AgentAliens/MapScreen");
    }

    /// <summary>
    /// Moves progress to one level past the last sector's lastLevel, with 11 levels per sector.
    /// While the new level is 11 or less, it unlocks that level, logs its first unlock and raises
    /// lastLevel. For example, lastLevel 11 in sector 2 gives level 12, which moves on to sector 3,
    /// level 1. Saving happens in every case.
    /// </summary>
    public void AdvanceLevel () {
        int sector = SagaMapManager.Instance.LastSector;
        int level = SagaMapManager.Instance.Sectors [sector-1].lastLevel + 1;
        if (level <= 11) {
			SagaMapManager.SectorData sector_data = SagaMapManager.Instance.Sectors [sector-1];
			SagaMapManager.LevelData level_data = sector_data.levels[level - 1];
			if (!level_data.unlocked)
			{
				AnalyticsService.Manager.LogCampaignUnlock (sector, level);
			}
            level_data.unlocked = true;
            if (level > sector_data.lastLevel) {
                sector_data.lastLevel = level;
            }
            sector_data.levels [level-1] = level_data;
            SagaMapManager.Instance.Sectors [sector-1] = sector_data;
        }
        // Rolls over to the next sector only after level 11. Sector 6 never rolls over.
        if (level > 11 && sector != 6) {
            level = 1;
            sector ++;

            int si = sector - 1;
            SagaMapManager.SectorData sector_data = SagaMapManager.Instance.Sectors [si];
            SagaMapManager.LevelData level_data = sector_data.levels[level - 1];

            // Only a level not yet unlocked sets lastLevel to 1, so replaying a finished sector
            // does not lower its progress.
            if (!level_data.unlocked)
            {
                level_data.unlocked = true;
                sector_data.lastLevel = level;
                sector_data.unlocked = true;

                sector_data.unlocked = true;
            }
            
            // LastSector only ever grows here.
            if (SagaMapManager.Instance.LastSector < sector)
            {
                SagaMapManager.Instance.LastSector = sector;
            }

            sector_data.levels [level-1] = level_data;
            SagaMapManager.Instance.Sectors [si] = sector_data;
        }
        SagaMapManager.Instance.SaveSectors ();
    }
}
