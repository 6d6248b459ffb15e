/*
 * Drives one level button on the level-select popup. UpdateStars shows three star images, filled
 * up to the saved star count, and makes the button clickable. LockStars hides the stars, shows a
 * lock and disables the button. Sector and Level are one-based and index SagaMapManager's sector
 * and level arrays after subtracting one.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelButtonHandler : MonoBehaviour {
    
    public int Sector = 0;
    public int Level = 0;

    void Start () {
	}
	
	void Update () {

	}

    /// <summary>
    /// Resets all three stars to empty before filling the first data.stars of them, so a button
    /// reused for another sector drops stars from its previous display. For example, stars = 2
    /// fills children "1" and "2" and leaves "3" empty.
    /// </summary>
    public void UpdateStars () {
        Application.CanStreamedLevelBeLoaded (GameManager.Instance.GetCampaignPath (Sector, Level));
        // Sector and Level must both be at least 1 here, or the index becomes -1.
        SagaMapManager.LevelData data = SagaMapManager.Instance.Sectors [Sector-1].levels [Level-1];
        gameObject.transform.Find ("1").gameObject.SetActive (true);
        gameObject.transform.Find ("2").gameObject.SetActive (true);
        gameObject.transform.Find ("3").gameObject.SetActive (true);
        gameObject.transform.Find ("Lock").gameObject.SetActive (false);
        gameObject.transform.Find ("1").gameObject.GetComponent<Image> ().sprite = AssetManager.Instance.LoadSprite ("UI/Map/asset_star_empty");
        gameObject.transform.Find ("2").gameObject.GetComponent<Image> ().sprite = AssetManager.Instance.LoadSprite ("UI/Map/asset_star_empty");
        gameObject.transform.Find ("3").gameObject.GetComponent<Image> ().sprite = AssetManager.Instance.LoadSprite ("UI/Map/asset_star_empty");
        for (int i = 0; i < data.stars; i ++) {
            string n = (i+1).ToString ();
            gameObject.transform.Find (n).gameObject.GetComponent<Image> ().sprite = AssetManager.Instance.LoadSprite ("UI/Map/asset_star_full");
        }
        // Re-enables the button, undoing an earlier LockStars on the same button.
        gameObject.GetComponent<Button> ().interactable = true;
    }

    public void LockStars () {
        gameObject.transform.Find ("1").gameObject.SetActive (false);
        gameObject.transform.Find ("2").gameObject.SetActive (false);
        gameObject.transform.Find ("3").gameObject.SetActive (false);
        gameObject.transform.Find ("Lock").gameObject.SetActive (true);
        gameObject.GetComponent<Button> ().interactable = false;
    }
}
