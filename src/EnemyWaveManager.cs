/*
 * Advances survival waves. Once a second it checks all Spawners. When none has live enemies or
 * sub-waves left, it advances the game's wave, gives each spawner two more sub-waves and flashes a
 * "WAVE n" banner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EnemyWaveManager : MonoBehaviour {
	public EnemySpawner[] Spawners;

	// Use this for initialization
	void Start () {
		StartCoroutine(checkWaves());
	}
	
	void Update() {
		
	}
	
	private IEnumerator checkWaves() {
		while(gameObject != null) {
			bool advanceWave = true;
			foreach(EnemySpawner e in Spawners) {
				// Enemies leave CurrentSpawns only when the spawner's own loop prunes them, so a
				// killed enemy holds the wave until then.
				if(e.CurrentSpawns.Count != 0 || e.SubWaves != 0) {
					advanceWave = false;
				}
			}
			
			while(!enabled) {
				yield return new WaitForEndOfFrame();
			}
			yield return new WaitForSeconds(1.0f);
			
			if(advanceWave) {
				// Waiting on nextWave means no check runs while the banner is showing.
				yield return StartCoroutine(nextWave());
			}	
		}
	}
	
	private IEnumerator nextWave() {
		GameManager.Instance.AdvanceSurvivalWaves();
		foreach(EnemySpawner e in Spawners) {
			e.SubWaves = 2;
		}
		
		if(GameObject.Find("CanvasTransition").transform.Find("Clear")) {
			GameObject clear = GameObject.Find("CanvasTransition").transform.Find("Clear").gameObject;
			Text text = clear.transform.Find("Image/Text/Text").GetComponent<Text>();
			LocalizableText[] languages = text.GetComponents<LocalizableText>();
			foreach(LocalizableText l in languages) {
				l.enabled = false;
			}
			text.text = "WAVE " + GameManager.Instance.CurrentLevel;
			
			// The banner grows from zero height over 0.2 s, stays for 0.8 s, then shrinks over 0.2
			// s and is hidden.
			GOMacros.SetScale(clear, 1f, 0f, 1f);
			clear.SetActive(true);
			LeanTween.scaleY(clear, 1f, 0.2f);
		}
		
		while(!enabled) {
			yield return new WaitForEndOfFrame();
		}
		
		yield return new WaitForSeconds(0.8f);
		
		if(GameObject.Find("CanvasTransition").transform.Find("Clear")) {
			GameObject clear = GameObject.Find("CanvasTransition").transform.Find("Clear").gameObject;
			LeanTween.scaleY(clear, 0f, 0.2f);
			
			yield return new WaitForSeconds(0.2f);
			
			clear.SetActive(false);
		}
	}
}
