/*
 * Plays music and sound effects from one GameObject, using one looping background source plus a
 * growing pool of effect sources. Awake registers the instance and reads the saved on/off flag.
 * Start clears stray sources and builds six effect sources, so PlayOneShot relies on Start having
 * run.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class AudioManager : MonoBehaviour {

	static AudioManager _instance;
	/// <summary>
	/// Not created on demand: until some instance's Awake has run, this logs and returns null.
	/// </summary>
	public static AudioManager Instance{get{
			if(_instance == null){
				Trace.Log("NULL AUDIO MANAGER");
			}
			return _instance;
		}
	}

	public float MusicVolume = 1.0f;
	public float SfxVolume = 1.0f;

	AudioSource _bgm;
	List<AudioSource> _audioSources = null;

	public bool SoundEnabled;

	void Awake(){
		_instance = this;

		SoundEnabled = SaveManager.Instance.GetAudioOn();
		_bgm = null;
	}

	// Use this for initialization
	void Start () {

		//Destroy Other Audio Sources
		foreach(AudioSource src in gameObject.GetComponentsInChildren<AudioSource>()){
			// _bgm survives here only if PlayBackground created it between Awake and Start.
			if(src!=_bgm)
				DestroyImmediate(src);
		}

		//Init audiosources
		_audioSources = new List<AudioSource>();

		if(_bgm==null)
			_bgm = gameObject.AddComponent<AudioSource>();

		_audioSources.Add(gameObject.AddComponent<AudioSource>());
		_audioSources.Add(gameObject.AddComponent<AudioSource>());
		_audioSources.Add(gameObject.AddComponent<AudioSource>());
		_audioSources.Add(gameObject.AddComponent<AudioSource>());
		_audioSources.Add(gameObject.AddComponent<AudioSource>());
		_audioSources.Add(gameObject.AddComponent<AudioSource>());
	}

	public void PlayOneShot(AudioClip clip, float volume=1.0f){
		if(SoundEnabled){
			AudioSource src = findFree();
			src.PlayOneShot(clip, volume * SfxVolume);
		}
	}

	public void PlayBackground(AudioClip clip, float volume=1.0f){
		if(_bgm==null)
			_bgm = gameObject.AddComponent<AudioSource>();

		_bgm.clip = clip;
		// The clip is stored even while sound is off, but it starts playing only when sound is on.
		if(SoundEnabled){
			_bgm.Stop();
			_bgm.loop = true;
			_bgm.volume = volume * MusicVolume;
			_bgm.Play();
		}
	}

	public void PauseBackground(bool pause){
		if(pause){
			_bgm.Pause();
		}else{
			_bgm.Play();
		}
	}

	public void ToggleSound(){
		SoundEnabled=!SoundEnabled;
		SaveManager.Instance.SetAudioOn(SoundEnabled);
		// AudioListener.volume mutes or restores all audio globally. Music restarts only when the
		// active scene name contains MainMenu.
		if(SoundEnabled){
			AudioListener.volume=1;
			if(SceneManager.GetActiveScene().name.Contains("MainMenu"))
				_bgm.Play();
			else
				_bgm.Stop();
		}else{
			AudioListener.volume=0;
			_bgm.Pause();
		}
	}
	
	/// <summary>
	/// Returns the first source that is not playing. When every source is busy, a new one is added
	/// and kept, so the pool only grows.
	/// </summary>
	AudioSource findFree(){
		AudioSource ret = null;
		//Try Loop Through Attached
		foreach (AudioSource p in _audioSources) {
			if (p.isPlaying == false){
				ret = p;
				break;
			}
		}
		
		//CreateNew
		if(ret==null){
			ret = gameObject.AddComponent<AudioSource>();
			_audioSources.Add(ret);
		}
		return ret;
	}
}
