/*
 * Spawns enemies into a room when a player first enters or first leaves it. A coroutine polls
 * every 0.25 s for a Players-layer collider inside the room's area. When the player first enters
 * or first leaves, and fewer than 3 enemies are in the room, it teleports in a random number of
 * enemies. Each teleport shows a particle almost at once, then after 0.6 s creates a
 * weighted-random enemy aimed at the stored player. The stored player is set just after doEnter
 * returns, so it is in place before these delayed callbacks read it.
 */
using UnityEngine;
using System.Collections;

public class RoomSpawnRuntime : MonoBehaviour {
	private RoomBehaviour _behaviour;
	public bool SpawnOnEnter = false;
	public bool SpawnOnExit = false;
	private bool _didEnter;
	private bool _didExit;
	private bool _hasPlayer;
	private Object _spawnParticle;

	private GameObject _player;
	private GameObject _enemy;

	void Awake() {
		_spawnParticle = AssetManager.Instance.Load("Particles/teleport/teleport_anim");
	}


	void Start () {
		_behaviour = gameObject.GetComponent<RoomBehaviour> ();

		_didEnter = false;
		_didExit = false;
		_hasPlayer = false;
		StartCoroutine(searchLoop());
	}

	private void rollEnemy() {
		string selected = "";
		// Cumulative weight pick: with chances 0.5, 0.3, 0.2 and rand 0.65, the running total
		// reaches 0.5 (no) and then 0.8 (yes), so the second path is chosen.
		float rand = Random.Range(0f, 1f);
		float chance = 0;
		foreach(RoomManager.EnemySpawn espawn in _behaviour.Manager.EnemyList) {
			chance += espawn.chance;
			if(rand < chance) {
				selected = espawn.path;
				break;
			}
		}

		_enemy = (GameObject)Instantiate(AssetManager.Instance.Load(selected));
		_enemy.SetActive(false);
	}
		
	private IEnumerator searchLoop() {
		while(gameObject != null) {
			searchPlayer();
			yield return new WaitForSeconds(0.25f);
		}
	}	

	
	private void searchPlayer() {
		Vector2 halfBound = _behaviour.Size / 2f;

		if(SpawnOnExit) {
			// With SpawnOnExit the detection width shrinks to 20%, so the player counts as leaving
			// once out of a central strip; a room 20 wide gives a half-width of 2, a strip 4 wide.
			halfBound.x *= 0.2f;
		}


		Collider2D[] colliding = Physics2D.OverlapAreaAll(new Vector2 (gameObject.transform.position.x - halfBound.x,
								gameObject.transform.position.y - halfBound.y),
			new Vector2 (gameObject.transform.position.x + halfBound.x,
				gameObject.transform.position.y + halfBound.y),
			1 << LayerMask.NameToLayer ("Players"));
		
		// Only the change between empty and occupied triggers anything; the first overlapping
		// collider becomes the target that spawned enemies chase.
		if (!_hasPlayer && colliding.Length != 0) {
			doEnter ();
			_player = colliding [0].gameObject;
			_hasPlayer = true;
		} else if (_hasPlayer && colliding.Length == 0) {
			doExit ();
			_hasPlayer = false;
		}		
	}

	private int enemyCount() {
		Vector2 halfBound = _behaviour.Size / 2f;
		Collider2D[] colliding = Physics2D.OverlapAreaAll(new Vector2 (gameObject.transform.position.x - halfBound.x,
								gameObject.transform.position.y - halfBound.y),
			new Vector2 (gameObject.transform.position.x + halfBound.x,
				gameObject.transform.position.y + halfBound.y),
			1 << LayerMask.NameToLayer ("Enemies"));
		return colliding.Length;
	}

	private void doEnter() {
		// _didEnter is set even when nothing spawns and this class never clears it, so spawning on
		// enter happens at most once per room.
		if (!_didEnter) {
			if(SpawnOnEnter && enemyCount() < 3) {
				// Random.Range with ints excludes its max, so the +1 makes SpawnMax reachable;
				// SpawnMin 2 and SpawnMax 4 yield 2, 3 or 4.
				int n = Random.Range(_behaviour.Manager.SpawnMin, _behaviour.Manager.SpawnMax+1);
				for(int i = 0; i < n; i++) {
					teleportEnemy();
				}
			}
		}
		_didEnter = true;
	}

	private void doExit() {
		if (!_didExit) {
			if(SpawnOnExit && enemyCount() < 3) {
				int n = Random.Range(_behaviour.Manager.SpawnMin, _behaviour.Manager.SpawnMax+1);
				for(int i = 0; i < n; i++) {
					teleportEnemy();
				}
			}
		}
		_didExit = true;
	}


	private void teleportEnemy() {
		Vector3 spawnPos = _behaviour.MakeObjectiveLoc (0.5f);
		// A zero vector from MakeObjectiveLoc is taken as no usable spot, and this one enemy is
		// skipped.
		if(spawnPos == Vector3.zero) {
			return;
		}

		spawnPos.y += 0.35f;
		// spawnPos is relative to the room, so the room position is added for the world-space
		// crate check; a crate within radius 1 lifts the spawn 2 units.
		Collider2D[] colliding = Physics2D.OverlapCircleAll (spawnPos + gameObject.transform.position, 1f, 1 << LayerMask.NameToLayer ("Destructibles"));
		foreach(Collider2D each in colliding) {
			if (each.gameObject.GetComponent<Crate> ()) {
				spawnPos.y += 2f;
				break;
			}
		}

		// Tying the delayed calls to gameObject links them to this room; the null checks guard
		// against the room being gone when they fire.
		LeanTween.delayedCall (gameObject, 0.016f, () => {
			if(gameObject != null) {
				GameObject tele = Instantiate(_spawnParticle, spawnPos + gameObject.transform.position, new Quaternion()) as GameObject;

				tele.transform.SetParent(GameObject.Find("GameStage").transform);
			}
		});

		LeanTween.delayedCall (gameObject, 0.6f, () => {
			if(gameObject != null) {

				//生成処理
				rollEnemy();
				_enemy.SetActive(true);
				_enemy.GetComponent<Entity> ().timeOut = -1f;
				_enemy.transform.SetParent (gameObject.transform);
				_enemy.transform.localPosition = spawnPos;
				_enemy.GetComponent<CollisionControl2D> ().AddVelocity (new Vector3 (0f, -1f, 0f));


				//Currentの設定
				if (_enemy.GetComponent<ShootBase> ()) {
					_enemy.GetComponent<ShootBase> ().enabled = false;
				}
				EnemyAIBase eai = _enemy.GetComponent<EnemyAIBase> ();
				if (eai != null) {
					eai.SetCurrentTarget (_player);
				}

				//少し待ってからShootBaseをアクティベート
				GameObject spawned = _enemy;
				LeanTween.delayedCall (gameObject, 1f,
					() => {
						if(spawned != null && spawned.GetComponent<ShootBase>() != null) {
							spawned.GetComponent<ShootBase> ().enabled = true;
						}
					});

				//矢印の生成
				GameObject locator = (GameObject)Instantiate(AssetManager.Instance.Load("UI/InGame/EnemyPointer"));
				locator.transform.SetParent(GameObject.Find("CanvasUI").transform.Find("Locators").transform);
				GOMacros.SetScale(locator, 0.7f, 0.7f, 1f);
				locator.GetComponent<EnemyLocator>().AutoUpdate = false;
				locator.GetComponent<EnemyLocator>().Target = _enemy;

				//出現時のキャラとの判定
				Collider2D[] colliding = Physics2D.OverlapCircleAll (_enemy.transform.position, 2f, 1 << LayerMask.NameToLayer ("Players"));
				foreach(Collider2D each in colliding) {
					float angle = GOMacros.getAngleTo(_enemy, each.gameObject);
					// The sign of the cosine is +1 or -1, so each nearby player gets a horizontal
					// speed of plus or minus 4 and an upward speed of 6.
					float sign = Mathf.Sign(Mathf.Cos(Mathf.Deg2Rad * angle));

					each.gameObject.GetComponent<CollisionControl2D> ().setVelocityX (sign * 4f);
					each.gameObject.GetComponent<CollisionControl2D> ().setVelocityY (6f);
					each.gameObject.GetComponent<CharControl> ().AddKnockback (0.5f);
				}
			}
		});
	}
}
