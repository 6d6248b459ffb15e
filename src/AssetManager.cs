/*
 * Caches Unity Resources loads by path behind a lazily created singleton. The typed loaders share
 * one dictionary of single objects, and sprite arrays from LoadAll are kept in a second one. Each
 * path is loaded from Resources at most once per dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class AssetManager {

	static AssetManager _instance;
	public static AssetManager Instance{
		get{
			if(_instance==null){
				_instance = new AssetManager();
				_instance.init();
			}
			return _instance;
		}
	}

	public AssetManager(){
		Trace.Log("NEW ASSET MANAGER");
	}
	
	/// <summary>
	/// Keyed only by path. A path cached by one loader is handed to another through an as cast,
	/// which yields null when the stored type differs.
	/// </summary>
	Dictionary<string, Object> _resources;
	Dictionary<string, Sprite[]> _atlases;

	public void init(){
		_resources = new Dictionary<string, Object>();
		_atlases = new Dictionary<string, Sprite[]>();
	}

	public Object Load(string path){
		Object obj = null;
		if(_resources.TryGetValue(path, out obj)){
			return obj;
		}else{
			// A missing resource comes back null and is cached as null, so later calls return it
			// without loading again.
			obj = Resources.Load(path);
			_resources.Add(path, obj);
			return obj;
		}
	}

	public Sprite LoadSprite(string path){
		Object obj = null;
        if (_resources.TryGetValue(path, out obj))
        {
            return obj as Sprite;
        }
        else
        {
            obj = Resources.Load<Sprite>(path);
            _resources.Add(path, obj);
            return obj as Sprite;
        }
	}

	public Material LoadMaterial(string path){
		Object obj = null;
        if (_resources.TryGetValue(path, out obj))
        {
            return obj as Material;
        }
        else
        {
            obj = Resources.Load<Material>(path);
            _resources.Add(path, obj);
            return obj as Material;
        }
	}

	public Texture LoadTexture(string path){
		Object obj = null;
        if (_resources.TryGetValue(path, out obj))
        {
            return obj as Texture;
        }
        else
        {
            obj = Resources.Load<Texture>(path);
            _resources.Add(path, obj);
            return obj as Texture;
        }
	}

	public RuntimeAnimatorController LoadRuntimeAnimatorController(string path){
		Object obj = null;
		if(_resources.TryGetValue(path, out obj)){
			return obj as RuntimeAnimatorController;
		}else{
			obj = Resources.Load<RuntimeAnimatorController>(path);
			_resources.Add(path, obj);
			return obj as RuntimeAnimatorController;
		}
	}

	/// <summary>
	/// Atlases are cached apart from single objects, so one path can be held both as a single asset
	/// and as its sprite array.
	/// </summary>
	public Sprite[] LoadSpriteAtlas(string path){
		Sprite[] obj = null;
		if(_atlases.TryGetValue(path, out obj)){
			return obj;
		}else{
			obj = Resources.LoadAll<Sprite>(path);
			_atlases.Add(path, obj);
			return obj;
		}
	}
}
