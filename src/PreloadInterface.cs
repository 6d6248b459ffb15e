/*
 * Lets a preloader load assets for one object: LoadAssetsFromBehaviours calls PreloadAssets on
 * each IPreloadable on it and its children, skipping null entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class PreloadInterface : MonoBehaviour {

	public List<string> PreloadFolders = new List<string>();
	public List<string> PreloadSprites = new List<string>();
	// Use this for initialization
	void Awake () {
	}
	

	public void LoadAssetsFromBehaviours() {
		var preloadables = gameObject.GetComponentsInChildren<IPreloadable>();
		foreach (IPreloadable preloadable in preloadables) {
			if (preloadable == null) {
				continue;
			}
			Debug.Log ("Preloadable "+preloadable);
			preloadable.PreloadAssets();
		}
	}
}
