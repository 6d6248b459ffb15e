using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lazily created singleton holding campaign progress: 6 sectors of 11 levels, numbered from 1 and
/// stored at index number minus 1. Kept in PlayerPrefs through DataMaskManager like SaveManager.
/// Sector 1 is free; a later sector opens only when the full story or that sector is bought.
/// </summary>
public class SagaMapManager
{
	private int SECTOR_COUNT = 6;
	private int LEVEL_COUNT = 11;
	private int FREE_SECTORS = 1;

	// Persistence
	private string LAST_SECTOR = "LAST_SECTOR";
	private string SECTOR = "SECTOR";

	/// <summary>
	/// Value type: edit a copy, then store it back into Sectors before SaveSectors.
	/// </summary>
	public struct LevelData
	{
		public int index;
		public bool unlocked;
		public int stars;
		public int score;
		public string dialogSpeaker;
		public string dialogText;

		/// <summary>
		/// Only ever raises the stored score.
		/// </summary>
		public void setHighScore(int s)
		{
			if (s > score)
				score = s;
		}
	}

	/// <summary>
	/// Value type like LevelData. The levels list is shared between copies.
	/// </summary>
	public struct SectorData
	{
		public int index;
		public bool unlocked;
		public bool purchased;
		public int lastLevel;
		public bool didDialog;
		public string dialogSpeaker;
		public string dialogText;
		public List<LevelData> levels;
	}

	public List<SectorData> Sectors;
	public int LastSector;

	// Set when the story ends; the map screen and the main menu each clear their own flag.
	public bool TriggerEpilogue;
	public bool TriggerPostCredits;

	private static SagaMapManager _instance;
	public static SagaMapManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new SagaMapManager();
				_instance.init();
			}
			return _instance;
		}
	}

	public SagaMapManager()
	{
		Trace.Log("NEW SAGA MAP MANAGER");
	}

	/// <summary>
	/// The next Instance read builds a fresh manager that loads the stored progress again.
	/// </summary>
	public void SelfDestruct()
	{
		_instance = null;
	}

	public void init()
	{
		loadSectors();
		initLevelDialogs();
	}

	private string sectorKey(int sector, string field)
	{
		return SECTOR + sector + "_" + field;
	}

	private string levelKey(int sector, int level, string field)
	{
		return SECTOR + sector + "_LEVEL" + level + "_" + field;
	}

	/// <summary>
	/// Fresh progress: only sector 1 and its first level are open. lastLevel starts at 1 everywhere,
	/// so a bought sector offers its first level.
	/// </summary>
	private void loadSectors()
	{
		Sectors = new List<SectorData>();
		for (int s = 1; s <= SECTOR_COUNT; s++)
		{
			SectorData sector = new SectorData();
			sector.index = s;
			sector.unlocked = DataMaskManager.GetDecryptedInt(sectorKey(s, "UNLOCKED"), s == 1 ? 1 : 0) == 1;
			sector.purchased = DataMaskManager.GetDecryptedInt(sectorKey(s, "PURCHASED"), 0) == 1;
			sector.lastLevel = DataMaskManager.GetDecryptedInt(sectorKey(s, "LAST_LEVEL"), 1);
			sector.didDialog = DataMaskManager.GetDecryptedInt(sectorKey(s, "DIALOG"), 0) == 1;
			sector.levels = new List<LevelData>();
			for (int l = 1; l <= LEVEL_COUNT; l++)
			{
				LevelData level = new LevelData();
				level.index = l;
				level.unlocked = DataMaskManager.GetDecryptedInt(levelKey(s, l, "UNLOCKED"), (s == 1 && l == 1) ? 1 : 0) == 1;
				level.stars = DataMaskManager.GetDecryptedInt(levelKey(s, l, "STARS"), 0);
				level.score = DataMaskManager.GetDecryptedInt(levelKey(s, l, "SCORE"), 0);
				sector.levels.Add(level);
			}
			Sectors.Add(sector);
		}
		LastSector = DataMaskManager.GetDecryptedInt(LAST_SECTOR, 1);
	}

	/// <summary>
	/// Fills the dialog texts in the current language; LocalizableText calls it again when the
	/// language changes.
	/// </summary>
	public void initLevelDialogs()
	{
		for (int s = 0; s < Sectors.Count; s++)
		{
			SectorData sector = Sectors[s];
			sector.dialogSpeaker = "UI/Dialog/alienguy_ex1";
			sector.dialogText = LocalizableText.getLocalTextAt("sector" + (s + 1) + "_dialog");
			for (int l = 0; l < sector.levels.Count; l++)
			{
				LevelData level = sector.levels[l];
				level.dialogSpeaker = "UI/Dialog/alienguy_ex1";
				level.dialogText = LocalizableText.getLocalTextAt("sector" + (s + 1) + "_level" + (l + 1) + "_dialog");
				sector.levels[l] = level;
			}
			Sectors[s] = sector;
		}
	}

	public void SaveSectors()
	{
		for (int s = 1; s <= Sectors.Count; s++)
		{
			SectorData sector = Sectors[s - 1];
			DataMaskManager.SetEncryptedInt(sectorKey(s, "UNLOCKED"), sector.unlocked ? 1 : 0);
			DataMaskManager.SetEncryptedInt(sectorKey(s, "PURCHASED"), sector.purchased ? 1 : 0);
			DataMaskManager.SetEncryptedInt(sectorKey(s, "LAST_LEVEL"), sector.lastLevel);
			DataMaskManager.SetEncryptedInt(sectorKey(s, "DIALOG"), sector.didDialog ? 1 : 0);
			for (int l = 1; l <= sector.levels.Count; l++)
			{
				LevelData level = sector.levels[l - 1];
				DataMaskManager.SetEncryptedInt(levelKey(s, l, "UNLOCKED"), level.unlocked ? 1 : 0);
				DataMaskManager.SetEncryptedInt(levelKey(s, l, "STARS"), level.stars);
				DataMaskManager.SetEncryptedInt(levelKey(s, l, "SCORE"), level.score);
			}
		}
		DataMaskManager.SetEncryptedInt(LAST_SECTOR, LastSector);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Back to fresh progress in memory, dialogs included; SaveSectors stores it.
	/// </summary>
	public void ResetSectors()
	{
		for (int s = 0; s < Sectors.Count; s++)
		{
			SectorData sector = Sectors[s];
			sector.unlocked = s == 0;
			sector.purchased = false;
			sector.lastLevel = 1;
			sector.didDialog = false;
			for (int l = 0; l < sector.levels.Count; l++)
			{
				LevelData level = sector.levels[l];
				level.unlocked = s == 0 && l == 0;
				level.stars = 0;
				level.score = 0;
				sector.levels[l] = level;
			}
			Sectors[s] = sector;
		}
		LastSector = 1;
	}

	/// <summary>
	/// Opens every sector and level on the map. Purchases are left as they are, so bought sectors
	/// still gate play through CheckPurchaseMap.
	/// </summary>
	public void UnlockSectors()
	{
		for (int s = 0; s < Sectors.Count; s++)
		{
			SectorData sector = Sectors[s];
			sector.unlocked = true;
			sector.lastLevel = sector.levels.Count;
			for (int l = 0; l < sector.levels.Count; l++)
			{
				LevelData level = sector.levels[l];
				level.unlocked = true;
				sector.levels[l] = level;
			}
			Sectors[s] = sector;
		}
		LastSector = Sectors.Count;
	}

	/// <summary>
	/// i is the 0-based sector index. Whole stars over all its levels, rounded down.
	/// </summary>
	public int SectorAverageStars(int i)
	{
		int total = 0;
		foreach (LevelData level in Sectors[i].levels)
		{
			total += level.stars;
		}
		return total / Sectors[i].levels.Count;
	}

	/// <summary>
	/// sector is 1-based. Returns true when it may be played now. Otherwise the story purchase popup
	/// opens and false is returned; the popup runs success only after a real purchase (the story
	/// through IAPManager, or the sector for coins), and fail when it is closed.
	/// </summary>
	public bool CheckPurchaseMap(System.Action success, System.Action fail, int sector)
	{
		if (sector <= FREE_SECTORS || SaveManager.Instance.GetStoryPurchased() || Sectors[sector - 1].purchased)
		{
			return true;
		}

		GameObject popup = (GameObject)GameObject.Instantiate(AssetManager.Instance.Load("UI/Popup/PopupPurchaseStory"), Vector3.zero, default(Quaternion));
		popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
		popup.GetComponent<PopupPurchaseStoryHandler>().SetCallBacks(success, fail, sector);
		return false;
	}
}
