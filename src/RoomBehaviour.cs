/*
 * Generates and furnishes one rectangular room of a procedurally chained level. A create method
 * sizes the room, picks door spots on its walls, shifts it so its entrance lines up with the
 * previous room's exit, gives it a trigger BoxCollider2D on the "Rooms" layer, and rolls for
 * enemies, alarms and reactors. The public Make* methods then build wall tiles, crates, doodads,
 * lights and traps, using raycasts against those tiles so props only sit on this room's own walls.
 * Size, DoorPositions, _doorLocs and _atlas are shared state that later steps read. Any overlap or
 * door-placement failure raises Manager.RegenFlag instead of retrying here.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoomBehaviour : MonoBehaviour {
	/// <summary>
	/// Source of the biases, enemy limits, enemy list and RegenFlag. It is dereferenced without a
	/// null check everywhere except initSpriteSheet, so it must be assigned before create is
	/// called.
	/// </summary>
	public RoomManager Manager;

	// Container for walls
	private List<GameObject> _walls = new List<GameObject>();
	/// <summary>
	/// Door tiles built by MakeWalls, plus doors that neighbouring rooms register through addDoor.
	/// SetDoorsEnabled shows or hides every entry together.
	/// </summary>
	private List<GameObject> _doorObjects = new List<GameObject>();

	/// <summary>
	/// TOP through RIGHT number the walls 0 to 3. ALL (-1) is only a wildcard for isInDoorRange and
	/// never describes a real door.
	/// </summary>
	public enum WallLoc {
		ALL=-1,
		TOP,
		BOTTOM,
		LEFT,
		RIGHT,
	}

	/// <summary>
	/// Holds one candidate door spot per wall, in coordinates local to the room's centre. list
	/// holds the candidates getDoorBiased may choose from.
	/// </summary>
	public struct DoorLocations {
		public Vector3 top;
		public Vector3 bottom;
		public Vector3 left;
		public Vector3 right;
		public List<Vector3> list;
	}
	// Positions of doors for neihboring rooms
	public List<Vector3> DoorPositions;
	/// <summary>
	/// Room centre in the parent's local space. alignPrevious shifts it, and initParentObject
	/// copies it to the transform.
	/// </summary>
	public Vector2 CenterPosition;
	public Vector2 Size;
	/// <summary>
	/// Counts chosen doors. alignPrevious adds one for the entrance, and addOpenDoors loops until
	/// the count reaches _maxDoors.
	/// </summary>
	public int DoorCount;
	/// <summary>
	/// Wall of the last door accepted by addOpenDoors. The next room's alignPrevious reads it to
	/// choose which of its own walls meets this one.
	/// </summary>
	public WallLoc ExitLoc;
	/// <summary>
	/// Local position of the last accepted open door, i.e. the exit the next room aligns to.
	/// </summary>
	public Vector3 Exit;
	public bool HasExitDoor;
	/// <summary>
	/// Set by both SpawnEntrance and SpawnExit. While true, SpawnEnemy does nothing.
	/// </summary>
	public bool HasEntranceDoor;
	public bool IsFirst;
	public bool IsLast;
	/// <summary>
	/// When set before initDoors, top and bottom door candidates are left out, so only side doors
	/// can open.
	/// </summary>
	public bool Pregenerated;
	public bool TrapRoom;
	/// <summary>
	/// Incremented for every enemy this room commits to, including deferred ones from
	/// RoomSpawnRuntime.
	/// </summary>
	public int EnemyCount;

	private DoorLocations _doorLocs;
	/// <summary>
	/// Door-count target for the addOpenDoors loop: 1 when there is no predecessor, 2 otherwise
	/// (the entrance plus one exit).
	/// </summary>
	private int _maxDoors;
	/// <summary>
	/// Counts wall tiles that isInOtherRoomRange finds overlapping another room. At 14 the level is
	/// flagged for regeneration.
	/// </summary>
	private int _RoomErrors;

    /// <summary>
    /// Resource paths handed to AssetManager.Instance.Load for the crate, wall tile, background and
    /// doodad prefabs.
    /// </summary>
    private string _cratesPath = "LevelDesign/GameStage/Objects/Crate";

	private string _roomPath = "LevelDesign/GameStage/Walls/Wall";

	private string _areaPath = "LevelDesign/GameStage/Rooms/RoomArea";

	private string _doodadPath = "LevelDesign/GameStage/Doodads/Doodad";

	/// <summary>
	/// Lets another room's CleanUpHangingWalls hand over a door it created, so SetDoorsEnabled on
	/// this room also toggles it.
	/// </summary>
	public void addDoor(GameObject go)
	{
		_doorObjects.Add(go);
	}

	/// <summary>
	/// Null for a room made with create(position, size). ManageSize reads its Size to avoid two
	/// tall rooms in a row.
	/// </summary>
	private RoomBehaviour _prevRoom;
	public GameObject Player;
	/// <summary>
	/// Teleport particle prefab, loaded once in Awake and instantiated for each teleported enemy.
	/// </summary>
	private Object _spawnParticle;

	/// <summary>
	/// Needs AssetManager.Instance to exist already, because no lazy load follows.
	/// </summary>
	public void Awake()
	{
		_spawnParticle = AssetManager.Instance.Load("Particles/teleport/teleport_anim");
	}

	/// <summary>
	/// Maps sprite names such as "corner", "floor3" or "crate2" to sprites. Every Make* lookup
	/// depends on these names being in the atlas.
	/// </summary>
	private Dictionary<string, Sprite> _atlas;
	/// <summary>
	/// Rebuilds the lookup from Manager.TileAtlas if it is non-empty, otherwise from the default
	/// stage atlas. Dictionary.Add throws if two sprites share a name.
	/// </summary>
	private void initSpriteSheet()
	{
		_atlas = new Dictionary<string, Sprite>();
		Sprite[] sprites;

		// Indiscriminately take from the atlas if we have one available.
		// Would prefer to assign it from the editor to the prefab but it gets de-assigned for some reason., used to use this to be able to visualize the tilesheets, but they don't actually let go of the set value.
		if (Manager != null && Manager.TileAtlas.Length > 0)
		{
			sprites = AssetManager.Instance.LoadSpriteAtlas(Manager.TileAtlas);
		}
		else
		{
		sprites = AssetManager.Instance.LoadSpriteAtlas("Atlases/Stage1Tiles");
		}

		foreach (Sprite s in sprites)
		{
			_atlas.Add(s.name, s);
		}
	}

	/// <summary>
	/// Sets up a room without a predecessor at an explicit position. It aims for a single open
	/// door, which becomes Exit and ExitLoc for the next room.
	/// </summary>
	public void create(Vector2 position, Vector2 size)
	{
		initSpriteSheet();

		// Snaps the centre to whole units, e.g. (3.7, -1.2) becomes (3, -2), so door spots
		// computed later from integer offsets land on whole coordinates.
		position.x = Mathf.Floor(position.x);
		position.y = Mathf.Floor(position.y);

		CenterPosition = position;
		Size = size;
		
		_prevRoom=null;
		// Runs before initDoors because door candidates are derived from the final even, clamped
		// Size.
		ManageSize();
		DoorPositions = new List<Vector3>();

		initDoors();
		_maxDoors = 1;
		addOpenDoors();

		// The collider is added only after the doors are chosen and CenterPosition is final.
		// checkRoomOverlap reads its bounds, so it must come afterwards.
		initParentObject();

		makeBackground();

		checkRoomOverlap();

		// Enemies are rolled only in rooms wider than tall, and not in the room flagged IsFirst.
		if (!IsFirst && Size.x > Size.y)
			initEnemies();

		// A TrapRoom gets no alarms or reactor here.
		if (!TrapRoom)
		{
			if (!IsFirst)
				initAlarms();

			if (!IsFirst)
				initReactor();
		}
	}

	/// <summary>
	/// Places a room after prevRoom. It starts at prevRoom's centre, and alignPrevious then slides
	/// it so its entrance meets prevRoom's Exit.
	/// </summary>
	public void create(RoomBehaviour prevRoom, Vector2 size)
	{
		initSpriteSheet();

		_prevRoom = prevRoom;
		CenterPosition = _prevRoom.CenterPosition;
		Size = size;

		ManageSize();

		DoorPositions = new List<Vector3>();

		initDoors();
		// Must follow initDoors, since it reads _doorLocs, and come before addOpenDoors, so the
		// entrance already counts toward _maxDoors and cannot be picked again as the exit.
		alignPrevious();
		// The last room gets no exit door, so its Exit and ExitLoc stay at their defaults.
		if (!IsLast)
		{
			_maxDoors = 2;
			addOpenDoors();
		}

		initParentObject();

		makeBackground();

		checkRoomOverlap();

		// In addition to the width test, no enemies spawn when the previous room leaves through
		// its bottom wall.
		if (!IsFirst && Size.x > Size.y && prevRoom.ExitLoc != WallLoc.BOTTOM)
			initEnemies();

		if (!IsFirst)
			initAlarms();
		
		if (!IsFirst)
			initReactor();
	}

	/// <summary>
	/// Pregenerated rooms have no exits/entrances, they are guaranteed a path to go up.
	/// </summary>
	public void createPregenerated(RoomBehaviour prevRoom)
	{
		// Uses whatever Size was set before the call. No size argument is taken and ManageSize is
		// not run.
		_prevRoom = prevRoom;
		CenterPosition = _prevRoom.CenterPosition;

		DoorPositions = new List<Vector3>();

		initDoors();
		alignPrevious();
		_maxDoors = 2;
		addOpenDoors();
		
		// DestroyImmediate, not Destroy, so that the GetComponent<BoxCollider2D> calls in
		// initParentObject and checkRoomOverlap find the collider added next rather than one still
		// waiting to be destroyed.
		DestroyImmediate(gameObject.GetComponent<BoxCollider2D>());
		initParentObject();
		
		makeBackground();

		checkRoomOverlap();
	}

	/// <summary>
	/// Requires a child named "Static". Everything MakeWalls, MakeCrates and the spike traps
	/// parented there is marked static and merged by StaticBatchingUtility.Combine, so it is best
	/// called after those builders.
	/// </summary>
	public void MakeStatic()
	{
		GameObject staticRoot = gameObject.transform.Find("Static").gameObject;
		staticRoot.isStatic = true;
		var ts = staticRoot.GetComponentsInChildren<Transform>();
		foreach (Transform t in ts)
			t.gameObject.isStatic = true;
		StaticBatchingUtility.Combine(staticRoot);
	}

	/// <summary>
	/// Moves CenterPosition so that the door on the wall facing prevRoom's exit lands one unit
	/// inside prevRoom's edge, which makes the two rooms share one row of wall tiles.
	/// </summary>
	private void alignPrevious()
	{
		Vector3 margin = new Vector3();
		switch (_prevRoom.ExitLoc)
		{
			case WallLoc.TOP:
				// Example: prev centre (0,0), Exit top (2,4), own bottom (-4,-4). The margin is
				// (6,8), and with y-- it becomes (6,7). The new centre is (6,7), so the bottom
				// door sits at world (2,3) and this room's bottom wall row [3,4] covers prev's top
				// row [3,4].
				margin = _prevRoom.Exit - _doorLocs.bottom;
				margin.y--;
				DoorPositions.Add(_doorLocs.bottom);

				break;
			case WallLoc.BOTTOM:
				margin = _prevRoom.Exit - _doorLocs.top;
				margin.y++;
				DoorPositions.Add(_doorLocs.top);
				break;
			case WallLoc.RIGHT:
				margin = _prevRoom.Exit - _doorLocs.left;
				margin.x++;
				DoorPositions.Add(_doorLocs.left);
				break;
			case WallLoc.LEFT:
				margin = _prevRoom.Exit - _doorLocs.right;
				margin.x--;
				DoorPositions.Add(_doorLocs.right);
				break;
		}
		// The entrance counts as a door even though it was not chosen by addOpenDoors.
		DoorCount++;
		CenterPosition.x += margin.x;
		CenterPosition.y += margin.y;
	}

	/// <summary>
	/// Makes each dimension even, then clamps. Tall rooms (height over 10) become at most 12 high
	/// and 8 wide. Others are at least 8 high.
	/// </summary>
	private void ManageSize()
	{
		// Make it even.
		if (Size.x % 2 == 1)
			Size.x--;
		if (Size.y % 2 == 1)
			Size.y--;

		// Clamp height.
		if (Size.y > 10)
		{
			// Example: (20,13) is made even to (20,12), which is over 10, so it becomes (8,12), a
			// narrow shaft.
			Size.y = Mathf.Min(12, Size.y);
			Size.x = Mathf.Min(8, Size.x);
		}
		else
		{
			Size.y = Mathf.Max(8, Size.y);
		}

		// If both this room and the previous one are taller than 8, width and height are swapped
		// and the width is capped at 16. Example: (8,12) after a tall room becomes (12,8).
		if (Size.y > 8 && _prevRoom != null && _prevRoom.Size.y>8)
		{
			float tmp = Size.y;
			Size.y = Size.x;
			Size.x = tmp;
			
			Size.x = Mathf.Min(16, Size.x);
		}
	}

	/// <summary>
	/// The trigger collider matches Size exactly. The "Rooms" layer is what the overlap and raycast
	/// checks in this class filter on.
	/// </summary>
	private void initParentObject()
	{
		gameObject.transform.localPosition = CenterPosition;
		gameObject.AddComponent<BoxCollider2D>().size = Size;
		gameObject.GetComponent<BoxCollider2D>().isTrigger = true;
		gameObject.layer = LayerMask.NameToLayer("Rooms");

		name = "Room";
	}

	/// <summary>
	/// Background is the first child, placed at z=2 behind the tiles. Its scale is Size divided by
	/// 0.6, e.g. 16×8 gives (26.67, 13.33).
	/// </summary>
	private void makeBackground()
	{
		GameObject tile = (GameObject) Instantiate(AssetManager.Instance.Load(_areaPath));
		tile.transform.SetParent(gameObject.transform);
		tile.transform.SetAsFirstSibling();
		tile.transform.localPosition = new Vector3(0, 0, 2);
		float xscale = 0.6f;
		float yscale = 0.6f;
		tile.transform.localScale = new Vector3(Size.x / xscale, Size.y / yscale, 1);
	}

	/// <summary>
	/// Queries a box one unit larger on every side. The room itself and the neighbour sharing its
	/// wall row account for two hits, so a third room triggers regeneration.
	/// </summary>
	private void checkRoomOverlap()
	{
		var rooms = Physics2D.OverlapAreaAll(
			gameObject.GetComponent<BoxCollider2D>().bounds.min - new Vector3(1, 1),
			gameObject.GetComponent<BoxCollider2D>().bounds.max + new Vector3(1, 1),
			(1 << LayerMask.NameToLayer("Rooms")));
		if (rooms.Length > 2)
			Manager.RegenFlag = true;
	}

	private void initEnemies()
	{
		// The roll must pass EnemyBias and Manager.EnemiesCurrent must be below EnemiesMax. After
		// that, about 40% teleport enemies in now, 30% defer to entering the room, and 30% defer
		// to leaving it.
		if (Random.Range(0f, 1f) < Manager.EnemyBias && Manager.EnemiesCurrent<Manager.EnemiesMax)
		{
			float chance = Random.Range(0f, 1f);
			if (chance <= 0.4f)
			{
				// The integer Random.Range excludes its maximum, so +1 makes SpawnMax reachable.
				int c = Random.Range(Manager.SpawnMin, Manager.SpawnMax + 1);
				for (int i = 0; i < c; i++)
				{
					SpawnEnemy();
				}
			}
			else if (chance <= 0.7f)
			{
				// A deferred spawn counts as exactly one enemy toward the limits, whatever
				// RoomSpawnRuntime later creates.
				Manager.EnemiesCurrent++;
				EnemyCount++;

				gameObject.AddComponent<RoomSpawnRuntime>().SpawnOnEnter = true;
			}
			else
			{
				Manager.EnemiesCurrent++;
				EnemyCount++;
				gameObject.AddComponent<RoomSpawnRuntime>().SpawnOnExit = true;
			}

		}
	}

	/// <summary>
	/// Rewrites the shared Manager.EnemyList in place, so the change applies to every room using
	/// that manager. Each Scout entry keeps its weight and becomes a Soldier.
	/// </summary>
	public void RemoveScouts()
	{
		for (int i = 0; i < Manager.EnemyList.Count; i++)
		{
			if (Manager.EnemyList[i].path.Contains("Scout"))
				Manager.EnemyList[i] = new RoomManager.EnemySpawn(Manager.EnemyList[i].chance, "Enemies/Soldier");
		}
	}

	public void SpawnEnemy()
	{
		// Rooms holding an entrance or exit door get no teleported enemies.
		if (!HasEntranceDoor)
			teleportEnemy();
	}

	/// <summary>
	/// Picks an enemy by cumulative weight, finds floor space, shows the teleport particle, and
	/// instantiates the enemy 0.6 s later. The counters are raised at once, even though the enemy
	/// appears later.
	/// </summary>
	private void teleportEnemy()
	{
		string enemy = "";
		float roll = Random.Range(0f, 1f);
		float chance = 0;
		// Example: weights 0.5, 0.3, 0.2 and a roll of 0.65. The running sum goes 0.5, then 0.8,
		// so the second entry is chosen.
		foreach (RoomManager.EnemySpawn spawn in Manager.EnemyList)
		{
			chance += spawn.chance;
			if (roll < chance)
			{
				enemy = spawn.path;
				break;
			}
		}

		// MakeObjectiveLoc returns a local position, or zero after repeated failures. In that case
		// nothing spawns and nothing is counted.
		Vector3 spawnPos = MakeObjectiveLoc(0.5f);
		if (spawnPos == Vector3.zero)
			return;
		spawnPos.y += 0.35f;

		// If a crate lies within 1 unit, the spawn is lifted 2 units so the enemy drops onto the
		// crate instead of inside it.
		foreach (Collider2D c in Physics2D.OverlapCircleAll(spawnPos + gameObject.transform.position, 1f, (1 << LayerMask.NameToLayer("Destructibles"))))
		{
			if(c.gameObject.GetComponent<Crate>())
			{
				spawnPos.y += 2;
				break;
			}
		}
        LeanTween.delayedCall(gameObject, 0.016f, () =>
        {
            // The delayed callbacks may run after the room is destroyed. Unity's overloaded null
            // check on this and gameObject skips them in that case.
            if (this != null && gameObject != null)
            {
                GameObject particle = (GameObject)Instantiate(_spawnParticle, (spawnPos + gameObject.transform.position), new Quaternion());
                particle.transform.SetParent(GameObject.Find("GameStage").transform);
            }
		});

		// The 0.6 s delay lets the particle play before the enemy appears. The enemy is parented
		// to the room, nudged downward, and aimed at Player.
		LeanTween.delayedCall(gameObject, 0.6f, () =>
		{
			if (this != null && gameObject != null)
			{
				GameObject o = (GameObject)Instantiate(AssetManager.Instance.Load(enemy));
				o.GetComponent<Entity>().timeOut = -1;
				o.transform.SetParent(gameObject.transform);
				o.transform.localPosition = spawnPos;
				o.GetComponent<CollisionControl2D>().AddVelocity(new Vector3(0, -1, 0));
				EnemyAIBase ai = o.GetComponent<EnemyAIBase>();
				if (ai != null)
				{
					ai.SetCurrentTarget(Player);
				}
			}
		});

		Manager.EnemiesCurrent++;
		EnemyCount++;
	}

	/// <summary>
	/// Drops a rescued unit half a unit above newPos with gravity on. Any crate or trap under its
	/// box is destroyed; the overlap query has no layer mask, so any layer is checked.
	/// </summary>
	public void SpawnRescue(Vector3 newPos)
	{
		GameObject o = (GameObject) Instantiate(AssetManager.Instance.Load("RescuedUnit"));
		o.transform.SetParent(gameObject.transform);
		o.transform.localPosition = newPos + new Vector3(0,0.5f,0);
		o.GetComponent<CollisionControl2D>().setUseGravity(true);

		var rooms = Physics2D.OverlapAreaAll(
			o.GetComponent<BoxCollider2D>().bounds.min,
			o.GetComponent<BoxCollider2D>().bounds.max);
		foreach (Collider2D c in rooms)
		{
			if (c.GetComponent<Crate>() || c.name.Contains("Trap"))
				Destroy(c.gameObject);
		}
	}

	/// <summary>
	/// Places the entrance 2 units above newPos and clears civilians, crates, enemies and traps
	/// from the whole room hierarchy so the spawn area is empty.
	/// </summary>
	public void SpawnEntrance(Vector3 newPos)
	{
		GameObject o = (GameObject) Instantiate(AssetManager.Instance.Load("Entrance"));
		o.transform.SetParent(gameObject.transform);
		o.transform.localPosition = newPos + new Vector3(0, 2f, 0);
		o.name = "Entrance";

		Transform[] thingsToDestroy = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform t in thingsToDestroy)
		{
			if (t.gameObject.name.Contains("Civilian") || t.gameObject.GetComponent<Crate>() || t.gameObject.tag == "Enemy" || t.gameObject.name.Contains("Trap"))
				Destroy(t.gameObject);
		}
		// Remove Room Spawning to avoid baby beds spawning on empty.
		if (gameObject.GetComponent<RoomSpawnRuntime>())
		Destroy(gameObject.GetComponent<RoomSpawnRuntime>());


		// Stores the world position, not the local one, for the manager.
		Manager.EntrancePos = o.transform.position;
		// Blocks later teleport spawns through SpawnEnemy.
		HasEntranceDoor = true;
	}
	/// <summary>
	/// Like SpawnEntrance, but only crates and traps are cleared, and the door sits 1.3 units above
	/// newPos.
	/// </summary>
	public void SpawnExit(Vector3 newPos)
	{
		GameObject o = (GameObject) Instantiate(AssetManager.Instance.Load("ExitDoor"));
		o.transform.SetParent(gameObject.transform);
		o.transform.localPosition = newPos + new Vector3(0, 1.3f, 0);
		o.name = "Exit";
		Transform[] thingsToDestroy = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform t in thingsToDestroy)
		{
			if (t.gameObject.GetComponent<Crate>() || t.gameObject.name.Contains("Trap"))
				Destroy(t.gameObject);
		}
		HasEntranceDoor = true;
	}

	/// <summary>
	/// Looks for a floor spot for something radius wide. Each try takes a random x at least 3 units
	/// from each side wall and y 2 units above the bottom edge. Three rays at x-radius, x and
	/// x+radius must all hit Obstacles that are wall tiles of a "ROOM_" parent. It gives up after
	/// 15 tries and returns zero.
	/// </summary>
	public Vector3 MakeObjectiveLoc(float radius)
	{
		Vector2 roomPos = new Vector2(gameObject.transform.position.x, gameObject.transform.position.y);

		Vector3 pos = new Vector3();
		RaycastHit2D h1,h2,h3;
		bool areWallChecksSolid = false;
		int failCounter = 0;
		do
		{
			failCounter++;
			// Example: a 16×8 room gives x in [-5, 5] and y = -2.
			pos = new Vector3(Random.Range(3 - Size.x / 2, -3 + Size.x / 2),
			                  2 - Size.y / 2);
			// Rays start one unit below the candidate and reach 2.5 units down, far enough to meet
			// the bottom wall row centred at -s.y+0.5.
			h1 = Physics2D.Raycast(new Vector2(pos.x-radius, pos.y - 1)+roomPos, Vector2.down, 2.5f,
			                       (1 << LayerMask.NameToLayer("Obstacles")));
			h2 = Physics2D.Raycast(new Vector2(pos.x, pos.y - 1) + roomPos, Vector2.down, 2.5f,
			                       (1 << LayerMask.NameToLayer("Obstacles")));
			h3 = Physics2D.Raycast(new Vector2(pos.x+radius, pos.y - 1) + roomPos, Vector2.down, 2.5f,
			                       (1 << LayerMask.NameToLayer("Obstacles")));

			if (h1.collider != null && h2.collider != null && h3.collider != null)
			{
				GameObject wall1 = h1.collider.gameObject;
				GameObject wall2 = h2.collider.gameObject;
				GameObject wall3 = h3.collider.gameObject;

				areWallChecksSolid = wall1 != null && wall2 != null && wall3 != null;
				areWallChecksSolid = areWallChecksSolid && wall1.GetComponent<WallProperties>()!=null && wall2.GetComponent<WallProperties>() != null && wall3.GetComponent<WallProperties>() != null;
				areWallChecksSolid = areWallChecksSolid && wall1.GetComponent<WallProperties>().Parent.gameObject.name.Contains("ROOM_") && wall2.GetComponent<WallProperties>().Parent.gameObject.name.Contains("ROOM_") && wall3.GetComponent<WallProperties>().Parent.gameObject.name.Contains("ROOM_");
			}
		} while (!areWallChecksSolid && failCounter < 15);
		// Vector3.zero means failure. Callers such as teleportEnemy check for it.
		if (failCounter >= 15)
			return Vector3.zero;

		Debug.DrawRay(new Vector2(pos.x - radius, pos.y) + roomPos, Vector2.down, Color.green, 10000);
		Debug.DrawRay(new Vector2(pos.x, pos.y) + roomPos, Vector2.down, Color.green, 10000);
		Debug.DrawRay(new Vector2(pos.x + radius, pos.y) + roomPos, Vector2.down, Color.green, 10000);
		return pos;
	}

	/// <summary>
	/// Stands a reactor at a random x at least 3 units from the side walls, at the centre height,
	/// and lets gravity drop it to the floor.
	/// </summary>
	private void initReactor()
	{
		if (Random.Range(0f, 1f) < Manager.ReactorBias)
		{
		    GameObject o = (GameObject) Instantiate(AssetManager.Instance.Load("Sprites/Reactor/Reactor"));
		    o.GetComponent<Entity>().timeOut = -1;
		    o.transform.SetParent(gameObject.transform);
		    o.transform.localPosition = new Vector3(Random.Range(3 - Size.x / 2, -3 + Size.x / 2), 0); //Spawns the reactor in a random X position on teh floor.
		    o.GetComponent<CollisionControl2D>().setUseGravity(true);
		}
	}

    /// <summary>
    /// Roughly equal thirds choose among the alarm, drone and laser prefabs. Gravity is off, so the
    /// alarm stays where it is placed.
    /// </summary>
    private void initAlarms()
	{
		if (Random.Range(0f, 1f) < Manager.SensorBias)
		{
		    GameObject o = null;
		    float r = Random.Range(0f, 1f);
		    if (r <= 0.33f)
		    {
			    o = (GameObject) Instantiate(AssetManager.Instance.Load("Enemies/Alarm"));
		    }
		    else if (r <= 0.66f)
		    {
			    o = (GameObject) Instantiate(AssetManager.Instance.Load("Enemies/AlarmDrone"));
		    }
		    else
		    {
			    o = (GameObject) Instantiate(AssetManager.Instance.Load("Enemies/AlarmLaser"));
		    }

		    o.GetComponent<Entity>().timeOut = -1;
		    o.transform.SetParent(gameObject.transform);
		    // The height keeps 4 units from the floor and ceiling. For an 8-high room,
		    // Random.Range(0,0) puts it at exactly y=0.
		    o.transform.localPosition = new Vector3(Random.Range(3 - Size.x / 2, -3 + Size.x / 2), Random.Range(4 - Size.y / 2, -4 + Size.y / 2));
		    o.GetComponent<CollisionControl2D>().setUseGravity(false);
		}
    }

	/// <summary>
	/// Picks one random door spot per wall and rounds each coordinate up to a whole unit.
	/// </summary>
	private void initDoors()
	{
		Vector2 s = Size / 2;
		_doorLocs = new DoorLocations();
		// Example for 16×8, s=(8,4): bottom and top x fall in [-5, 5]. Left becomes
		// x=ceil(-7.5)=-7 and right x=7, both with y from Random.Range(0,0)=0.
		_doorLocs.bottom = new Vector3(Random.Range(-s.x + 3, s.x - 3), -s.y, 0);
		_doorLocs.top = new Vector3(Random.Range(-s.x + 3, s.x - 3), s.y, 0);
		_doorLocs.left = new Vector3(-s.x + 0.5f, Random.Range(-s.y + 4, s.y - 4), 0);
		_doorLocs.right = new Vector3(s.x - 1, Random.Range(-s.y + 4, s.y - 4), 0);

		// Bias doorways so theyre not locked in corners along the horizontal walls. Meant to be 3 units away from either side.
		if (Size.y <= 10)
		{
			// A negative x becomes -(Size.x/2)+4 and a positive one Size.x/2-4. For width 16 that
			// is -4 or 4; exactly 0 stays 0.
			if (_doorLocs.bottom.x < 0)
			{
				_doorLocs.bottom.x = -(Size.x / 2) + 4;
			}
			if (_doorLocs.bottom.x > 0)
			{
				_doorLocs.bottom.x = Size.x / 2 - 4;
			}
			if (_doorLocs.top.x < 0)
			{
				_doorLocs.top.x = -(Size.x / 2) + 4;
			}
			if (_doorLocs.top.x > 0)
			{
				_doorLocs.top.x = Size.x / 2 - 4;
			}
		}

		_doorLocs.bottom.x = Mathf.Ceil(_doorLocs.bottom.x);
		_doorLocs.bottom.y = Mathf.Ceil(_doorLocs.bottom.y);
		_doorLocs.top.x = Mathf.Ceil(_doorLocs.top.x);
		_doorLocs.top.y = Mathf.Ceil(_doorLocs.top.y);
		_doorLocs.left.x = Mathf.Ceil(_doorLocs.left.x);
		_doorLocs.left.y = Mathf.Ceil(_doorLocs.left.y);
		_doorLocs.right.x = Mathf.Ceil(_doorLocs.right.x);
		_doorLocs.right.y = Mathf.Ceil(_doorLocs.right.y);

		_doorLocs.list = new List<Vector3>();
		// Pregenerated rooms offer only side doors.
		if (!Pregenerated)
			_doorLocs.list.Add(_doorLocs.bottom);
		if (!Pregenerated)
			_doorLocs.list.Add(_doorLocs.top);
		_doorLocs.list.Add(_doorLocs.left);
		_doorLocs.list.Add(_doorLocs.right);
	}

	/// <summary>
	/// With probability HorizontalRoomBias it picks a left or right candidate, otherwise a top or
	/// bottom one. Vector3.zero means the chosen group had no candidates, e.g. top or bottom for a
	/// pregenerated room.
	/// </summary>
	private Vector3 getDoorBiased()
	{
		List<Vector3> hz = new List<Vector3>();
		List<Vector3> vt = new List<Vector3>();

		if (_doorLocs.list.Contains(_doorLocs.left))
			hz.Add(_doorLocs.left);
		if (_doorLocs.list.Contains(_doorLocs.right))
			hz.Add(_doorLocs.right);
		if (_doorLocs.list.Contains(_doorLocs.top))
			vt.Add(_doorLocs.top);
		if (_doorLocs.list.Contains(_doorLocs.bottom))
			vt.Add(_doorLocs.bottom);

		if (Random.Range(0f, 1f) < Manager.HorizontalRoomBias)
		{
			if (hz.Count == 0)
				return Vector3.zero;
			return hz[Random.Range(0, hz.Count)];
		}
		else
		{
			if (vt.Count == 0)
				return Vector3.zero;
			return vt[Random.Range(0, vt.Count)];
		}
	}

	/// <summary>
	/// Keeps drawing candidates until DoorCount reaches _maxDoors. A candidate is rejected if it is
	/// zero, already chosen, or points toward another room collider. After more than five tries it
	/// sets RegenFlag and returns with ExitLoc unchanged.
	/// </summary>
	private void addOpenDoors()
	{
		int attempts = 0;

		do
		{
			Vector3 door = getDoorBiased();
			// Must avoid doors leading into other rooms, only allow one door here.
			Vector2 startPoint = CenterPosition; //Use the center position of the room as the ray starting point.
			bool occluded = false;
			// The door's local offset is used as the ray direction from the room centre. Any
			// "Rooms" hit other than this room's own collider blocks that door.
			RaycastHit2D[] hits = Physics2D.RaycastAll(startPoint, new Vector2(door.x, door.y), 60, (1 << LayerMask.NameToLayer("Rooms")));
			foreach (RaycastHit2D h in hits)
			{
				if (h.collider.gameObject != gameObject)
				{
					occluded = true;
				}
			}

			if (door != Vector3.zero && !DoorPositions.Contains(door) && !occluded)
			{
				DoorPositions.Add(door);
				DoorCount++;
				// Each accepted door overwrites Exit, so with two doors the later one becomes the
				// exit.
				Exit = door;
			}

			attempts++;
			if (attempts > 5)
			{
				Manager.RegenFlag=true;
				return;
			}
		} while (DoorCount < _maxDoors);

		// The wall is recovered by matching Exit against the candidates, since only the positions
		// were stored.
		if (Exit == _doorLocs.bottom)
		{
			ExitLoc = WallLoc.BOTTOM;
		}
		else if (Exit == _doorLocs.top)
		{
			ExitLoc = WallLoc.TOP;
		}
		else if (Exit == _doorLocs.left)
		{
			ExitLoc = WallLoc.LEFT;
		}
		else if (Exit == _doorLocs.right)
		{
			ExitLoc = WallLoc.RIGHT;
		}
	}

	/// <summary>
	/// No "good" weights but this stops same floor repetition.
	/// </summary>
	private int floorRandomizer(int last)
	{
		// Floor sprite index sequence: after 1 comes 4, after 4 comes 5, and otherwise 1 to 3 (the
		// max is exclusive). For example 0→2→1→4→5→3.
		if (last == 1) return 4;
		if (last == 4) return 5;
		return Random.Range(1, 4);
	}

	/// <summary>
	/// Builds the bottom row, left column, top row and right column from tile centres at half-unit
	/// offsets. Door gaps become hidden RoomDoor objects, and lights are added at the end. Needs
	/// the "Static" child and the DoorPositions chosen by create.
	/// </summary>
	public void MakeWalls()
	{
		initSpriteSheet();
		Vector2 s = Size / 2;

		int c = 0;

		Vector3 pos = new Vector3(-s.x + 0.5f, -s.y + 0.5f);

        // BOTTOM
		for (int i = 0; i < Size.x; i++)
		{
			// Only the top and bottom rows own corners. The side loops skip their first and last
			// index.
			bool isCorner = i == 0 || i == Size.x-1;
		    // A door at x=2 opens the tiles centred -0.5 to 4.5, a six-tile gap. Tiles one further
		    // out on each side fall within radius 4 and get the "corner" sprite as framing.
		    bool isDoorTile = isInDoorRange(pos, 3, WallLoc.BOTTOM) && !isCorner;
			// Tiles overlapping another room get no shadow.
			bool inOtherRoom = isInOtherRoomRange(pos);

			if (!isDoorTile)
			{
				GameObject o = (GameObject) Instantiate(AssetManager.Instance.Load(_roomPath));
				o.transform.SetParent(gameObject.transform.Find("Static"));
				o.transform.localPosition = pos;
				o.GetComponent<WallProperties>().Parent = this;
				o.GetComponent<WallProperties>().Location = WallLoc.BOTTOM;

				if (isCorner)
				{
					o.GetComponent<SpriteRenderer>().sprite = _atlas["corner"];
					o.GetComponent<WallProperties>().IsCorner = true;
				}
				else if (isInDoorRange(pos, 4, WallLoc.ALL))
				{
					o.GetComponent<SpriteRenderer>().sprite = _atlas["corner"];
				}
				else
				{
					c = floorRandomizer(c);
					o.GetComponent<SpriteRenderer>().sprite = _atlas["floor" + c];
				}

				_walls.Add(o);

				if (!inOtherRoom)
				{
					GameObject shadow = (GameObject) Instantiate(AssetManager.Instance.Load("RoomShadow"));
					shadow.transform.SetParent(o.transform);
					shadow.transform.localPosition = new Vector3(0, -1, 0);
				}
			}
			else if (isDoorTile)
			{
				// Door tiles are parented to the room, not "Static", so they stay out of static
				// batching and can be scaled and toggled.
				GameObject o = (GameObject) Instantiate(AssetManager.Instance.Load("RoomDoor"));
				o.transform.SetParent(gameObject.transform);
				o.transform.localPosition = pos;
				o.GetComponent<WallProperties>().Parent = this;
				o.GetComponent<WallProperties>().Location = WallLoc.BOTTOM;
				o.GetComponent<WallProperties>().IsDoor = true;
				_doorObjects.Add(o);
			}
			pos.x += 1;
		}

        // LEFT
		pos = new Vector3(-s.x + 0.5f, -s.y + 1 + 0.5f);
		for (int i = 1; i < Size.y - 1; i++)
		{
		    bool isDoorTile = isInDoorRange(pos, 3, WallLoc.LEFT);
		    // isInOtherRoomRange adds to _RoomErrors on every overlap, so side tiles count toward
		    // regeneration too.
		    bool inOtherRoom = isInOtherRoomRange(pos);
			if (!isDoorTile)
			{
				GameObject o = (GameObject) Instantiate(AssetManager.Instance.Load(_roomPath));
				o.transform.SetParent(gameObject.transform.Find("Static"));
				o.transform.localPosition = pos;
				o.GetComponent<WallProperties>().Parent = this;
				o.GetComponent<WallProperties>().Location = WallLoc.LEFT;

				if (isInDoorRange(pos, 4, WallLoc.ALL))
					o.GetComponent<SpriteRenderer>().sprite = _atlas["corner"];
				else
					o.GetComponent<SpriteRenderer>().sprite = _atlas["left"];

				_walls.Add(o);
			}
			else if (isDoorTile)
			{
				GameObject o = (GameObject) Instantiate(AssetManager.Instance.Load("RoomDoor"));
				o.transform.SetParent(gameObject.transform);
				o.transform.localPosition = pos;
				_doorObjects.Add(o);
				o.GetComponent<WallProperties>().Parent = this;
				o.GetComponent<WallProperties>().Location = WallLoc.LEFT;
				o.GetComponent<WallProperties>().IsDoor = true;
			}
			pos.y += 1;
		}

        // TOP
		pos = new Vector3(-s.x+0.5f, s.y - 1 + 0.5f);
		for (int i = 0; i < Size.x; i++)
		{
			bool isCorner = i == 0 || i == Size.x - 1;
			bool isDoorTile = isInDoorRange(pos, 3, WallLoc.TOP) && !isCorner;
			bool inOtherRoom = isInOtherRoomRange(pos);

			if (!isDoorTile)
			{
				GameObject o = (GameObject) Instantiate(AssetManager.Instance.Load(_roomPath));
				o.transform.SetParent(gameObject.transform.Find("Static"));
				o.transform.localPosition = pos;
				o.GetComponent<WallProperties>().Parent = this;
				o.GetComponent<WallProperties>().Location = WallLoc.TOP;

				if (isCorner)
				{
					o.GetComponent<SpriteRenderer>().sprite = _atlas["corner"];
					o.GetComponent<WallProperties>().IsCorner = true;
				}
				else if (isInDoorRange(pos, 4, WallLoc.ALL))
				{
					o.GetComponent<SpriteRenderer>().sprite = _atlas["corner"];
				}
				else
				{
					c = floorRandomizer(c);
					o.GetComponent<SpriteRenderer>().sprite = _atlas["floor" + c];
				}

				_walls.Add(o);

				if (!inOtherRoom)
				{
					GameObject shadow = (GameObject) Instantiate(AssetManager.Instance.Load("RoomShadow"));
					shadow.transform.SetParent(o.transform);
					shadow.transform.localPosition = new Vector3(0, -1, 0);
				}
			}
			else if (isDoorTile)
			{
				GameObject o = (GameObject) Instantiate(AssetManager.Instance.Load("RoomDoor"));
				o.transform.SetParent(gameObject.transform);
				o.transform.localPosition = pos;
				o.GetComponent<WallProperties>().Parent = this;
				o.GetComponent<WallProperties>().Location = WallLoc.TOP;
				o.GetComponent<WallProperties>().IsDoor = true;
				_doorObjects.Add(o);
			}
			pos.x += 1;
		}

        // RIGHT
		pos = new Vector3(s.x -1 +0.5f, -s.y + 1 + 0.5f);
		for (int i = 1; i < Size.y - 1; i++)
		{
		    bool isDoorTile = isInDoorRange(pos, 3, WallLoc.RIGHT);
		    bool inOtherRoom = isInOtherRoomRange(pos);
			if (!isDoorTile)
			{
				GameObject o = (GameObject) Instantiate(AssetManager.Instance.Load(_roomPath));
				o.transform.SetParent(gameObject.transform.Find("Static"));
				o.transform.localPosition = pos;
				o.GetComponent<WallProperties>().Parent = this;
				o.GetComponent<WallProperties>().Location = WallLoc.RIGHT;

				if (isInDoorRange(pos, 4, WallLoc.ALL))
					o.GetComponent<SpriteRenderer>().sprite = _atlas["corner"];
				else
					o.GetComponent<SpriteRenderer>().sprite = _atlas["right"];

				_walls.Add(o);
			}
			else if (isDoorTile)
			{
				GameObject o = (GameObject) Instantiate(AssetManager.Instance.Load("RoomDoor"));
				o.transform.SetParent(gameObject.transform);
				o.transform.localPosition = pos;
				o.GetComponent<WallProperties>().Parent = this;
				o.GetComponent<WallProperties>().Location = WallLoc.RIGHT;
				o.GetComponent<WallProperties>().IsDoor = true;
				_doorObjects.Add(o);
			}
			pos.y += 1;
		}

		// Every door starts hidden, scaled to zero and inactive until SetDoorsEnabled(true).
		foreach (var o in _doorObjects)
		{
			GOMacros.SetVisible(o, false);
			GOMacros.SetScale(o, 0, 0, 0);
			o.SetActive(false);
		}
		MakeLights();
	}

	/// <summary>
	/// Places crate stacks on the floor. ObstacleBias is only tested against zero here.
	/// </summary>
	public void MakeCrates()
	{
		Vector2 s = Size / 2;
		if (Manager.ObstacleBias == 0)
			return;

		List<int> heights = new List<int>();

		// The column count is the first integer not below Size.x/1.5-2. For width 16 that is 9
		// columns, 1.5 units apart.
		for (int i = 0; i < Size.x / 1.5f - 2; i++)
		{
			heights.Add(Random.Range(0, 4));
		}

		// Confirm pyramid shape
		for (int i = 0; i < heights.Count - 1; i++)
		{
			// Each left-to-right pass sets an entry to the minimum of itself and the next original
			// value. After three passes an entry is the minimum of four neighbours, e.g.
			// [3,1,2,3,2] becomes [1,1,2,2,2] after one pass.
			heights[i] = Mathf.Min(heights[i], heights[i + 1]);
		}
		for (int i = 0; i < heights.Count - 1; i++)
		{
			heights[i] = Mathf.Min(heights[i], heights[i + 1]);
		}
		for (int i = 0; i < heights.Count - 1; i++)
		{
			heights[i] = Mathf.Min(heights[i], heights[i + 1]);
		}
		// Wider bias (Flat lines would still do this currently)
		for (int i = 3; i < heights.Count - 3; i++)
		{
			for (int j = 0; j < heights[i]; j++)
			{
				// Columns within three of either end stay empty. Each crate must have one of this
				// room's wall tiles within 1 unit below it.
				Vector3 loc = new Vector3(i * 1.5f - s.x + 0.5f, j - s.y + 1.75f);
				Vector2 roomPos = new Vector2(gameObject.transform.position.x, gameObject.transform.position.y);
				RaycastHit2D h = Physics2D.Raycast(new Vector2(loc.x, loc.y) + roomPos, Vector2.down, 1f, (1 << LayerMask.NameToLayer("Obstacles")));
				// Assure we're on top of a wall
				if(h.collider != null && _walls.Contains(h.collider.gameObject))
				{
					GameObject o = (GameObject) Instantiate(AssetManager.Instance.Load(_cratesPath));
					o.name = "Crate";
					o.GetComponent<SpriteRenderer>().sprite = _atlas["crate" + Random.Range(1, 4)];
					o.transform.SetParent(gameObject.transform.Find("Static"));
					o.transform.localPosition = loc;
				}
			}
		}
	}

	/// <summary>
	/// Puts civilians and destructible doodads on every other column just above the floor. title
	/// skips the floor checks. The atlas is built only if missing.
	/// </summary>
	public void MakeDoodads(bool title = false)
	{
		if (_atlas == null)
		{
			initSpriteSheet();
		}



		Vector2 s = Size / 2;
		List<int> heights = new List<int>();

		// One height per tile column (0 to 5), smoothed by one minimum pass. Only columns with
		// height above 1 get anything.
		for (int i = 0; i < Size.x; i++)
		{
			heights.Add(Random.Range(0, 6));
		}

		// Confirm pyramid shape
		for (int i = 0; i < heights.Count - 1; i++)
		{
			heights[i] = Mathf.Min(heights[i], heights[i + 1]);
		}
		// Wider bias (Flat lines would still do this currently)
		for (int i = 2; i < heights.Count - 2; i+=2)
		{
			if(heights[i]>1)
			{
				Vector3 loc = new Vector3(i + Mathf.Floor(1 - s.x), 0 - s.y + 0.75f - 0.00625f);
				Vector2 roomPos = new Vector2(gameObject.transform.position.x, gameObject.transform.position.y);
				RaycastHit2D flor1 = Physics2D.Raycast(new Vector2(loc.x - 1.5f, loc.y + 1) + roomPos, Vector2.down, 1f, (1 << LayerMask.NameToLayer("Obstacles")));
				RaycastHit2D flor2 = Physics2D.Raycast(new Vector2(loc.x, loc.y + 1) + roomPos, Vector2.down, 1f, (1 << LayerMask.NameToLayer("Obstacles")));
				RaycastHit2D flor3 = Physics2D.Raycast(new Vector2(loc.x + 1.5f, loc.y + 1) + roomPos, Vector2.down, 1f, (1 << LayerMask.NameToLayer("Obstacles")));

				// && binds tighter than ||, so title alone is enough. Otherwise all three rays,
				// 1.5 units apart, must hit Obstacles and the middle one must hit this room's
				// wall.
				bool floorExists = flor1.collider != null && flor2.collider != null && flor3.collider != null;
				// Assure we're on top of a wall
				if (title || floorExists && _walls.Contains(flor2.collider.gameObject))
				{
					int ran = Random.Range(1, 6);

					// A roll of 5 places a civilian 2 units higher. Rolls 1 to 4 place a doodad,
					// e.g. 3 uses "dest_0030" plus the damage frames "dest_0031" to "dest_0033".
					if (ran >= 5)
					{
						GameObject o = (GameObject) Instantiate(AssetManager.Instance.Load("Civilian"));
						o.name = "Civilian" + "_" + i + "_" + heights[i];
						o.transform.SetParent(gameObject.transform);
						loc.y += 2;
						o.transform.localPosition = loc;
					}
					else
					{
						GameObject o = (GameObject) Instantiate(AssetManager.Instance.Load(_doodadPath));
						o.GetComponent<SpriteRenderer>().sprite = _atlas["dest_" + ran.ToString("D3") + "0"];
						o.GetComponent<DoodadLife>().Sprites.Add(_atlas["dest_" + ran.ToString("D3") + "1"]);
						o.GetComponent<DoodadLife>().Sprites.Add(_atlas["dest_" + ran.ToString("D3") + "2"]);
						o.GetComponent<DoodadLife>().Sprites.Add(_atlas["dest_" + ran.ToString("D3") + "3"]);

						o.name = "Doodad" + "_" + i + "_" + heights[i];
						o.transform.SetParent(gameObject.transform);
						o.transform.localPosition = loc;
						o.AddComponent<BoxCollider2D>().isTrigger = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Hangs ceiling lights 2.5 units below the top edge on every other column whose smoothed
	/// height is above 2. It reads _atlas without building it, so MakeWalls (which calls it) must
	/// have loaded the atlas first.
	/// </summary>
	public void MakeLights()
	{
		Vector2 s = Size / 2;
		List<int> heights = new List<int>();


		for (int i = 0; i < Size.x; i++)
		{
			heights.Add(Random.Range(0, 6));
		}

		// Confirm pyramid shape
		for (int i = 0; i < heights.Count - 1; i++)
		{
			heights[i] = Mathf.Min(heights[i], heights[i + 1]);
		}
		// Wider bias (Flat lines would still do this currently)
		for (int i = 2; i < heights.Count - 2; i += 2)
		{
			if (heights[i] > 2)
			{
				Vector3 loc = new Vector3(i + Mathf.Floor(1 - s.x), s.y - 2.5f);
				Vector2 roomPos = new Vector2(gameObject.transform.position.x, gameObject.transform.position.y);
				GameObject o = (GameObject) Instantiate(AssetManager.Instance.Load(_doodadPath));
				int ran = Random.Range(1, 3);
				// ran is 1 or 2, giving "light_0001" or "light_0002".
				o.GetComponent<SpriteRenderer>().sprite = _atlas["light_" + ran.ToString("D4")];
				o.name = "Light" + "_" + i + "_" + heights[i];
				o.transform.SetParent(gameObject.transform);
				o.transform.localPosition = loc;
				o.AddComponent<BoxCollider2D>();
				o.GetComponent<CameraParallax>().XFactor = 0.01f;

				GameObject flare = (GameObject) Instantiate(AssetManager.Instance.Load("LightFlare"));
				flare.GetComponent<SpriteRenderer>().sprite = _atlas["light_flare"];
				flare.transform.SetParent(o.transform);
				flare.transform.localPosition = Vector3.zero;
			}
		}
	}

	/// <summary>
	/// Chooses one trap family by a roll gated on level: 0.2 at level 4+, 0.4 at 8+, 0.6 at 12+,
	/// 0.8 at 16+. If a roll's tier is locked, later tiers' level checks usually stop it too, so no
	/// trap is made.
	/// </summary>
	public void MakeTraps()
	{
		float chance = Random.Range(0f, 1f);
		int enough = 0;

		//override the game level if in boss rush game mode.
		int activeLevel = GameManager.Instance.CurrentLevel;
		if (GameManager.Instance.Mode == GameMode.BOSSRUSH)
		{
			activeLevel = 24;
		}

		// The loop repeats only at level 24 or higher, and only when ten retries failed or the
		// roll exceeded 0.8. Those rooms keep rolling until a trap is made.
		do
		{
			chance = Random.Range(0f, 1f);
			enough = 0; // Give up after too much failure.


			if (chance <= 0.2f && activeLevel >= 4)
			{
				// Retries the generator until it places at least one spike, for at most ten extra
				// attempts.
				while (!makeSpikesVertical() && enough < 10)
				{
					enough++;
				}
			}
			else if (chance <= 0.4f && activeLevel >= 8)
			{
				while (!makeSpikesHorizontal() && enough < 10)
				{
					enough++;
				}
			}
			else if (chance <= 0.6f && activeLevel >= 12)
			{
				while (!makeLaserVertical() && enough < 10)
				{
					enough++;
				}
			}
			else if (chance <= 0.8f && activeLevel >= 16)
			{
				makeSaws();
			}
			else if (activeLevel >= 24)
			{
				enough = 10;
			}
		}
		while (enough >= 10 && activeLevel >= 24);
	}

	/// <summary>
	/// Puts spikes on the floor (35%) or the ceiling. Four smoothing passes mean a column qualifies
	/// only if five consecutive 0/1 rolls were all 1. Only columns 3 to 6 that are also at least 3
	/// from the end are tried. Returns whether any spike was placed.
	/// </summary>
	private bool makeSpikesVertical()
	{
		Vector2 s = Size / 2;
		List<int> heights = new List<int>();


		for (int i = 0; i < Size.x - 2; i++)
		{
			heights.Add(Random.Range(0, 2));
		}

		// Confirm pyramid shape
		for (int i = 0; i < heights.Count - 1; i++)
		{
			heights[i] = Mathf.Min(heights[i], heights[i + 1]);
		}
		for (int i = 0; i < heights.Count - 1; i++)
		{
			heights[i] = Mathf.Min(heights[i], heights[i + 1]);
		}
		for (int i = 0; i < heights.Count - 1; i++)
		{
			heights[i] = Mathf.Min(heights[i], heights[i + 1]);
		}
		for (int i = 0; i < heights.Count - 1; i++)
		{
			heights[i] = Mathf.Min(heights[i], heights[i + 1]);
		}
		bool isBottom = Random.Range(0f, 1f) < 0.35f;
		bool sucess = false;
		// Wider bias (Flat lines would still do this currently)
		for (int i = 3; i < heights.Count - 3 && i < 7; i++)
		{
			if (heights[i] != 0)
			{
				// The spike sits 1.4 units in from the floor or ceiling edge, and the ray checks
				// the next unit toward that wall.
				Vector3 loc = new Vector3(i - s.x + 0.5f, isBottom ? -s.y + 1.4f : s.y - 1.4f);
				Vector2 roomPos = new Vector2(gameObject.transform.position.x, gameObject.transform.position.y);
				// Destructibles are included, so a crate hit is not among _walls and fails the
				// check below.
				RaycastHit2D h = Physics2D.Raycast(new Vector2(loc.x, loc.y) + roomPos, isBottom ? Vector2.down : Vector2.up, 1f,
				                                   (1 << LayerMask.NameToLayer("Obstacles")) | (1 << LayerMask.NameToLayer("Destructibles")));
				Debug.DrawRay(loc, Vector2.up);
				// Assure we're on top of a wall
				if (h.collider != null && _walls.Contains(h.collider.gameObject))
				{
					GameObject o = (GameObject) Instantiate(AssetManager.Instance.Load("Traps/Spike"));
					o.name = "SpikeVertical Trap";
					o.GetComponent<SpriteRenderer>().sprite = _atlas["Spike"];
					o.transform.SetParent(gameObject.transform.Find("Static"));
					o.transform.localPosition = loc;
					o.GetComponentInChildren<ObstacleDamage>().Damage = 10;
					// Ceiling spikes are turned 180° to point down.
					if (!isBottom)
						o.transform.localEulerAngles = new Vector3(0, 0, 180);
					sucess = true;
				}
			}
		}

		return sucess;
	}

	/// <summary>
	/// Puts spikes on one side wall, chosen 50/50. Three passes mean four consecutive nonzero rolls
	/// are needed. Rows 2 through Count-3 are tried, e.g. for height 8 only local y -0.5 and 0.5.
	/// </summary>
	private bool makeSpikesHorizontal()
	{
		Vector2 s = Size / 2;
		List<int> heights = new List<int>();


		for (int i = 0; i < Size.y - 2; i++)
		{
			heights.Add(Random.Range(0, 4));
		}

		// Confirm pyramid shape
		for (int i = 0; i < heights.Count - 1; i++)
		{
			heights[i] = Mathf.Min(heights[i], heights[i + 1]);
		}
		for (int i = 0; i < heights.Count - 1; i++)
		{
			heights[i] = Mathf.Min(heights[i], heights[i + 1]);
		}
		for (int i = 0; i < heights.Count - 1; i++)
		{
			heights[i] = Mathf.Min(heights[i], heights[i + 1]);
		}
		bool isLeft = Random.Range(0f, 1f) < 0.5f;
		bool sucess = false;
		// Wider bias (Flat lines would still do this currently)
		for (int i = 2; i < heights.Count - 2; i++)
		{
			if (heights[i] != 0)
			{
				// The spike sits 1.5 units in from the side edge, and the ray checks one unit
				// toward that wall.
				Vector3 loc = new Vector3(isLeft ? -s.x + 1.5f : s.x - 1.5f, i - s.y + 1.5f);
				Vector2 roomPos = new Vector2(gameObject.transform.position.x, gameObject.transform.position.y);
				RaycastHit2D h = Physics2D.Raycast(new Vector2(loc.x, loc.y) + roomPos, isLeft ? Vector2.left : Vector2.right, 1f,
					(1 << LayerMask.NameToLayer("Obstacles")));

				// Assure we're on top of a wall
				if (h.collider != null && _walls.Contains(h.collider.gameObject))
				{
					GameObject o = (GameObject) Instantiate(AssetManager.Instance.Load("Traps/Spike"));
					o.name = "SpikeHorizontal Trap";
					o.GetComponent<SpriteRenderer>().sprite = _atlas["Spike"];
					o.transform.SetParent(gameObject.transform.Find("Static"));
					o.transform.localPosition = loc;
					o.GetComponentInChildren<ObstacleDamage>().Damage = 10;
					if (!isLeft)
						o.transform.localEulerAngles = new Vector3(0, 0, 90);
					else
						o.transform.localEulerAngles = new Vector3(0, 0, -90);
					sucess = true;
				}
			}
		}

		return sucess;
	}

	/// <summary>
	/// Places one moving blade one unit in from a top corner. The sprite path depends on
	/// GameManager.Instance.TileSet, and the period is 1 or 2.
	/// </summary>
	private void makeSaws()
	{
		Vector2 s = Size / 2;
		s.x--;
		s.y--;
		bool isLeft = Random.Range(0f, 1f) < 0.5f;
		bool ishorz = Random.Range(0f, 1f) < 0.66f;

		GameObject o = (GameObject) Instantiate(AssetManager.Instance.Load("Traps/Blade"));
		o.name = "Saw Trap";
		o.transform.SetParent(gameObject.transform);
		o.transform.localPosition = new Vector3(isLeft ? -s.x : s.x, ishorz ? s.y : s.y);
		o.GetComponent<DragonBonesSprite>().DragonBonesPath = "Sprites/Stages/Stage" + GameManager.Instance.TileSet + "/Traps/saw";
		ObstacleMove move = o.GetComponent<ObstacleMove>();
		// The move distances Size.x-2 and Size.y-2 equal the gap between the inset opposite sides,
		// e.g. 14 across a 16-wide room.
		move.Period = Random.Range(0f, 1f) < 0.5f ? 1 : 2;
		o.GetComponentInChildren<ObstacleDamage>().Damage = 10;
		if (ishorz)
		{
			if (Random.Range(0f, 1f) < 0.5f)
			{
				if (isLeft)
				{
					move.EndPoint = new Vector3(Size.x - 2, 0, 0);
				}
				else
				{
					move.EndPoint = new Vector3(-Size.x + 2, 0, 0);
				}
			}
			else
			{
				move.EndPoint = new Vector3(0, -Size.y + 2, 0);
			}
		}
		else
		{
			move.EndPoint = new Vector3(0, -(Size.y - 2), 0);
		}
	}

	/// <summary>
	/// Same placement as makeSpikesVertical, but with seven smoothing passes (eight consecutive
	/// nonzero rolls of 0 to 2), columns 3 to 5, and a laser that faces across the room.
	/// </summary>
	private bool makeLaserVertical()
	{
		Vector2 s = Size / 2;
		List<int> heights = new List<int>();


		for (int i = 0; i < Size.x - 2; i++)
		{
			heights.Add(Random.Range(0, 3));
		}

		// Confirm pyramid shape
		for (int i = 0; i < heights.Count - 1; i++)
		{
			heights[i] = Mathf.Min(heights[i], heights[i + 1]);
		}
		for (int i = 0; i < heights.Count - 1; i++)
		{
			heights[i] = Mathf.Min(heights[i], heights[i + 1]);
		}
		for (int i = 0; i < heights.Count - 1; i++)
		{
			heights[i] = Mathf.Min(heights[i], heights[i + 1]);
		}
		for (int i = 0; i < heights.Count - 1; i++)
		{
			heights[i] = Mathf.Min(heights[i], heights[i + 1]);
		}
		for (int i = 0; i < heights.Count - 1; i++)
		{
			heights[i] = Mathf.Min(heights[i], heights[i + 1]);
		}
		for (int i = 0; i < heights.Count - 1; i++)
		{
			heights[i] = Mathf.Min(heights[i], heights[i + 1]);
		}
		for (int i = 0; i < heights.Count - 1; i++)
		{
			heights[i] = Mathf.Min(heights[i], heights[i + 1]);
		}
		bool isBottom = Random.Range(0f, 1f) < 0.5f;
		// A random whole-number delay from 3 to 6, the upper bound being exclusive.
		int length = Random.Range(3, 7);
		bool sucess = false;

		// Wider bias (Flat lines would still do this currently)
		for (int i = 3; i < heights.Count - 3 && i < 6; i++)
		{
			if (heights[i] != 0)
			{
				Vector3 loc = new Vector3(i - s.x + 0.5f, isBottom ? -s.y + 1.4f : s.y - 1.4f);
				Vector2 roomPos = new Vector2(gameObject.transform.position.x, gameObject.transform.position.y);
				RaycastHit2D h = Physics2D.Raycast(new Vector2(loc.x, loc.y) + roomPos, isBottom ? Vector2.down : Vector2.up, 1f,
				                                   (1 << LayerMask.NameToLayer("Obstacles")) | (1 << LayerMask.NameToLayer("Destructibles")));
				Debug.DrawRay(loc, Vector2.up);
				// Assure we're on top of a wall
				if (h.collider != null && _walls.Contains(h.collider.gameObject))
				{
					GameObject o = (GameObject) Instantiate(AssetManager.Instance.Load("Traps/LaserVariable"));
					o.name = "Laser Trap";
					o.transform.SetParent(gameObject.transform);
					{
						if (!isBottom)
						{
							o.transform.localEulerAngles = new Vector3(0, 0, -90);
							o.transform.localPosition = loc + new Vector3(0, 0.1f, 0);
						}
						else
						{
							o.transform.localEulerAngles = new Vector3(0, 0, 90);
							o.transform.localPosition = loc + new Vector3(0, -0.1f, 0);
						}
					}
					o.GetComponent<ObstacleLaser>().ActiveTime = 2;
					o.GetComponent<ObstacleLaser>().Delay = length;
					// The beam length scales with room height, e.g. 8 gives 3×8-7 = 17.
					o.transform.Find("Beam").localScale = new Vector3(Size.y * 3 - 7, 1.7f);
					o.GetComponentInChildren<ObstacleDamage>().Damage = 10;
					sucess = true;
				}
			}
		}

		return sucess;
	}

	/// <summary>
	/// True when pos lies within radius along the wall and within half a unit across it, for some
	/// chosen door on the walls being asked about. Each door's wall is recovered by comparing it
	/// with _doorLocs.
	/// </summary>
	private bool isInDoorRange(Vector3 pos, float radius, WallLoc w)
	{
		foreach (Vector3 v in DoorPositions)
		{
			bool VERTICAL = v == _doorLocs.bottom || v == _doorLocs.top;
			bool HORIZONTAL = v == _doorLocs.left || v == _doorLocs.right;
			bool VERTICAL_CHECK = w == WallLoc.TOP || w == WallLoc.BOTTOM;
			bool HORIZONTAL_CHECK = w == WallLoc.LEFT || w == WallLoc.RIGHT;
			if (VERTICAL && (VERTICAL_CHECK || w == WallLoc.ALL) && Mathf.Abs(pos.x - v.x) <= radius && Mathf.Abs(pos.y - v.y) <= 0.5f)
				return true;
			if (HORIZONTAL && (HORIZONTAL_CHECK || w == WallLoc.ALL) && Mathf.Abs(pos.y - v.y) <= radius && Mathf.Abs(pos.x - v.x) <= 0.5f)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Like isInDoorRange, but only for the exit door and only when it is on the top or bottom
	/// wall.
	/// </summary>
	private bool isInDoorRangeExit(Vector3 pos, float radius)
	{
		foreach (Vector3 v in DoorPositions)
		{
			if (v == Exit && (v == _doorLocs.bottom || v == _doorLocs.top) && Mathf.Abs(pos.x - v.x) <= radius && Mathf.Abs(pos.y - v.y) <= 0.5f)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Tests whether a local point also lies inside another room's collider. More than one hit
	/// means a room besides this one.
	/// </summary>
	private bool isInOtherRoomRange(Vector3 pos)
	{
		int buildingLayerMask = (1 << LayerMask.NameToLayer("Rooms"));
		Collider2D[] hits = Physics2D.OverlapPointAll(new Vector2(pos.x + gameObject.transform.position.x, pos.y + gameObject.transform.position.y), buildingLayerMask);
		if (hits.Length > 1)
		{
			_RoomErrors++;
			if (_RoomErrors>=14)
				Manager.RegenFlag=true;

			// A tile in the right-most column is reported as not overlapping, so it still gets its
			// shadow.
			if (pos.x == (Size.x / 2) - 0.5f || pos.x == (-Size.x / 2) - 0.5f)
			{
				//We are in a corner. The corner may not have a door on it so we are checking if there is a door on this corner to fix a missing door problem. 
				return false;
			}
			else
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Looks through obstacle and trap tiles inside this room's rectangle for wall tiles shared
	/// with another room. Other rooms covering such a tile get a hidden door there, and the tile is
	/// removed unless a room matching this one's CenterPosition.x is found first.
	/// </summary>
	public void CleanUpHangingWalls()
	{
		Vector2 s = Size / 2;

		int contact = 0;
		int buildingLayerMask = (1 << LayerMask.NameToLayer("Obstacles"));
		buildingLayerMask = buildingLayerMask | (1 << LayerMask.NameToLayer("Traps"));

		Collider2D[] walls2d = Physics2D.OverlapAreaAll(new Vector2(gameObject.transform.position.x - s.x, gameObject.transform.position.y - s.y),
		                                                new Vector2(gameObject.transform.position.x + s.x, gameObject.transform.position.y + s.y), buildingLayerMask);
		int bottomRoomCount = 0;
		foreach (Collider2D g in walls2d)
		{
			WallProperties squares = g.gameObject.GetComponent<WallProperties>();

			if (squares == null)
                continue;
            if(squares.IsDoor)
                continue;


			if (squares.Parent.gameObject.name.Contains("ROOM_") || squares.Parent.gameObject.name.Contains("Room"))
			{
				contact++;
				int buildingLayerMask2 = (1 << LayerMask.NameToLayer("Rooms"));

				Collider2D[] hitColliders = Physics2D.OverlapPointAll(g.transform.position, buildingLayerMask2);

				// Selection: non-corner tiles covered by at least two rooms, any tile covered by
				// three, or any damaging trap tile.
				if (hitColliders.Length > 1 && !g.gameObject.GetComponent<WallProperties>().IsCorner || hitColliders.Length > 2 || g.GetComponent<ObstacleDamage>() != null)
				{
					bottomRoomCount++;
					bool sameRoom = false;
					// The room collider match is by x centre only. The order of colliders from
					// OverlapPointAll decides how many doors are made before a match stops the
					// scan.
					for (int i = 0; i < hitColliders.Length; i++)
					{
						//Check to see if the two collided here is the same room. (No room center changed) and move onto the next one

						if (CenterPosition.x == hitColliders[i].gameObject.GetComponent<RoomBehaviour>().CenterPosition.x)
						{
							sameRoom = true;
							bottomRoomCount--;
							break;
						}
						else
						{
							GameObject o = (GameObject) Instantiate(AssetManager.Instance.Load("RoomDoor"));
							o.transform.position = g.gameObject.transform.position;
							o.transform.SetParent(hitColliders[i].gameObject.transform);
							o.GetComponent<WallProperties>().IsDoor = true;
							GOMacros.SetVisible(o, false);
							GOMacros.SetScale(o, 0, 0, 0);
							o.SetActive(false);
							// Registering with the other room makes its SetDoorsEnabled toggle
							// this door.
							hitColliders[i].gameObject.GetComponent<RoomBehaviour>().addDoor(o);
							o.GetComponent<WallProperties>().Parent = hitColliders[i].gameObject.GetComponent<RoomBehaviour>();
							if (g.gameObject.GetComponent<ObstacleDamage>() != null)
							{
								Destroy(g.gameObject);
							}
						}
					}
					//Destroy Wall.
					if (!sameRoom)
						DestroyImmediate(g.gameObject);
				}
			}
		}
		_walls.TrimExcess();
	}

	/// <summary>
	/// Opening shows each door and grows it to full scale over 0.3 s. Closing shrinks it to zero
	/// over 0.3 s, then deactivates and hides it once the tween completes.
	/// </summary>
	public void SetDoorsEnabled(bool b)
	{
		if (b)
		{
			foreach (GameObject o in _doorObjects)
			{
                GOMacros.SetVisible(o, true);
                LeanTween.scale(o, new Vector3(1, 1, 1), 0.3f);
                o.SetActive(true);
            }
        }
        else
        {

            foreach (GameObject o in _doorObjects)
            {
                LeanTween.scale(o, new Vector3(0, 0, 0), 0.3f).setOnComplete(()=> {o.SetActive(false); GOMacros.SetVisible(o, false); });

            }
		}
	}
}
