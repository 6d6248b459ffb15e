using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sits on the main camera and generates the random room chain under GameStage from the settings
/// GameManager hands it. Each RoomBehaviour builds itself and reports back through RegenFlag
/// (the chain or the room is thrown away and rolled again), EnemiesCurrent and EntrancePos.
/// </summary>
public class RoomManager : MonoBehaviour {

	/// <summary>
	/// One weighted entry of the enemy pool: chance is its share of the cumulative roll, path its
	/// prefab.
	/// </summary>
	[System.Serializable]
	public struct EnemySpawn {
		public float chance;
		public string path;

		public EnemySpawn (float chance, string path) {
			this.chance = chance;
			this.path = path;
		}
	}

	public List<EnemySpawn> EnemyList = new List<EnemySpawn> ();
	public float EnemyBias;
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
	public int EnemiesCurrent;
	public float ObstacleBias;
	public float HorizontalRoomBias;
	public float RescueBias;
	public string TileAtlas = "";
	public bool RegenFlag;
	public Vector3 EntrancePos;

	private int MAX_TRIES = 20;
	private int MAX_ROLLS = 200;
	private List<RoomBehaviour> _rooms = new List<RoomBehaviour> ();

	public void MakeStageAssets (int tileSet) {
		TileAtlas = "Atlases/Stage" + tileSet + "Tiles";
	}

	/// <summary>
	/// Rooms are chained from the origin of gameStage, which is expected at the world origin. Rooms
	/// already under gameStage marked Pregenerated (a boss room of the scene) are joined into the
	/// middle of the chain and keep their own walls.
	/// </summary>
	public void Generate (GameObject gameStage) {
		List<RoomBehaviour> pregenerated = new List<RoomBehaviour> ();
		foreach (RoomBehaviour r in gameStage.GetComponentsInChildren<RoomBehaviour> ()) {
			if (r.Pregenerated)
				pregenerated.Add (r);
		}

		// Whole chains are rolled, and the first whose rooms all come out clean is kept. A long
		// chain (eight rooms and more) almost never does: each turn risks a room touching one before
		// the last, and a chain that goes on from a room without an exit lands on top of it. So the
		// try after the last is searched a room at a time.
		int tries = 0;
		do {
			clearRooms ();
			RegenFlag = false;
			EnemiesCurrent = 0;
			makeChain (gameStage, pregenerated, tries == MAX_TRIES ? MAX_ROLLS : 0);
			tries++;
		} while (RegenFlag && tries <= MAX_TRIES);

		// MakeWalls counts against RegenFlag the wall tiles lying in other rooms, and a room
		// between two neighbours shares a row or column with each; the layout is settled here, so
		// RegenFlag keeps the chain's verdict.
		bool flagged = RegenFlag;
		foreach (RoomBehaviour r in _rooms) {
			if (!r.Pregenerated)
				r.MakeWalls ();
		}
		RegenFlag = flagged;

		foreach (RoomBehaviour r in _rooms) {
			r.CleanUpHangingWalls ();
		}

		foreach (RoomBehaviour r in _rooms) {
			if (r.Pregenerated)
				continue;
			if (!r.IsFirst && Random.Range (0f, 1f) < ObstacleBias)
				r.MakeCrates ();
			r.MakeDoodads ();
			if (!r.IsFirst && !r.IsLast)
				r.MakeTraps ();
		}

		RoomBehaviour first = _rooms[0];
		RoomBehaviour last = _rooms[_rooms.Count - 1];
		first.SpawnEntrance (floorPos (first));
		last.SpawnExit (floorPos (last));

		if (_rooms.Count > 2 && Random.Range (0f, 1f) < RescueBias) {
			RoomBehaviour r = _rooms[Random.Range (1, _rooms.Count - 1)];
			r.SpawnRescue (floorPos (r));
		}

		// Enemies teleport only onto walls, so the level is topped up to EnemiesMin now that they
		// stand. Entrance and exit rooms refuse spawns, so the attempts are capped.
		int attempts = 0;
		while (EnemyList.Count > 0 && EnemiesCurrent < EnemiesMin && attempts < EnemiesMin * 4) {
			_rooms[Random.Range (1, _rooms.Count)].SpawnEnemy ();
			attempts++;
		}

		foreach (RoomBehaviour r in _rooms) {
			if (!r.Pregenerated)
				r.MakeStatic ();
		}
	}

	/// <summary>
	/// Builds the chain one room at a time, so RegenFlag speaks of the room just made: it touches a
	/// room other than the one it attaches to (checkRoomOverlap), or finds no exit that is not
	/// aimed at another room (addOpenDoors). While rolls are left a flagged room is thrown away and
	/// rolled again, and after three such rolls in a row the room before it goes too, since its
	/// exit leads nowhere; a room left without an exit keeps ExitLoc TOP and Exit zero, which would
	/// align the next room onto its middle. Without rolls flagged rooms are kept, and RegenFlag
	/// ends set.
	/// </summary>
	private void makeChain (GameObject gameStage, List<RoomBehaviour> pregenerated, int rolls) {
		int count = Random.Range (RoomsMin, RoomsMax + 1);
		int pregenAt = Mathf.Max (1, count / 2);
		int fails = 0;
		bool flagged = false;

		for (int i = 0; i < count;) {
			RoomBehaviour prev = _rooms.Count > 0 ? _rooms[_rooms.Count - 1] : null;
			RegenFlag = false;
			if (i == pregenAt && !prev.Pregenerated) {
				foreach (RoomBehaviour p in pregenerated) {
					p.Manager = this;
					p.DoorCount = 0;
					p.createPregenerated (prev);
					_rooms.Add (p);
					prev = p;
				}
				flagged |= RegenFlag;
				RegenFlag = false;
			}

			RoomBehaviour room = makeRoom (gameStage, i, count, prev);
			if (RegenFlag && rolls > 0) {
				rolls--;
				removeRoom (room);
				if (++fails >= 3 && prev != null && !prev.Pregenerated) {
					_rooms.Remove (prev);
					removeRoom (prev);
					fails = 0;
					i--;
				}
				continue;
			}
			flagged |= RegenFlag;
			_rooms.Add (room);
			fails = 0;
			i++;
		}
		RegenFlag = flagged;
	}

	private RoomBehaviour makeRoom (GameObject gameStage, int i, int count, RoomBehaviour prev) {
		GameObject go = new GameObject ("Room");
		go.transform.SetParent (gameStage.transform, false);
		new GameObject ("Static").transform.SetParent (go.transform, false);
		RoomBehaviour room = go.AddComponent<RoomBehaviour> ();
		room.Manager = this;
		room.IsFirst = i == 0;
		room.IsLast = i == count - 1;

		Vector2 size = new Vector2 (Random.Range (WidthMin, WidthMax + 1), Random.Range (HeightMin, HeightMax + 1));
		if (prev == null)
			room.create (Vector2.zero, size);
		else
			room.create (prev, size);

		// Wall checks such as MakeObjectiveLoc look for ROOM_ in the owner's name.
		go.name = "ROOM_" + i;
		return room;
	}

	/// <summary>
	/// At once, so the physics checks of the next roll no longer see it; its enemies are uncounted.
	/// </summary>
	private void removeRoom (RoomBehaviour room) {
		EnemiesCurrent -= room.EnemyCount;
		DestroyImmediate (room.gameObject);
	}

	private void clearRooms () {
		foreach (RoomBehaviour r in _rooms) {
			if (r != null && !r.Pregenerated)
				DestroyImmediate (r.gameObject);
		}
		_rooms.Clear ();
	}

	/// <summary>
	/// A point on the floor's surface, local to the room: MakeObjectiveLoc's spot one unit lower, or
	/// the middle of the floor when it finds none.
	/// </summary>
	private Vector3 floorPos (RoomBehaviour room) {
		Vector3 pos = room.MakeObjectiveLoc (1f);
		if (pos == Vector3.zero)
			pos = new Vector3 (0f, 2 - room.Size.y / 2);
		pos.y -= 1;
		return pos;
	}
}
