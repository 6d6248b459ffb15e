/*
 * Warms up every object GameManager lists as preloadable while game time is frozen. loadRoutine
 * first activates each object offscreen with its entity, physics and shooting disabled and audio
 * muted, filling the loading bar as it goes. It then steps each animator through seven named
 * states one frame apart, destroys the objects one per frame, restores time scale and calls
 * StartGame on the main camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PreloadManager : MonoBehaviour {

	public List<GameObject> PreloadObjects;
	void Awake() {
		
	}
	// Use this for initialization
	void Start () {
		PreloadObjects = GameManager.Instance.ListAllPreloadables();
		DragonBonesFactory.Instance.ClearArmatureCache();
		StartCoroutine(loadRoutine());
	}

	/// <summary>
	/// A null entry ends at once; otherwise the object is parked at (0, -5) before it is activated.
	/// </summary>
	IEnumerator loadObject(GameObject obj) {
		if (obj == null) {
			yield break;
		}
		obj.transform.position = new Vector3(0, -5);
		obj.SetActive(true);
		var pre = obj.GetComponent<PreloadInterface>();
		if (pre != null) {
			Debug.Log ("Preload "+pre.name);
			pre.LoadAssetsFromBehaviours();
			Debug.Log ("Preloaded "+pre.name);
		}
		Entity entity = obj.GetComponent<Entity>();
		if (entity != null) {
			entity.IsPreloader = true;
			entity.enabled = false;
		}
		CollisionControl2D cc = obj.GetComponent<CollisionControl2D>();
		if (cc != null) {
			cc.setUseGravity(false);
			cc.setVelocityX (0f);
			cc.setVelocityY (0f);
			cc.enabled = false;
		}
		ShootBase shooter = obj.GetComponent<ShootBase>();
		if (shooter != null) {
			shooter.enabled = false;
		}
		AudioSource[] audioSources = obj.GetComponentsInChildren<AudioSource>();
		foreach (AudioSource audio in audioSources) 
		{
			audio.mute = true;
		}
		yield break;
	}

	IEnumerator loadRoutine() {
		Debug.Log ("PRELOAD START ");
		// With timeScale 0 only frame-based waits such as WaitForEndOfFrame advance, and these are
		// the only waits this routine uses.
		Time.timeScale = 0f;
        GameManager.Instance.GameStarted = false;
		
		List<string> files = new List<string>();
		int preloadNum = 0;
		GameObject bar = GameObject.Find("CanvasTransition/LoadingFade/Bar");
		GameObject text = GameObject.Find("CanvasTransition/LoadingFade/Text");
		if (bar != null) {
			GOMacros.SetScale(bar, 0f, 1f, 1f);
		}
		foreach (GameObject obj in PreloadObjects) {
			// preloadNum counts null entries too, so the bar still reaches full width; e.g. after
			// 3 of 4 objects its x scale is 0.75.
			preloadNum++;
			yield return StartCoroutine(loadObject (obj));
			if (bar != null) {
				GOMacros.SetScale(bar, (float)preloadNum / (float)PreloadObjects.Count, 1f, 1f);
			}
		}
		Debug.Log ("PRELOAD OBJECTS END");

		foreach (GameObject obj in PreloadObjects) {
			if (obj != null) {
				var animators = obj.GetComponentsInChildren<Animator>();
				Debug.Log ("Animator loaded");
				for (int i = 0; i < animators.Length; i++) {
					var anim = animators[i];
					if (anim != null) {
						// Each Play gets a frame to run before the next state is requested.
						anim.Play("Walk");
						yield return new WaitForEndOfFrame();
						anim.Play("Wall");
						yield return new WaitForEndOfFrame();
						anim.Play("Grab");
						yield return new WaitForEndOfFrame();
						anim.Play("Shoot");
						yield return new WaitForEndOfFrame();
						anim.Play("Hit");
						yield return new WaitForEndOfFrame();
						anim.Play("Jump");
						yield return new WaitForEndOfFrame();
						anim.Play("Death");
						yield return new WaitForEndOfFrame();
					}
				}
			}
		}

		Debug.Log("PRELOAD ANIMATIONS END");
		for (int i = 0; i < PreloadObjects.Count; i++) {
			GameObject obj = PreloadObjects[i];
			if (obj != null) {
				obj.SetActive(false);
				Destroy (obj);
				yield return new WaitForEndOfFrame();
			}
		}
		Debug.Log("PRELOAD DESTROY END");

		if (bar != null) {
			GOMacros.SetScale(bar, 1f, 1f, 1f);
		}
		yield return new WaitForEndOfFrame();
		// timeScale returns to 1 before StartGame, whose coroutine waits with WaitForSeconds,
		// which runs on scaled time.
		Time.timeScale = 1f;
		yield return new WaitForEndOfFrame();

		GameObject.Find("Main Camera").GetComponent<PreloaderFinished>().StartGame();
		Debug.Log ("PRELOAD END ");
	}
	
}
