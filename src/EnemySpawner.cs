/*
 * Spawns waves of enemies at this object's position. Whenever every tracked enemy is gone and
 * SubWaves is above zero, it spawns Total enemies one by one, each after a teleport effect, then
 * decrements SubWaves. It waits Interval seconds between checks and pauses while the component is
 * disabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemySpawner : MonoBehaviour {
	public float Interval = 1.0f;
	public List<string> Pool = new List<string>();
	public List<GameObject> CurrentSpawns = new List<GameObject>();
	public int SubWaves = 1;
	public int Total;
	
	public bool InheritSpawns;

	// Use this for initialization
	void Start () {
		StartCoroutine(spawnLoop());
	}
	
	void Update() {
		
	}
	
	private IEnumerator spawnLoop() {
		while(gameObject != null) {
			while(!enabled) {
				yield return new WaitForEndOfFrame();
			}
			
			// Drops destroyed enemies, which Unity's equality reports as null; the index advances
			// only when nothing was removed.
			for(int i = 0; i < CurrentSpawns.Count; ) {
				if(CurrentSpawns[i] == null) {
					CurrentSpawns.RemoveAt(i);
					CurrentSpawns.TrimExcess();
				} else {
					i++;
				}
			}
			
			if(CurrentSpawns.Count == 0 && SubWaves > 0) {
				while(!enabled) {
					yield return new WaitForEndOfFrame();
				}
				yield return new WaitForSeconds(Random.Range(0.16f, 2.0f));
				
				while(CurrentSpawns.Count < Total) {
					// Integer Random.Range excludes its maximum, so the x offset is -1 or 0 and
					// the y offset is always 1.
					Vector3 pos = gameObject.transform.position + new Vector3(Random.Range(-1, 1), Random.Range(1, 2), 0);
					GameObject spawn = (GameObject)Instantiate(AssetManager.Instance.Load("Particles/teleport/teleport_anim"), pos, new Quaternion());
					spawn.transform.SetParent(GameObject.Find("Enemies").transform);
					
					string enemyPath = "";
					if(InheritSpawns) {
						string res = "";
						float ran = Random.Range(0.0f, 1.0f);
						// Cumulative pick: with chances 0.5 and 0.3 and ran 0.6, c reaches 0.8 on
						// the second entry, which is chosen.
						float c = 0;
						foreach(RoomManager.EnemySpawn e in GameManager.Instance.EnemyList) {
							c += e.chance;
							if(ran < c){
								res = e.path;
								Debug.Log("Spawn: " + res);
								break;
							}
						}
						enemyPath = res;
					} else {
						enemyPath = Pool[Random.Range(0, Pool.Count)];
					}
					yield return new WaitForSeconds(0.9f);
					
					while(!enabled) {
						yield return new WaitForEndOfFrame();
					}
					
					GameObject enemy = (GameObject)Instantiate(AssetManager.Instance.Load(enemyPath), pos, new Quaternion());
					CurrentSpawns.Add(enemy);
					enemy.transform.SetParent(GameObject.Find("Enemies").transform);
				}
				SubWaves--;
			}
			
			while(!enabled) {
				yield return new WaitForEndOfFrame();
			}
			
			yield return new WaitForSeconds(Interval);
		}
	}
}
