/*
 * Spawns a scout's reinforcements. Unless this is a preloader copy made before the game starts,
 * Start builds Summoned inactive enemies from random Enemies paths. Summon hands the job to the
 * surrounding room when no paths are set. Otherwise it starts staggered coroutines, each of which
 * shows a teleport effect, waits, then activates one prepared enemy at that spot aimed at the
 * target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyScoutSpawn : MonoBehaviour {
	public int Summoned = 1;
	public List<string> Enemies = new List<string>();
	
	private List<GameObject> _summons = new List<GameObject>();
	private List<Vector3> _pos = new List<Vector3>();
	private Object _spawnParticle;
	private GameObject _target;
	private int _index;
	private bool _didSpawn;
	
	void Awake() {
		_spawnParticle = AssetManager.Instance.Load("Particles/teleport/teleport_anim");
		_didSpawn = false;
	}

	// Use this for initialization
	void Start () {
		if(!GameManager.Instance.GameStarted && gameObject.GetComponent<Entity>().IsPreloader) {
			return;
		}
		initSummons();
	}
	
	void Update() {
		
	}
	
	void OnDestroy() {
		foreach(GameObject g in _summons) {
			// Only summons that were never activated are destroyed; active ones outlive this
			// object.
			if(g != null && !g.activeSelf) {
				Destroy(g);
			}
		}
	}
	
	public void Summon(GameObject target, Collider2D room = null) {
		_didSpawn = true;
		_target = target;
		
		Collider2D col = Physics2D.OverlapPoint(gameObject.transform.position, 1 << LayerMask.NameToLayer("Rooms"));
		if(room != null) {
			col = room;
		}
		// Inside a room and with no enemy paths set, the room spawns Summoned enemies itself and
		// no local summons are used.
		if(col != null && Enemies.Count == 0) {
			col.GetComponent<RoomBehaviour>().Player = _target;
			col.GetComponent<RoomBehaviour>().RemoveScouts();
			for(int i = 0; i < Summoned; i++) {
				col.GetComponent<RoomBehaviour>().SpawnEnemy();
			}
			
			return;
		}
		
		StartCoroutine(summonList());
	}
	
	private void initSummons() {
		if(Enemies.Count > 0) {
			for(int i = 0; i < Summoned; i++) {
				// Each summon is kept inactive under GameStage with timeOut -1 until summonOne
				// wakes it.
				GameObject summon = (GameObject)Instantiate(AssetManager.Instance.Load(Enemies[Random.Range(0, Enemies.Count)]));
				summon.GetComponent<Entity>().timeOut = -1;
				summon.transform.SetParent(GameObject.Find("GameStage").transform);
				
				summon.SetActive(false);
				_summons.Add(summon);
			}
		}
	}
	
	private IEnumerator summonList() {
		_index = 0;
		
		yield return new WaitForSeconds(0.33f);
		
		while(!enabled) {
			yield return new WaitForSeconds(0.1f);
		}
		
		for(int i = 0; i < Summoned; i++) {
			// Launches are 0.33 s apart, each with the next index.
			StartCoroutine(summonOne(_index));
			_index ++;
			
			yield return new WaitForSeconds(0.33f);
		}
	}
	
	private IEnumerator summonOne(int index) {
		Vector3 offset = Vector3.zero;
		offset.x += Random.Range(-1.0f, 1.0f);
		offset.y += 0.35f;
		
		// Unity's overloaded null check also catches a destroyed component or object here.
		if(this != null && gameObject != null && _summons.Count > index && _summons[index] != null) {
			GameObject spawn = (GameObject)Instantiate(_spawnParticle, offset + gameObject.transform.position, new Quaternion());
			// _pos gets its entries in launch order, and the activation step below reads them back
			// with _pos[index].
			_pos.Add(offset + gameObject.transform.position);
			spawn.transform.SetParent(GameObject.Find("GameStage").transform);
		}
		
		yield return new WaitForSeconds(0.6f);
		
		while(!enabled) {
			yield return new WaitForSeconds(0.1f);
			if(gameObject == null) {
				yield break;
			}
		}
		
		if(this != null && gameObject != null && _summons.Count > index) {
			GameObject summon = _summons[index];
			summon.SetActive(true);
			summon.transform.position = _pos[index];
			EnemyAIBase enemyAI = summon.GetComponent<EnemyAIBase>();
			if(enemyAI != null) {
				enemyAI.SetCurrentTarget(_target);
			}
			
			// Players within 2 units of the new summon get x speed 4 in the sign of the angle's
			// cosine, y speed 6 and 0.5 knockback.
			Collider2D[] cols = Physics2D.OverlapCircleAll(summon.transform.position, 2.0f, 1 << LayerMask.NameToLayer("Players"));
			foreach(Collider2D c in cols) {
				float a = GOMacros.getAngleTo(summon, c.gameObject);
				float s = Mathf.Sign(Mathf.Cos(Mathf.Deg2Rad * a));
				c.gameObject.GetComponent<CollisionControl2D>().setVelocityX(s * 4.0f);
				c.gameObject.GetComponent<CollisionControl2D>().setVelocityY(6.0f);
				c.gameObject.GetComponent<CharControl>().AddKnockback(0.5f);
			}
		}
	}
}
