/*
 * Tracks progress on seven fixed achievements, each with two count tiers and a parallel list of
 * coin rewards. The lazily created singleton builds the table and then fills each entry's progress
 * from SaveManager. Gameplay calls AddAchievementCounter, which adds to progress, queues coins
 * when a tier is hit exactly, and pops an on-screen notice. SaveAchievements later writes progress
 * back and credits the queued coins.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class AchievementManager {

	/// <summary>
	/// Value type, so a copy taken from the dictionary must be stored back after a change, or the
	/// change is lost. tiers and rewards match by index: rewards[i] is paid when progress reaches
	/// tiers[i].
	/// </summary>
	public struct AchievementData{
		public string id;
		public string name;
		public string description;
		public string icon;
		public List<int> tiers;
		public List<int> rewards;
		public int progress;

		public bool hidden;
		
		public void initTiers(params int[] ints){
			tiers = new List<int>();
			tiers.AddRange(ints);
		}

		public void initRewards(params int[] ints){
			rewards = new List<int>();
			rewards.AddRange(ints);
		}

		/// <summary>
		/// Returns the first tier not yet passed, or the last tier once progress exceeds them all.
		/// With tiers 150 and 300, progress 200 gives 300, and so does progress 400. Needs at least
		/// one tier.
		/// </summary>
		public int nearestTier(){
			for(int i=0; i<tiers.Count; i++){
				if(progress <= tiers[i]){
					return tiers[i];
				}
			}
			return tiers[tiers.Count-1];
		}
	}
	
	public static string ACHIEVEMENT_ELIMINATE = "Eliminate";
	public static string ACHIEVEMENT_CIVILIANS = "CollectCivs";
	public static string ACHIEVEMENT_OBJECTS = "DestroyObjects";
	public static string ACHIEVEMENT_UPGRADES = "PickUpgrades";
	public static string ACHIEVEMENT_MODS = "PickMods";
	public static string ACHIEVEMENT_STAGES = "ClearStages";
	public static string ACHIEVEMENT_BOSSES = "BossKill";

	static AchievementManager _instance;
	/// <summary>
	/// Created on first access, and init runs before the instance is returned, so progress is
	/// already loaded when callers get it.
	/// </summary>
	public static AchievementManager Instance{
		get{
			if(_instance == null){
				_instance = new AchievementManager();
				_instance.init();
			}
			return _instance;
		}
	}
	
	public AchievementManager(){
		Trace.Log("NEW ACHIEVEMENT MANAGER");
	}

	Dictionary<string, AchievementData> _achievements;
	public Dictionary<string, AchievementData> GetAchievements(){return _achievements;}
	/// <summary>
	/// Coins earned from tiers since the last SaveAchievements; they are credited only when that
	/// method runs.
	/// </summary>
	int _pendingRewards;

	public void init(){
		initAchievements();
		loadAchievements();
		_pendingRewards = 0;
	}

	/// <summary>
	/// Dictionary.Add throws on a repeated key, so each id constant must stay distinct.
	/// </summary>
	void initAchievements(){
		_achievements = new Dictionary<string, AchievementData>();

		AchievementData ad = new AchievementData();
		ad.id = ACHIEVEMENT_ELIMINATE;
		ad.name = LocalizableText.getLocalTextAt("achiev1_name");
		ad.description = LocalizableText.getLocalTextAt("achiev1_desc");
		ad.icon = "UI/Version6/achievement_eliminate";
		ad.initTiers(150, 300);
		ad.initRewards(250, 500);
		ad.hidden = false;
		_achievements.Add (ad.id, ad);

		ad = new AchievementData();
		ad.id = ACHIEVEMENT_CIVILIANS;
		ad.name = LocalizableText.getLocalTextAt("achiev2_name");
		ad.description = LocalizableText.getLocalTextAt("achiev2_desc");
		ad.icon = "UI/Version6/achievement_abduct";
		ad.initTiers(75, 150);
		ad.initRewards(100, 250);
		ad.hidden = false;
		_achievements.Add (ad.id, ad);

		ad = new AchievementData();
		ad.id = ACHIEVEMENT_OBJECTS;
		ad.name = LocalizableText.getLocalTextAt("achiev3_name");
		ad.description = LocalizableText.getLocalTextAt("achiev3_desc");
		ad.icon = "UI/Version6/achievement_destroy";
		ad.initTiers(250, 500);
		ad.initRewards(250, 500);
		ad.hidden = false;
		_achievements.Add (ad.id, ad);

		ad = new AchievementData();
		ad.id = ACHIEVEMENT_UPGRADES;
		ad.name = LocalizableText.getLocalTextAt("achiev4_name");
		ad.description = LocalizableText.getLocalTextAt("achiev4_desc");
		ad.icon = "UI/Version6/achievement_alienUP";
		ad.initTiers(50, 100);
		ad.initRewards(250, 500);
		ad.hidden = false;
		_achievements.Add (ad.id, ad);

		ad = new AchievementData();
		ad.id = ACHIEVEMENT_MODS;
		ad.name = LocalizableText.getLocalTextAt("achiev5_name");
		ad.description = LocalizableText.getLocalTextAt("achiev5_desc");
		ad.icon = "UI/Version6/achievement_fire";
		ad.initTiers(50, 100);
		ad.initRewards(250, 500);
		ad.hidden = false;
		_achievements.Add (ad.id, ad);

		ad = new AchievementData();
		ad.id = ACHIEVEMENT_STAGES;
		ad.name = LocalizableText.getLocalTextAt("achiev6_name");
		ad.description = LocalizableText.getLocalTextAt("achiev6_desc");
		ad.icon = "UI/Version6/achievement_stagecleared";
		ad.initTiers(100, 200);
		ad.initRewards(250, 500);
		ad.hidden = false;
		_achievements.Add (ad.id, ad);

		ad = new AchievementData();
		ad.id = ACHIEVEMENT_BOSSES;
		ad.name = LocalizableText.getLocalTextAt("achiev7_name");
		ad.description = LocalizableText.getLocalTextAt("achiev7_desc");
		ad.icon = "UI/Version6/achievement_boss";
		ad.initTiers(10, 25);
		ad.initRewards(250, 500);
		ad.hidden = false;
		_achievements.Add (ad.id, ad);
	}

	void loadAchievements(){
		// Progress is set on a copy of each struct and gathered into a new dictionary that
		// replaces the old one, rather than writing into _achievements while it is being
		// enumerated.
		Dictionary<string, AchievementData> tempDict = new Dictionary<string, AchievementData>();
		foreach (KeyValuePair<string, AchievementData> entry in _achievements){
			AchievementData d = entry.Value;
			d.progress = SaveManager.Instance.LoadAchievementProgress(entry.Value.id);
			tempDict.Add(entry.Key, d);
		}
		_achievements = tempDict;
	}

	public void SaveAchievements(){
		foreach (KeyValuePair<string, AchievementData> entry in _achievements){
			SaveManager.Instance.SaveAchievementProgress(entry.Value.id, entry.Value.progress);
		}
		// Queued coins are credited here and then reset to zero, so each tier reward is added
		// once. Analytics logs only a positive amount.
		SaveManager.Instance.AddCoins(_pendingRewards);
		if(_pendingRewards>0){
			AnalyticsService.Manager.LogSessionCoins (_pendingRewards, (int)GameManager.Instance.Mode, GameManager.Instance.GetGameModeLevel ());
		}
		_pendingRewards = 0;
	}

	public void AddAchievementCounter(string id, int i){
		AchievementData ad = _achievements[id];
		ad.progress += i;
		_achievements[id] = ad;

		bool didAchieve = false;
		// A tier counts only when progress lands exactly on it. With tiers 150 and 300, going from
		// 149 to 150 queues rewards[0] = 250 coins.
		for(int i2=0; i2<ad.tiers.Count; i2++){
			if(ad.progress == ad.tiers[i2]){
				didAchieve = true;
				_pendingRewards += ad.rewards[i2];
				break;
			}
		}
		// A notice appears at every multiple of 10 below the last tier, or on a tier hit. For the
		// boss entry (tiers 10 and 25), 10 and 25 are tier hits, 20 shows a notice without coins,
		// and 30 shows nothing. The platform achievement is incremented only alongside a notice.
		if((ad.progress%10==0 && ad.progress<ad.tiers[ad.tiers.Count-1]) | didAchieve){
			popNotif(id, didAchieve);
			GameServicesService.Manager.IncrementAchievement(id);
		}
	}

	public void UpdatePrefab(GameObject pref, string id){
		AchievementData ad = _achievements[id];
		pref.transform.Find("Name").GetComponent<Text>().text = ad.name;
		pref.transform.Find("Description").GetComponent<Text>().text = ad.description;
		pref.transform.Find("Icon").GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite(ad.icon);
        pref.transform.Find("Icon").GetComponent<Image>().SetNativeSize();
        GOMacros.SetScale(pref.transform.Find("Icon").gameObject, 0.7f, 0.7f, 0.7f);

		// Shows the first tier still above progress, so a progress equal to a tier counts as
		// reached. Tiers 75 and 150 with progress 100 give Coins "250", Progress "100/150" and a
		// bar scaled to 0.67. Once all tiers are reached, the last pass hides the coins, clamps
		// 160 to "150/150" and turns the full bar green.
		for(int i=0; i<ad.tiers.Count; i++){
			if(ad.progress<ad.tiers[i]){
				pref.transform.Find("Coins").GetComponent<Text>().text = "" + ad.rewards[i];
				pref.transform.Find("Progress").GetComponent<Text>().text = ad.progress + "/" + ad.tiers[i];
				GOMacros.SetScale(pref.transform.Find("Bar").gameObject, (float)ad.progress/(float)ad.tiers[i], 1, 1);
				break;
			}else if(i==ad.tiers.Count-1){
				pref.transform.Find("Coins").GetComponent<Text>().text = "";
				pref.transform.Find("CoinsBG").gameObject.SetActive(false);
				int execProgress = Mathf.Min(ad.progress, ad.tiers[i]);
				pref.transform.Find("Progress").GetComponent<Text>().text = execProgress+ "/" + ad.tiers[i];
				GOMacros.SetScale(pref.transform.Find("Bar").gameObject, 1, 1, 1);
				GOMacros.SetColor(pref.transform.Find("Bar").gameObject, 0, 255, 0, 255);
			}
		}
	}
	
	/// <summary>
	/// The notice is reset to y 60, tweened to y -60 over 0.33 s, and sent back after 3.33 s. It is
	/// filled after progress has already changed, so hitting 150 of tiers 150 and 300 shows
	/// "150/300".
	/// </summary>
	void popNotif(string id, bool didAchieve){
		GameObject notif = GameObject.Find("CanvasUI").transform.Find("AchievementNotif").gameObject;
		if(notif!=null){
			Vector2 v = notif.GetComponent<RectTransform>().anchoredPosition;
			v.y = 60;
			notif.GetComponent<RectTransform>().anchoredPosition = v;
			LeanTween.move(notif.GetComponent<RectTransform>(), new Vector3(677, -60, 0), 0.33f);
			LeanTween.move(notif.GetComponent<RectTransform>(), new Vector3(677, 60, 0), 0.33f).setDelay(3.33f);
			UpdatePrefab(notif, id);
			notif.SetActive(true);
			if(didAchieve){
				GameObject achieve = GameObject.Find("CanvasUI").transform.Find("AchievementUnlocked").gameObject;
				achieve.SetActive(true);
				LeanTween.delayedCall(3.33f, delegate(){
					achieve.SetActive(false);
				});
			}
		}
	}

}
