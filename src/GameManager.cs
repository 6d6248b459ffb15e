/*
 * Singleton that runs a play session: it starts each game mode, builds the player character from
 * saved character data, and prepares each scene as it loads. Every start method resets the room
 * generator settings, creates the starting alien and loads a scene. OnSceneStart must then run in
 * that scene: it generates or finds the layout, places the carried aliens at the entrance and
 * caches the stage objects. OnSceneEnd relies on those cached objects and hands control to the
 * next level, while updateGeneratorSettings and updateEnemyLevels raise difficulty from
 * LevelScale. The score is stored masked, and EndScores and OnGameOver bank it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager{

    /// <summary>
    /// The constructor only logs. Instance calls init right afterwards, so a manager made directly
    /// with new has null lists until init runs.
    /// </summary>
    public GameManager()
    {
        Trace.Log("NEW GAME MANAGER");
    }

    /// <summary>
    /// Index into SaveManager.Instance.CharData; every start method passes it to CreateAlien.
    /// </summary>
    private int  _startingCharacter;

	/// <summary>
	/// Player objects carried between scenes. CreateAlien or OnSceneEnd fills it, and OnSceneStart
	/// places and activates each entry.
	/// </summary>
	private List<GameObject> _aliens;
	/// <summary>
	/// Stage art number used in background and atlas paths. Random draws give 1 to 5, and campaign
	/// code sets it to the sector number.
	/// </summary>
	public int TileSet = 1;
	private Scene _currentScene;
	/// <summary>
	/// Level start position, taken from the generator or from the scene's Entrance object;
	/// LastCheckpoint starts from the same value.
	/// </summary>
	private Vector3 _entrance;

	//Mode will determine floor generation + level flow
	public GameMode Mode;

	//Moved these items from GameSettings.cs
	//SectorIsland-> CurrentSector
	//LevelIsland-> CurrentLevel
	public int CurrentSector;

	//Arcade additions
	//Current Checkpoint-> CurrentCheckpoint
	public Vector3 LastCheckpoint;

	//Moved these items from GeneratorDefault.cs
	private GameObject _gameStage;
	private GameObject _innerArea;
	private GameObject _outerArea;

	/// <summary>
	/// Room generator settings. initRoomGen resets them, updateGeneratorSettings steps them by
	/// LevelScale, and generateCurrentRoom copies them onto the RoomManager.
	/// </summary>
	public float EnemyBias;
	public List<RoomManager.EnemySpawn> EnemyList;
	public int SpawnMin;
	public int SpawnMax;
	public float SensorBias;
	public float ReactorBias;
	public int WidthMin;
	public int WidthMax;
	public int HeightMin;
	public int HeightMax;
	public int RoomsMin;
	public int RoomsMax;
	public int EnemiesMin;
	public int EnemiesMax;
	public float ObstacleBias;
	public float HorizontalRoomBias;
	public float RescueBias;

	public int ScoutLevel;
	public int SoldierLevel;
	public int TankLevel;
	public int HeliLevel;
	public int AlarmLevel;

	//Score controlling vars
	private int _maskedScore;
	public int CurrentLevel;
	public int SkippedLevels;
	public float CoinMultiplier;
	public bool ShowAchievements;

	//Moved these items from MainMenu.cs
	public bool GameStarted;
	public bool FirstTutorial;

	/// <summary>
	/// The score is only ever held masked. Reads and writes go through DataMaskManager, so
	/// _maskedScore is never used as a plain number.
	/// </summary>
	public void SetCurrentScore(int i)
	{
		_maskedScore = DataMaskManager.Mask(i);
	}

	public void AddCurrentScore(int i)
	{
		// Unmask, add, then mask again; the stored form is never added to directly.
		_maskedScore = DataMaskManager.Mask(DataMaskManager.Unmask(_maskedScore) + i);
	}

	public int GetCurrentScore()
	{
		return DataMaskManager.Unmask(_maskedScore);
	}


	private static GameManager _instance;

	/// <summary>
	/// Lazily creates the single manager and runs init on first access, so the defaults are in
	/// place before any caller reads a field.
	/// </summary>
	public static GameManager Instance {
		get 
		{
			if (_instance == null)
			{
				_instance = new GameManager();
				_instance.init();
			}

			return _instance; 
		}
	}

	/// <summary>
	/// Clearing the static reference makes the next Instance access build and init a fresh manager;
	/// anything still holding the old one keeps its state.
	/// </summary>
	public void SelfDestruct()
	{
		_instance = null;
	}

	//Init Function
	public void init()
	{
		// Setup consists only of the generator defaults; mode and sector are set later by the
		// start methods.
		initRoomGen();
	}

	public void SetStarter(int i)
	{
		_startingCharacter = i;
	}

	public int GetStarter()
	{
		return _startingCharacter;
	}

	/// <summary>
	/// Restores level 1 defaults: empty alien and enemy lists, zero enemy levels, score 0 and a
	/// random TileSet. Mode is left untouched, so callers set it before this when LevelScale must
	/// see the new mode.
	/// </summary>
	private void initRoomGen()
	{
		_aliens = new List<GameObject>();
		EnemyBias = 0.85f;
		EnemyList = new List<RoomManager.EnemySpawn>();
		SpawnMin = 1;
		SpawnMax = 1;
		SensorBias = -0.25f;
		ReactorBias = -0.6f;
		WidthMin = 18;
		WidthMax = 18;
		HeightMin = 2;
		HeightMax = 8;
		RoomsMin = 5;
		RoomsMax = 5;
		EnemiesMin = 3;
		EnemiesMax = 3;
		ObstacleBias = 0.2f;
		HorizontalRoomBias = 0.55f;
		RescueBias = 0.35f;
		ScoutLevel = 0;
		SoldierLevel = 0;
		TankLevel = 0;
		HeliLevel = 0;
		AlarmLevel = 0;
		CurrentLevel = 1;
		SetCurrentScore(0);
		// Random.Range with int bounds excludes the maximum, so TileSet becomes 1 to 5.
		TileSet = UnityEngine.Random.Range(1, 6);
		
	}

	/// <summary>
	/// Builds one character from CharData[index], kept across scene loads and left inactive until
	/// OnSceneStart or ContinueAlien turns it on. The index must be valid for CharData.
	/// </summary>
	public GameObject CreateAlien(int index)
	{
		GameObject alien = (GameObject)GameObject.Instantiate(Resources.Load("PlayerSprite"), Vector3.zero, default(Quaternion));
		alien.SetVisible(false);
		UnityEngine.Object.DontDestroyOnLoad(alien);
		// DontDestroyOnLoad is applied while the object is still a root, before any later
		// SetParent.
		alien.SetActive(false);

		//the control components in character sprite prefab !!!
		UnityEngine.Object.Destroy(alien.GetComponent<ShootBase>());
        
        //Character data blueprint in json
		SaveManager.CharacterData data = SaveManager.Instance.CharData[index];
		// The index is recorded so AlienIndices can map live objects back to character data.
		alien.GetComponent<CharControl>().DataIndex = index;

		//Animation layer
		alien.GetComponentInChildren<Animator>(true).runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(data.animator_key);

		//set sprite holder here for the time being
		alien.GetComponentInChildren<SpriteRenderer>(true).sprite = Resources.Load<Sprite>(data.sprite_key);

		//set for detection in asset manager
		alien.GetComponent<PreloadInterface>().PreloadFolders.Add(data.textures_folder);

        alien.name = data.name;
		
		//any additional controllers we have sets of such as poison, superpower etc. made from objects (class extenders are deprecated in preference for decorators on control class)
		foreach (string component in data.components)
		{
			// Each name is resolved with Type.GetType, so every entry in data.components must name
			// a component type reachable that way.
			alien.AddComponent(Type.GetType(component));
		}
        
        //Set new dragon-bones animation layer - we prefer after other assets loaded
        alien.GetComponentInChildren<Animator>(true).enabled = true;
        // The plain sprite is cleared and a DragonBonesSprite is added on
        // HeadRotation/PlayerSprite; both child names must exist on the prefab.
        alien.GetComponentInChildren<SpriteRenderer>(true).sprite = null;
        DragonBonesSprite dbs = alien.transform.Find("HeadRotation")
            .Find("PlayerSprite").gameObject.AddComponent<DragonBonesSprite>();
		// Indices 0 to 13 each get a bone path, vertical offset and scale. Any other index keeps
		// the new component's defaults.
		if (index == 0)
		{
			dbs.DragonBonesPath = "Sprites/Aliens/Eddie/DragonBones";
			dbs.OffsetPos = new Vector3(0f, -1.25f, 0f);
            dbs.Scale = new Vector3(0.8f, 0.8f, 0f);
		}

        if (index == 1)
		{
            dbs.DragonBonesPath = "Sprites/Aliens/Rifle/DragonBones";
			dbs.OffsetPos = new Vector3(0f, -1.25f, 0f);
            dbs.Scale = new Vector3(0.8f, 0.8f, 0f);
		}

        if (index == 2)
		{
            dbs.DragonBonesPath = "Sprites/Aliens/Missile/DragonBones";
			dbs.OffsetPos = new Vector3(0f, -1.25f, 0f);
            dbs.Scale = new Vector3(0.8f, 0.8f, 0f);
		}

		if (index == 3)
		{
            dbs.DragonBonesPath = "Sprites/Aliens/Tank/DragonBones";
			dbs.OffsetPos = new Vector3(0f, -1.35f, 0f);
            dbs.Scale = new Vector3(0.8f, 0.8f, 0f);
		}

		if (index == 4)
		{
            dbs.DragonBonesPath = "Sprites/Aliens/Sniper/DragonBones";
			dbs.OffsetPos = new Vector3(0f, -1.25f, 0f);
            dbs.Scale = new Vector3(0.8f, 0.8f, 0f);
		}

		if (index == 5)
		{
            dbs.DragonBonesPath = "Sprites/Aliens/Energy/DragonBones";
			dbs.OffsetPos = new Vector3(0f, -1.3f, 0f);
            dbs.Scale = new Vector3(0.6f, 0.6f, 0f);
		}

		if (index == 6)
		{
            dbs.DragonBonesPath = "Sprites/Aliens/Geist/DragonBones";
			dbs.OffsetPos = new Vector3(0f, -1.3f, 0f);
            dbs.Scale = new Vector3(0.8f, 0.8f, 0f);
		}

		if (index == 7)
		{
            dbs.DragonBonesPath = "Sprites/Aliens/Cov/DragonBones";
			dbs.OffsetPos = new Vector3(0f, -1.35f, 0f);
            dbs.Scale = new Vector3(0.8f, 0.8f, 0f);
		}

		if (index == 8)
		{
            dbs.DragonBonesPath = "Sprites/Aliens/Fire/DragonBones";
			dbs.OffsetPos = new Vector3(0f, -1.3f, 0f);
            dbs.Scale = new Vector3(0.8f, 0.8f, 0f);
		}

		if (index == 9)
		{
            dbs.DragonBonesPath = "Sprites/Aliens/Bomb/DragonBones";
			dbs.OffsetPos = new Vector3(0f, -1.2f, 0f);
            dbs.Scale = new Vector3(0.8f, 0.8f, 0f);
		}

		if (index == 10)
		{
            dbs.DragonBonesPath = "Sprites/Aliens/Buzz/DragonBones";
			dbs.OffsetPos = new Vector3(0f, -1.25f, 0f);
            dbs.Scale = new Vector3(0.7f, 0.7f, 0f);
		}

		if (index == 11)
		{
            dbs.DragonBonesPath = "Sprites/Aliens/Razor/DragonBones";
			dbs.OffsetPos = new Vector3(0f, -1.3f, 0f);
            dbs.Scale = new Vector3(0.8f, 0.8f, 0f);
		}

		if (index == 12)
		{
            dbs.DragonBonesPath = "Sprites/Aliens/Goblyn/DragonBones";
			dbs.OffsetPos = new Vector3(0f, -1.3f, 0f);
            dbs.Scale = new Vector3(0.9f, 0.9f, 0f);
		}

		if (index == 13)
		{
            dbs.DragonBonesPath = "Sprites/Aliens/Tron/DragonBones";
			dbs.OffsetPos = new Vector3(0f, -1.3f, 0f);
            dbs.Scale = new Vector3(0.8f, 0.8f, 0f);
		}

        return alien;
	}

	/// <summary>
	/// Respawns the starting character at LastCheckpoint after losing, replacing whatever _aliens
	/// held. It retargets the camera and the power list, which must exist in the current scene as
	/// GameStage and CanvasUI/Power List.
	/// </summary>
	public void ContinueAlien()
	{
		_aliens.Clear();
		GameObject kid = CreateAlien(_startingCharacter);
		kid.SetVisible(true);
		kid.SetActive(true);
		kid.transform.SetParent(GameObject.Find("GameStage").transform);
		kid.transform.position = LastCheckpoint;
		kid.GetComponent<Entity>().ResetEntity();
		_aliens.Add(kid);
		Camera.main.GetComponent<CameraTarget>().TargetObject = kid;
		GameObject.Find("CanvasUI").transform.Find("Power List").GetComponent<PowerListHandler>().AddSource(kid);
	}

	//SCENE CONTROL FUNCTIONS//
	public int GetGameModeLevel()
	{
		// Campaign levels encode the sector in the hundreds; sector 2, level 5 gives 205. Every
		// other mode reports CurrentLevel.
		if (Mode == GameMode.CAMPAIGN)
			return CurrentSector * 100 + CurrentLevel;
		return CurrentLevel;
	}

	/// <summary>
	/// Mode is set before initRoomGen and updateGeneratorSettings, so LevelScale already reads
	/// endless progress. The first call applies level 1's step.
	/// </summary>
	public void StartNewEndlessGame()
	{
		CurrentLevel = 1;
		CurrentSector = 0;
		GameStarted = false;
		Mode = GameMode.ENDLESS;
		initRoomGen();
		updateGeneratorSettings(); //update level stats to current level
		_aliens.Clear();
		_aliens.Add(CreateAlien(_startingCharacter));
        
        AnalyticsService.Manager.LogAlienStart(_aliens[0].name, (int)Mode, Mathf.Max(SkippedLevels, 1));

		// Replays the per-level step once per skipped level, so the generator state matches having
		// played through. With SkippedLevels 8, CurrentLevel goes from 1 to 8 in seven steps; with
		// 0 or 1 the loop does nothing.
		for (int i = CurrentLevel; i < SkippedLevels; i++)
		{
			CurrentLevel++;
			updateGeneratorSettings();
		}

		loadRandomRoom();

        // A multiplier of one quarter per skipped level, for example 8 skipped gives 2.0.
        // SkippedLevels is then cleared so the next game starts unskipped.
        CoinMultiplier = SkippedLevels / 4f;
		SkippedLevels = 0;
		ShowAchievements = true;
	}
    
	/// <summary>
	/// GetCampaignPath(2, 5) gives "Sectors/Sector2/S2L5".
	/// </summary>
	public string GetCampaignPath(int sector, int level)
	{
		return "Sectors/Sector" + sector + "/S" + sector + "L" + level;
	}
    

	/// <summary>
	/// Mode is not assigned here. The generator step runs before sector and level are set, so
	/// LevelScale uses the Mode and CurrentSector already held.
	/// </summary>
	public void StartNewCampaignGame(int sector, int level)
	{
		initRoomGen();
		updateGeneratorSettings();
		CurrentSector = sector;
		CurrentLevel = level;
		// Campaign stage art follows the sector number.
		TileSet = CurrentSector;
		CoinMultiplier = 0;
        
		if (CurrentSector == 1 && CurrentLevel == 1)
		{
			AnalyticsService.Manager.LogFTUEGeneric("Start 1-1");
		}    

		_aliens.Clear();
		_aliens.Add(CreateAlien(_startingCharacter));
        AnalyticsService.Manager.LogAlienStart(_aliens[0].name, (int)Mode, GetGameModeLevel());
		ShowAchievements = true;

		//Loads scene/changes active scene variable
		startCampaignScene ();
	}

	/// <summary>
	/// OnGameOver destroys the current aliens and banks any nonzero score before a fresh starting
	/// character is made.
	/// </summary>
	public void RestartCampaignLevel()
	{
		TileSet = CurrentSector;
		GameStarted = false;
		OnGameOver ();
		_aliens.Clear();
		_aliens.Add(CreateAlien(_startingCharacter));
        // This analytics level is (sector - 1) * 10 + level, for example sector 2, level 3 gives
        // 13. It differs from GetGameModeLevel.
        AnalyticsService.Manager.LogAlienStart(_aliens[0].name, (int)Mode, (CurrentSector-1) * 10 + CurrentLevel);
		ShowAchievements = true;

		GameStarted = false;

		//Loads scene/changes active scene variable
		startCampaignScene();
	}

	/// <summary>
	/// Unlocks the level after the current one in SagaMapManager and saves. Sectors are 1-based
	/// with eleven levels each, level 11 being the generated boss level.
	/// </summary>
	public void UpdateCampaignLevels()
	{
		int nextLvl = CurrentLevel + 1;
		int nextSector = CurrentSector;

		Debug.Log("UPDATE LEVELS NEXT " + nextSector + " " + nextLvl);

		// Within a sector, the next level is unlocked and lastLevel is raised. The unlock is
		// logged only the first time.
		if (nextLvl <= 11)
		{
			SagaMapManager.SectorData sectorData = SagaMapManager.Instance.Sectors[nextSector - 1];
			SagaMapManager.LevelData levelData = sectorData.levels[nextLvl - 1];

			if (!levelData.unlocked)
			{
				AnalyticsService.Manager.LogCampaignUnlock(nextSector, nextLvl);
			}

			levelData.unlocked = true;
			if (nextLvl > sectorData.lastLevel)
				sectorData.lastLevel = nextLvl;
            
			// The edited copies are stored back into the arrays so the changes persist even if the
			// data types are values.
			sectorData.levels[nextLvl - 1] = levelData;
			SagaMapManager.Instance.Sectors[nextSector - 1] = sectorData;
		}

		// Finishing level 11 of sectors 1 to 4 unlocks the story alien and level 1 of the next
		// sector. After sector 5, level 11, neither branch runs and only the save happens.
		if (nextLvl > 11 && nextSector != 5)
		{
            GameEventManager.Instance.StoryUnlockAlien(CurrentSector);

			nextLvl = 1;
			nextSector++;

			// This is the zero-based index of the new sector, not of the one just finished.
			int priorSectorsIndex = nextSector - 1;

			SagaMapManager.SectorData sectorData = SagaMapManager.Instance.Sectors[priorSectorsIndex];
			SagaMapManager.LevelData levelData = sectorData.levels[nextLvl - 1];

			if (!levelData.unlocked)
			{
				AnalyticsService.Manager.LogCampaignUnlock(nextSector, nextLvl);

				levelData.unlocked = true;
				if (nextLvl > sectorData.lastLevel)
					sectorData.lastLevel = nextLvl;
				sectorData.unlocked = true;
			}

			Debug.Log("NEXT " + nextSector);
			Debug.Log("STORED " + SagaMapManager.Instance.LastSector);

			// LastSector only ever increases, so replaying an earlier sector does not lower it.
			if (SagaMapManager.Instance.LastSector < nextSector)
			{
				SagaMapManager.Instance.LastSector = nextSector;
				Debug.Log("UPDATED " + SagaMapManager.Instance.LastSector);
			}

			sectorData.levels[nextLvl - 1] = levelData;
			SagaMapManager.Instance.Sectors[priorSectorsIndex] = sectorData;
		}

		SagaMapManager.Instance.SaveSectors();
	}

	/// <summary>
	/// Advances to the next level. Past level 11 it wraps to level 1 of the next sector, except in
	/// sector 5, where level 12 moves the sector to 6. It then runs OnSceneEnd for the transition.
	/// </summary>
	public void NextCampaignLevel()
	{
		CurrentLevel++;

		//Temp "new sector" logic!
		if (CurrentLevel > 11 && CurrentSector != 5)
		{
			CurrentLevel = 1;
			CurrentSector++;
		}
		if (CurrentLevel == 12 && CurrentSector == 5)
		{
			CurrentSector++;
		}

		TileSet = CurrentSector;

		//Similar to onlevelend
		OnSceneEnd();
	}

	/// <summary>
	/// Runs from OnSceneStart in campaign mode. It removes the scene's own Player objects and its
	/// background roots, builds fresh backgrounds for the current sector, and sets the level label.
	/// </summary>
	private void cleanupCampaignScene()
	{
		//Destroys all other aliens
		GameObject[] others = GameObject.FindGameObjectsWithTag("Player");

		// The carried aliens are still inactive here, since OnSceneStart activates them later.
		// FindGameObjectsWithTag returns only active objects, so only the scene's own Player
		// objects are destroyed.
		foreach (GameObject o in others)
		{
			UnityEngine.Object.Destroy(o);
		}

		//Backgrounds + Last Tiles
		GameObject obj = null;
		GameObject obj2 = null;
		GameObject[] roots = SceneManager.GetActiveScene().GetRootGameObjects();
		foreach (GameObject o in roots)
		{

			if (o.name == "Backgrounds")
			{
				obj = o;
			}
			if (o.name == "CanvasBackground")
			{
				obj2 = o;
			}
		}
		if (obj != null)
		{
			// DestroyImmediate is used so the GameObject.Find calls below cannot match the old
			// Backgrounds object this frame.
			GameObject.DestroyImmediate(obj);
		}
		if (obj2 != null)
		{
			GameObject.DestroyImmediate(obj2);
		}

        //Spawn test
        GameObject backHolder = new GameObject();
        // The holder is named Backgrounds, so that "Backgrounds/OuterArea/Image" and
        // "Backgrounds/InnerArea" resolve to the new children.
        backHolder.transform.position = new Vector3(0f, 0f, 0f);
        backHolder.name = "Backgrounds";
        GameObject outerArea = (GameObject)GameObject.Instantiate(AssetManager.Instance.Load("LevelDesign/Backgrounds/OuterArea"));
        GameObject innerArea = (GameObject)GameObject.Instantiate(AssetManager.Instance.Load("LevelDesign/Backgrounds/InnerArea"));
        outerArea.transform.SetParent(backHolder.transform, false);
        innerArea.transform.SetParent(backHolder.transform, false);
        outerArea.transform.localPosition = Vector3.zero;
        innerArea.transform.localPosition = Vector3.zero;
        outerArea.name = "OuterArea";
        innerArea.name = "InnerArea";
        outerArea.GetComponent<Canvas>().worldCamera = Camera.main;

		//Set backgrounds
		string outerBackPath = "Sprites/Stages/Stage" + CurrentSector + "/outerBackground";
		string innerBackPath = "Sprites/Stages/Stage" + CurrentSector + "/roomBackground";

		GameObject.Find("Backgrounds/OuterArea/Image").GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite(outerBackPath);
		MeshRenderer[] renderers = GameObject.Find("Backgrounds/InnerArea").GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer rend in renderers)
		{
			rend.material.mainTexture = AssetManager.Instance.LoadTexture(innerBackPath);
		}

		// The label reads sector and level, for example "2 - 5".
		GameObject.Find("CanvasUI").transform.Find("LVL").gameObject.GetComponent<Text>().text = CurrentSector.ToString() + " - " + CurrentLevel.ToString();

		// Adds an AudioManager to the main camera only if one is not already there, so repeated
		// scenes never stack two.
		if (GameObject.Find("Main Camera").GetComponent<AudioManager>() == null)
		{
			GameObject.Find("Main Camera").AddComponent<AudioManager>();
		}
	}

	/// <summary>
	/// Levels up to 10 load their authored scene. Level 11 goes through the random generator after
	/// the transition starts, and OnSceneStart then builds it as a boss layout.
	/// </summary>
	private void startCampaignScene()
	{
		if (CurrentLevel <= 10)
		{
			GameObject.Find("Main Camera").GetComponent<UISceneHandler>().LoadNewSceneWithTransition(GetCampaignPath(CurrentSector, CurrentLevel));
		}
		else
		{
			GameObject.Find("CanvasTransition").GetComponent<LoadingTransition>().StartTransition(false);
			// The room loads 0.7 seconds after the transition begins.
			LeanTween.delayedCall(0.7f, () =>{loadRandomRoom();});
		}
	}

	/// <summary>
	/// Level 11 is the generated boss level in every campaign sector.
	/// </summary>
	public bool IsCampaignBoss()
	{
		return Mode == GameMode.CAMPAIGN && CurrentLevel == 11;
	}

	/// <summary>
	/// Starts boss rush at level 1. The boss order list is cleared so the first cycle can draw all
	/// five values.
	/// </summary>
	public void StartNewBossGame()
	{
		CurrentLevel = 1;
		CurrentSector = 0;
		GameStarted = false;
		Mode = GameMode.BOSSRUSH;
        CoinMultiplier = 0;
		BossRushList.Clear();
		initRoomGen();
		updateGeneratorSettings(); //update level stats to current level
		_aliens.Clear();
		_aliens.Add(CreateAlien(_startingCharacter));
        AnalyticsService.Manager.LogAlienStart(_aliens[0].name, (int)Mode, GetGameModeLevel());

		RoomsMin = 10;
		RoomsMax = 12;
		loadRandomRoom();
		ShowAchievements = true;
	}

	public void NextBossLevel()
	{
	}

	public List<int> BossRushList = new List<int>();

	/// <summary>
	/// Draws 1 to 5 without repeats until all five have been used, then starts a new cycle. The
	/// result is scaled to 0.2 to 1.0; a draw of 3 returns 0.6.
	/// </summary>
	public float NextBossEnemy()
	{
		// The list is emptied only once it holds all five values. Each draw therefore sees at most
		// four taken, and the loop below always finds a free value.
		if (BossRushList.Count == 5)
		{
			BossRushList.Clear();
		}

		int next = 0;

		do
		{
			next = UnityEngine.Random.Range(1, 6);
		} while (BossRushList.Contains(next));
		
		BossRushList.Add(next);

		return next * 0.2f;
	}

	/// <summary>
	/// Survival uses its own random TileSet and one of the prebuilt arena scenes instead of the
	/// generator.
	/// </summary>
	public void StartNewSurvivalGame()
	{
		CurrentLevel = 1;
		CurrentSector = 0;
		GameStarted = false;
		Mode = GameMode.SURVIVAL;
        CoinMultiplier = 0;
		initRoomGen();
		updateGeneratorSettings(); //update level stats to current level
		_aliens.Clear();
		_aliens.Add(CreateAlien(_startingCharacter));
        AnalyticsService.Manager.LogAlienStart(_aliens[0].name, (int)Mode, GetGameModeLevel());
        
        TileSet = UnityEngine.Random.Range(1, 6);

		loadSurvivalRoom();
		ShowAchievements = true;
	}

	private void loadSurvivalRoom()
	{
		// Random.Range(1, 8) picks arena scene 1 to 7.
		int arena = UnityEngine.Random.Range(1, 8);

        AnalyticsService.Manager.LogScreenEnter("SectorSurvival" + arena);
		SceneManager.LoadScene("AgentAliens/Sectors/Arena/AL" + arena);
	}

    /// <summary>
    /// Reskins a survival arena to TileSet. It swaps the background images, then replaces each
    /// wall, trap and doodad sprite with the atlas sprite of the same name.
    /// </summary>
    private void replaceSurvivalTiles()
    {
		string outerBackPath = "Sprites/Stages/Stage" + TileSet + "/outerBackground";
		string innerBackPath = "Sprites/Stages/Stage" + TileSet + "/roomBackground";
        string survivalAtlasPath = "Atlases/Stage" + TileSet + "Tiles";

        GameObject.Find("Backgrounds/OuterArea/Image").GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite(outerBackPath);
        MeshRenderer[] renderers = GameObject.Find("Backgrounds/InnerArea").GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer rend in renderers)
        {
            rend.material.mainTexture = AssetManager.Instance.LoadTexture(innerBackPath);
        }
        
        Dictionary<string, Sprite> survivalTiles = new Dictionary<string, Sprite>();

        foreach (Sprite s in AssetManager.Instance.LoadSpriteAtlas(survivalAtlasPath))
        {
            // Dictionary.Add throws on a repeated key, so sprite names in the atlas must be
            // unique.
            survivalTiles.Add(s.name, s);
        }

        //now we assign new sprites to the walls etc
        List<GameObject> toScan = new List<GameObject>();
        // All three objects must exist under GameStage, because each is scanned without a null
        // check.
        toScan.Add(GameObject.Find("GameStage/Walls"));
        toScan.Add(GameObject.Find("GameStage/Traps"));
        toScan.Add(GameObject.Find("GameStage/Doodads"));
        
        foreach (GameObject g in toScan)
        {
            foreach (SpriteRenderer rend in g.GetComponentsInChildren<SpriteRenderer>())
            {
                if (rend.sprite != null)
                {
                    string name = rend.sprite.name;
                    Sprite input = null;
                    // A sprite with no same-named atlas entry keeps its current art.
                    if (survivalTiles.TryGetValue(name, out input))
                    {
                        rend.sprite = input;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Called as each survival wave is cleared: it raises CurrentLevel, steps the generator and
    /// relabels the wave.
    /// </summary>
    public void AdvanceSurvivalWaves()
    {
		Debug.Log("Advance");
        CurrentLevel++;
        updateGeneratorSettings();
		GameObject.Find("CanvasUI").transform.Find("LVL").gameObject.GetComponent<Text>().text = "WAVE " + CurrentLevel.ToString();
        
        //every fourth wave, spawn a rescued unit at the entrance
        if (CurrentLevel % 4 == 0)
        {
			// On waves 4, 8, 12 and so on, the entrance marker is hidden and any rescued unit is
			// replaced by a new one at the entrance.
			if(GameObject.Find("Entrance") != null)
			{
				GameObject.Find("Entrance").SetActive(false);
			}
			UnityEngine.Object.Destroy (GameObject.Find("GameStage/Objects/RescuedUnit"));
			// Destroy takes effect only at frame end. The new RescuedUnit is created after a short
			// delay, so the old and new units never coexist under the same name.
			LeanTween.delayedCall (_aliens[0], 0.016f, () =>
				{
			GameObject hu = (GameObject)GameObject.Instantiate(AssetManager.Instance.Load("RescuedUnit"));
            hu.transform.SetParent(GameObject.Find("GameStage/Objects").transform);
            hu.transform.localPosition = _entrance;
			hu.GetComponent<CollisionControl2D>().enabled = true;
			hu.GetComponent<CollisionControl2D>().setUseGravity(true);
			hu.name = "RescuedUnit";
				});
        }

    }

	/// <summary>
	/// Logs the screen and loads RandomMission. The layout is built later by OnSceneStart, through
	/// generateCurrentRoom.
	/// </summary>
	private void loadRandomRoom()
	{
		if (Mode == GameMode.ENDLESS)
		{
			AnalyticsService.Manager.LogScreenEnter("SectorEndless" + CurrentLevel);
		}
		else if (Mode == GameMode.BOSSRUSH)
		{
			AnalyticsService.Manager.LogScreenEnter("SectorBoss" + CurrentLevel);
		}

		SceneManager.LoadScene("AgentAliens/RandomMission");

	}

	/// <summary>
	/// Copies the manager's generator settings onto the RoomManager on the main camera, generates
	/// into GameStage and takes the entrance from the result.
	/// </summary>
	private void generateCurrentRoom()
	{
        RoomManager RM = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<RoomManager>();
        // Boss rush picks random stage art per room. Other modes use TileSet.
        if (Mode == GameMode.BOSSRUSH)
        {
            RM.MakeStageAssets(UnityEngine.Random.Range(1, 6));
        }
        else
        {
            RM.MakeStageAssets(TileSet);
        }
        
        RM.EnemyBias = EnemyBias;
        RM.EnemyList = EnemyList;
        RM.SpawnMin = SpawnMin;
        RM.SpawnMax = SpawnMax;
        RM.SensorBias = SensorBias;
        RM.ReactorBias = ReactorBias;
        RM.WidthMin = WidthMin;
        RM.WidthMax = WidthMax;
        RM.HeightMin = HeightMin;
        RM.HeightMax = HeightMax;
        RM.RoomsMin = RoomsMin;
        RM.RoomsMax = RoomsMax;
        RM.EnemiesMin = EnemiesMin;
        RM.EnemiesMax = EnemiesMax;
        RM.ObstacleBias = ObstacleBias;
        RM.HorizontalRoomBias = HorizontalRoomBias;
		// Boss rooms, in boss rush and at campaign level 11, always carry a rescue, spawn no
		// enemies and use 8 rooms, whatever the stepped settings say.
		if (Mode == GameMode.BOSSRUSH || IsCampaignBoss())
		{
			RM.RescueBias = 1f;
			RM.SpawnMin = 0;
			RM.SpawnMax = 0;
			RM.SensorBias = 0.25f;
			RM.EnemiesMin = 0;
			RM.EnemiesMax = 0;
			RM.RoomsMin = 8;
			RM.RoomsMax = 8;
            RM.HorizontalRoomBias = 0.5f;
		}
		else
		{
			RM.RescueBias = RescueBias;
		}
        RM.Generate(GameObject.Find("GameStage"));
        // The generated entrance becomes both the spawn point and the first checkpoint.
        _entrance = RM.EntrancePos;
		LastCheckpoint = _entrance;
	}

	/// <summary>
	/// Returns new instances of the aliens, of each enemy in EnemyList and of shared effects.
	/// Nothing is tracked here, so the caller owns and must dispose of them.
	/// </summary>
	public List<GameObject> ListAllPreloadables()
	{
		List<GameObject> all = new List<GameObject>();

		//Alien prefabs
		foreach (GameObject alien in _aliens)
		{
			if (alien != null)
			{
				all.Add(GameObject.Instantiate(alien));
			}
		}

        //Enemy prefabs
        foreach (RoomManager.EnemySpawn es in EnemyList)
        {
            all.Add((GameObject)GameObject.Instantiate(Resources.Load(es.path)));
        }
        



		//Generic prefabs

		all.Add((GameObject)GameObject.Instantiate(AssetManager.Instance.Load("Civilian")));
		all.Add((GameObject)GameObject.Instantiate(AssetManager.Instance.Load("DoodadFire")));
		all.Add((GameObject)GameObject.Instantiate(AssetManager.Instance.Load("Particles/GalakZ/GalakZ")));
		all.Add((GameObject)GameObject.Instantiate(AssetManager.Instance.Load("Particles/abduct/abduct_anim")));
		all.Add((GameObject)GameObject.Instantiate(AssetManager.Instance.Load("Particles/teleport/teleport_anim")));
		all.Add((GameObject)GameObject.Instantiate(AssetManager.Instance.Load("Particles/teleport_weld/tp_anim")));

		return all;
	}

	///SCENE CONTROL END FUNCTIONS///
	///////////////////////////////
	///////////////////////////////

	public void OnSceneStart()
	{
		// Prepares a newly loaded level. The per-mode block sets the entrance and label; then the
		// stage objects are cached for OnSceneEnd, and the carried aliens are placed and
		// activated. It must run once per scene before OnSceneEnd.
		_currentScene = SceneManager.GetActiveScene();


		if (Mode == GameMode.ENDLESS)
		{
			Scene currentScene = SceneManager.GetActiveScene();

			// Endless levels are normally RandomMission. Any other scene must provide an Entrance
			// object.
			if (currentScene.name == "RandomMission")
				generateCurrentRoom();
			else
			{
				_entrance = GameObject.Find("Entrance").transform.position;
				LastCheckpoint = _entrance;
			}

			GameObject.Find("CanvasUI").transform.Find("LVL").gameObject.GetComponent<Text>().text = LocalizableText.getLocalTextAt("game_lvl") + " " + CurrentLevel.ToString();
		}

		if (Mode == GameMode.CAMPAIGN)
		{
			// Level 11 is generated, but the Entrance object's position still overrides the
			// generated one in every campaign level.
			if (CurrentLevel == 11)
				generateCurrentRoom();

			_entrance = GameObject.Find("Entrance").transform.position;
			LastCheckpoint = _entrance;

			cleanupCampaignScene();
            GameEventManager.Instance.AddCampaignDialog(CurrentSector, CurrentLevel);
		}
		if (Mode == GameMode.BOSSRUSH)
		{
			generateCurrentRoom();
			GameObject.Find("CanvasUI").transform.Find("LVL").gameObject.GetComponent<Text>().text = LocalizableText.getLocalTextAt("game_boss") + " " + CurrentLevel.ToString();
		}
		if (Mode == GameMode.SURVIVAL)
		{
			_entrance = GameObject.Find("Entrance").transform.position;
			LastCheckpoint = _entrance;

            // Clears the arena's own Player objects while the carried aliens are still inactive,
            // so the tag search cannot reach them.
            GameObject[] others = GameObject.FindGameObjectsWithTag("Player");

            foreach (GameObject o in others)
            {
                UnityEngine.Object.Destroy(o);
            }

            replaceSurvivalTiles();

            GameObject.Find("CanvasUI").transform.Find("LVL").gameObject.GetComponent<Text>().text = "WAVE " + CurrentLevel.ToString();
        }
        
        // Cached here because OnSceneEnd reactivates these objects without searching for them
        // again.
        _gameStage = GameObject.Find("GameStage");
		_innerArea = GameObject.Find("Backgrounds/InnerArea");
		_outerArea = GameObject.Find("Backgrounds/OuterArea");

		// The tutorial uses the scene's PlayerControl object instead of a carried alien, relabels
		// and moves the level text, and zeroes the score.
		if (IsTutorial())
		{
			GameObject.Find("CanvasUI").transform.Find("LVL").gameObject.GetComponent<Text>().text = LocalizableText.getLocalTextAt("main_tutorial");
			GameObject lvlObj = GameObject.Find("CanvasUI").transform.Find("LVL").gameObject;
			Vector2 pos = lvlObj.GetComponent<RectTransform>().anchoredPosition;
			pos.x = 390f;
			lvlObj.GetComponent<RectTransform>().anchoredPosition = pos;

			GameObject player = GameObject.Find("GameStage/PlayerControl");
			
			GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraTarget>().TargetObject = player;
            GameObject.Find("CanvasUI").transform.Find("Power List").GetComponent<PowerListHandler>().AddSource(player);

			SetCurrentScore(0);

		}

		GameObject campTarget = null;

		// Every carried alien, clones included, is placed at the entrance with its behaviours
		// enabled and its velocity zeroed.
		foreach (GameObject alien in _aliens)
		{
			alien.GetComponent<Entity>().ResetCameraReference();
			alien.SetActive(true);
			alien.transform.SetParent(GameObject.Find("GameStage").transform);
			alien.transform.position = _entrance;
			alien.SetVisible(true);
			foreach (MonoBehaviour mono in alien.GetComponents<MonoBehaviour>())
			{
				Renderer ren = alien.GetComponent<Renderer>();
			
				if (mono == ren)
					continue;

				mono.enabled = true;
			}

			// The alien with no clone parent and clone number -1 is the original. Only it receives
			// the camera, the power list and CloneInit.
			if (alien.GetComponent<CharControl>().CloneParent == null && alien.GetComponent<CharControl>().CloneNumber == -1)
			{
				campTarget = alien;
			}

			alien.GetComponent<ShootBase>().Reinitialize();
			alien.GetComponent<CollisionControl2D>().setVelocityX(0f);
			alien.GetComponent<CollisionControl2D>().setVelocityY(0f);
		}

		Text currentScoreText = GameObject.Find("CanvasUI").transform.Find("Coins").gameObject.GetComponent<Text>();
		int score = GetCurrentScore();
		// "D6" pads to six digits, for example 42 shows as "000042".
		currentScoreText.text = score.ToString("D6");

		if (campTarget != null)
		{
			GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraTarget>().TargetObject = campTarget;
            GameObject.Find("CanvasUI").transform.Find("Power List").GetComponent<PowerListHandler>().AddSource(campTarget);
			campTarget.GetComponent<CharControl>().CloneInit();
		}

		GameStarted = true;
		AudioManager.Instance.PlayBackground((AudioClip)AssetManager.Instance.Load("Audio/bgm/action"), 0.5f);
	}

	/// <summary>
	/// Ends a level. The tutorial routes to a menu; other modes gather the surviving Player objects
	/// to carry forward, then load or queue the next level.
	/// </summary>
	public void OnSceneEnd()
	{
		GameStarted = false;
		// These cached objects come from OnSceneStart, so calling this in a scene where
		// OnSceneStart has not run fails here.
		_gameStage.SetActive(true);
		_innerArea.SetActive(true);
		_outerArea.SetActive(true);

		// The tutorial leads to the map after the first tutorial, to the main menu otherwise, and
		// to character select in the web demo. It returns before any alien handling.
		if (IsTutorial())
		{
			if(SaveManager.WebDemoMode == false)
			{
				if (FirstTutorial)
				{
					Mode = GameMode.CAMPAIGN;
					SceneManager.LoadScene("AgentAliens/MapScreen");
				}
				else
				{
					Mode = GameMode.ENDLESS;
					SceneManager.LoadScene("AgentAliens/MainMenu");
				}
			}
			else
			{
				SceneManager.LoadScene("AgentAliens/CharacterSelect");
			}

            AnalyticsService.Manager.LogFTUEGeneric("Finish Tutorial", GameObject.Find("CanvasUI").GetComponent<GameOverHandler>().GetContinues());
			return;
		}

		// _aliens is rebuilt from whatever Player objects are active now, so clones gained during
		// the level carry over as well.
		_aliens.Clear();
		_aliens.TrimExcess();

		//TEMP IMPLEMENTATION
		foreach (GameObject alien in GameObject.FindGameObjectsWithTag("Player"))
		{
			// DontDestroyOnLoad applies only to root objects, so each alien is detached from the
			// stage first.
			alien.transform.SetParent(null); //reset parent - clone system temp error fix, might be not needed
			alien.SetActive(false);
			alien.SetVisible(false);
			_aliens.Add(alien);
			UnityEngine.Object.DontDestroyOnLoad(alien);
		}

		// Endless and boss rush advance one level, step the generator and load a new random room.
		// Survival does nothing here.
		if (Mode == GameMode.ENDLESS)
		{
			CurrentLevel++;
			updateGeneratorSettings();
			loadRandomRoom();
		}
		if (Mode == GameMode.CAMPAIGN)
		{
			// Campaign raises enemy levels, then lets the event manager finish the level and call
			// startCampaignScene.
			updateEnemyLevels();
			GameEventManager.Instance.EndCampaignLevel(CurrentSector, startCampaignScene);
		}
		if (Mode == GameMode.BOSSRUSH)
		{
			CurrentLevel++;
			updateGeneratorSettings(); //change maxes
			loadRandomRoom();
		}

        // An automatic recording is stopped and discarded at every level end.
        if (ReplayService.Manager.AutoRecording)
        {
            ReplayService.Manager.StopRecording();
            ReplayService.Manager.Discard();
        }

	}

	/// <summary>
	/// Applies one difficulty step for the current LevelScale. It runs once per level, so its
	/// increases add up as levels pass. At scale 0 every modulo test passes.
	/// </summary>
	private void updateGeneratorSettings()
	{
		// Stage art is rerolled on every fourth step.
		if (LevelScale() % 4 == 0)
		{
			TileSet = UnityEngine.Random.Range(1, 6);
		}

        // On even scales the room counts rise by one, capped at 16 and 18, and the enemy maximum
        // rises by one.
        if (LevelScale() % 2 == 0)
		{
			RoomsMin = Mathf.Min(16, RoomsMin + 1);
			RoomsMax = Mathf.Min(18, RoomsMax + 1);
			EnemiesMax++;
		}

		if (LevelScale() % 3 == 0)
		{
			// EnemyBias starts at 0.85, so the first time this fires it becomes 0.75 and stays
			// there.
			EnemyBias = Mathf.Min(0.75f, EnemyBias + 0.1f);
		}

		if (LevelScale() % 4 == 0)
		{
			// SensorBias goes from -0.25 to -0.10, 0.05, 0.20, 0.35 and then holds at 0.4.
			SensorBias = Mathf.Min(0.4f, SensorBias + 0.15f);
		}

		if (LevelScale() % 6 == 0)
		{
			// Every sixth scale, WidthMax rises from 18 to 20 and then caps at 22, HeightMax rises
			// by 2 up to 18, and EnemiesMin rises by 2.
			WidthMax = Mathf.Min(22, WidthMax + 2);
			HeightMax = Mathf.Min(18, HeightMax + 2);
			EnemiesMin += 2;
		}

		// updateEnemyLevels uses the same LevelScale, so the enemy levels stay in step with these
		// changes.
		updateEnemyLevels();

        // Each tier clears the list and refills it, so only the highest threshold reached decides
        // the enemies. Below 1 the list keeps what it had, which is empty after initRoomGen.
        if (LevelScale() >= 1)
		{
			EnemyList.Clear();
			EnemyList.TrimExcess();
			// The weights in every tier add up to 1.0; here 0.25 + 0.40 + 0.35.
			EnemyList.Add(new RoomManager.EnemySpawn(0.25f, "Enemies/SoldierCareful"));
			EnemyList.Add(new RoomManager.EnemySpawn(0.40f, "Enemies/Soldier"));
			EnemyList.Add(new RoomManager.EnemySpawn(0.35f, "Enemies/SwarmLeader"));
		}

		if (LevelScale() >= 4)
		{
			EnemyList.Clear();
			EnemyList.TrimExcess();
			EnemyList.Add(new RoomManager.EnemySpawn(0.35f, "Enemies/SoldierHunter"));
			EnemyList.Add(new RoomManager.EnemySpawn(0.1f, "Enemies/Tank"));
			EnemyList.Add(new RoomManager.EnemySpawn(0.15f, "Enemies/SoldierCareful"));
			EnemyList.Add(new RoomManager.EnemySpawn(0.15f, "Enemies/ScoutHelicopter"));
			EnemyList.Add(new RoomManager.EnemySpawn(0.25f, "Enemies/SwarmLeader"));
		}

		if (LevelScale() >= 8)
		{
			EnemyList.Clear();
			EnemyList.TrimExcess();
			EnemyList.Add(new RoomManager.EnemySpawn(0.12f, "Enemies/ShieldSpec"));
			EnemyList.Add(new RoomManager.EnemySpawn(0.13f, "Enemies/SoldierHunter"));
			EnemyList.Add(new RoomManager.EnemySpawn(0.20f, "Enemies/ScoutHelicopter"));
			EnemyList.Add(new RoomManager.EnemySpawn(0.20f, "Enemies/Helicopter"));
			EnemyList.Add(new RoomManager.EnemySpawn(0.20f, "Enemies/Tank"));
			EnemyList.Add(new RoomManager.EnemySpawn(0.15f, "Enemies/SwarmLeader"));
		}

		if (LevelScale() >= 12)
		{
			EnemyList.Clear();
			EnemyList.TrimExcess();
			EnemyList.Add(new RoomManager.EnemySpawn(0.10f, "Enemies/ShieldSpec"));
			EnemyList.Add(new RoomManager.EnemySpawn(0.10f, "Enemies/SoldierHunter"));
			EnemyList.Add(new RoomManager.EnemySpawn(0.07f, "Enemies/SwordSpec"));
			EnemyList.Add(new RoomManager.EnemySpawn(0.26f, "Enemies/ScoutHelicopter"));
			EnemyList.Add(new RoomManager.EnemySpawn(0.07f, "Enemies/Tank"));
			EnemyList.Add(new RoomManager.EnemySpawn(0.20f, "Enemies/Helicopter"));
			EnemyList.Add(new RoomManager.EnemySpawn(0.20f, "Enemies/SwarmLeader"));
		}

        if (LevelScale() >= 16)
		{
			EnemyList.Clear();
			EnemyList.TrimExcess();
			EnemyList.Add(new RoomManager.EnemySpawn(0.07f, "Enemies/ShieldSpec"));
			EnemyList.Add(new RoomManager.EnemySpawn(0.08f, "Enemies/SoldierHunter"));
			EnemyList.Add(new RoomManager.EnemySpawn(0.12f, "Enemies/SwordSpec"));
			EnemyList.Add(new RoomManager.EnemySpawn(0.25f, "Enemies/ScoutHelicopter"));
			EnemyList.Add(new RoomManager.EnemySpawn(0.12f, "Enemies/Tank"));
			EnemyList.Add(new RoomManager.EnemySpawn(0.20f, "Enemies/Helicopter"));
			EnemyList.Add(new RoomManager.EnemySpawn(0.16f, "Enemies/SwarmLeader"));
		}

	}

	/// <summary>
	/// On scales divisible by 4, soldiers level up. Tanks also do above 8, and helicopters and
	/// alarms above 12. Endless level 12 raises soldier and tank; level 16 raises all four.
	/// </summary>
	private void updateEnemyLevels()
	{
		if (LevelScale() % 4 == 0)
		{
            SoldierLevel++;
            
            if (LevelScale() > 8)
				TankLevel++;
			if (LevelScale() > 12)
				HeliLevel++;
			if (LevelScale() > 12)
				AlarmLevel++;
		}

	}

	/// <summary>
	/// Maps progress in each mode onto one difficulty scale. Tutorial gives 0, campaign sector 3
	/// gives 6, endless level 7 gives 7, boss rush level 2 gives 12, and survival wave 1 gives 5.
	/// </summary>
	public int LevelScale()
	{
		if (IsTutorial())
			return 0;
		if (Mode == GameMode.CAMPAIGN)
			return CurrentSector * 2;
		if (Mode == GameMode.ENDLESS)
			return CurrentLevel;
		if (Mode == GameMode.BOSSRUSH)
			return CurrentLevel * 6;
		if (Mode == GameMode.SURVIVAL)
			return CurrentLevel + 4;

		return 0;
	}

	public void AddScore(int i)
	{
		// Points are ignored while PreloaderScene is active.
		if (SceneManager.GetActiveScene().name == "PreloaderScene")
			return;

		AddCurrentScore(i);
        
        GameEventManager.Instance.UpdateScore(GetCurrentScore());
	}

	/// <summary>
	/// Banks the session's coins and records scores, then zeroes the score so a second call adds
	/// nothing.
	/// </summary>
	public void EndScores()
	{
		// Coins, daily progress and the game boost are skipped in the web demo and the tutorial;
		// analytics still logs.
		if (SaveManager.WebDemoMode == false && !IsTutorial())
		{
			SaveManager.Instance.AddCoins(GetCurrentScore());
			Camera.main.GetComponent<UISceneHandler>().UpdateCoins(GetCurrentScore());
            DailyService.Manager.UpdateDailyCollect(GetCurrentScore());
            DailyService.Manager.ConsumeGameBoost();
        }

        AnalyticsService.Manager.LogSessionCoins(GetCurrentScore(), (int)Mode, GetGameModeLevel());

        // High scores are kept only for endless and boss rush, along with the level reached.
        if (Mode == GameMode.ENDLESS)
        {
            SaveManager.Instance.SetLastScore(GetCurrentScore(), CurrentLevel);
            SaveManager.Instance.SetHighScoreEndless(GetCurrentScore(), CurrentLevel);
        }
        else if (Mode == GameMode.BOSSRUSH)
        {
            SaveManager.Instance.SetHighScoreBoss(GetCurrentScore(), CurrentLevel);
        }
        
		AchievementManager.Instance.SaveAchievements();
        
		SetCurrentScore(0);
	}

	/// <summary>
	/// Destroys every carried alien and empties the list. The score is banked only when it is
	/// nonzero.
	/// </summary>
	public void OnGameOver()
	{		
		foreach (GameObject alien in _aliens)
		{
			if (alien == null)
				continue;
	
			UnityEngine.Object.Destroy(alien);
            // Destroy is deferred to the end of the frame, so the name is still readable for this
            // log.
            AnalyticsService.Manager.LogAlienEnd(alien.name, (int)Mode, GetGameModeLevel());
        }
        _aliens.Clear();
        _aliens.TrimExcess();

        if (GetCurrentScore() != 0)
			EndScores();
	}

	/// <summary>
	/// Lists the character data indices of each live alien and of its clones, originals first.
	/// </summary>
	public List<int> AlienIndices()
	{
		List<int> l = new List<int>();

		foreach (GameObject alien in _aliens)
		{
			if (alien != null)
			{
				CharControl control = alien.GetComponent<CharControl>();
				l.Add(control.DataIndex);
				foreach (GameObject clone in control.CloneList)
				{
					l.Add(clone.GetComponent<CharControl>().DataIndex);
				}
			}
		}

		return l;
	}

	/// <summary>
	/// Indices of every character not yet unlocked in the save data.
	/// </summary>
	public List<int> LockedAlienIndices()
	{
		List<int> l = new List<int>();

		foreach (SaveManager.CharacterData data in SaveManager.Instance.CharData)
		{
			if(SaveManager.Instance.GetUnitUnlocked(data.index) == false)
			{
				l.Add (data.index);
			}
		}

		return l;
	}

	//CoinSpawn:
	public int CoinSpawnRate(Vector3 pos)
	{
		// While the game boost is not set to reset, coin values double and an x2 effect spawns at
		// the pickup position.
		float mult = 1.0f;
		if (!DailyService.Manager.GetGameBoostWillReset())
		{
			mult = 2.0f;
			UnityEngine.Object.Instantiate(AssetManager.Instance.Load("Particles/x2"), pos, default(Quaternion), GameObject.Find("GameStage").transform);
		}

		// In the tutorial the level and sector are overwritten with 1, which changes them for any
		// later reader too.
		if (IsTutorial ())
		{
			CurrentLevel = 1;
			CurrentSector = 1;
		}

        // Campaign sector 3 gives 4 and boss rush level 2 gives 5. Endless level 9 gives 9 / 4 + 2
        // = 4, and survival wave 5 gives 2. Each doubles with the boost.
        if (Mode == GameMode.CAMPAIGN)
            return ((CurrentSector + 1) * (int)mult); //campaign
        if (Mode == GameMode.BOSSRUSH)
            return ((CurrentLevel + 3) * (int)mult); //boss rush
        if (Mode == GameMode.ENDLESS)
            return ((CurrentLevel / 4 + 2) * (int)mult); //endless
		if (Mode == GameMode.SURVIVAL)
			return (Mathf.Max(1, CurrentLevel / 2) * (int)mult);


        return 1;
	}

	/// <summary>
	/// Splits totalValue across at most countLimit temporary coins and launches each upward from
	/// srcPos.
	/// </summary>
	public void SpawnCoins(int totalValue, int countLimit, Vector3 srcPos)
	{
		//given params, choose between value-magnitude or quantity-magnitude, choose a limit for the other
		
		int countActual = Mathf.Min(totalValue, countLimit);
		int minVal = 1;
		// Both totalValue and countLimit must be positive; zero makes countActual 0, and the
		// modulo throws.
		int remainder = totalValue % countActual;

		// This branch implies countActual equals countLimit. For total 23 and limit 5, minVal is 4
		// with remainder 3: three coins of 5 and two of 4 make 23. For total 3, three coins of 1
		// are made.
		if (totalValue > countActual)
		{
			minVal = totalValue / countLimit;
		}

		for (int i = 0; i < countActual; i++)
		{
			GameObject coin = (GameObject)GameObject.Instantiate(AssetManager.Instance.Load("LevelDesign/GameStage/Objects/Coins"));

			PickUpCoin pickComp = coin.GetComponent<PickUpCoin>();

			pickComp.Temporary = true;
			// The first remainder coins carry one extra point, so the values always add up to
			// totalValue.
			if (remainder > 0)
			{
				pickComp.Value = minVal + 1; // extra for modulo - equal anyhow - helps to have some hi value present 
				remainder--;
			}
			else
			{
				pickComp.Value = minVal;
			}
			coin.transform.SetParent(GameObject.Find("GameStage").transform);
			coin.transform.position = srcPos;
            
			// Each coin gets a random sideways push of up to 15 either way and an upward push of
			// 20 to 30.
			coin.GetComponent<CollisionControl2D>().AddVelocity(new Vector3(UnityEngine.Random.Range(-15f, 15f), UnityEngine.Random.Range(20f, 30f), 0f));
		}
	}

	/// <summary>
	/// Tutorial status is decided only by the active scene's name, not by Mode.
	/// </summary>
	public bool IsTutorial()
	{
		return SceneManager.GetActiveScene().name == "Tutorial";

	}
}
