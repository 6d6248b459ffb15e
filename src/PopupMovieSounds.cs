/*
 * Plays audio clips on chosen frames of a GAF animation on the same object. Start groups SoundList
 * entries by frame and registers one trigger per distinct frame on whichever clip component is
 * present; each trigger plays every clip listed for the frame it fires on.
 */
using UnityEngine;
using System.Collections.Generic;
using GAFInternal.Core;
using GAF.Core;

public class PopupMovieSounds : MonoBehaviour {

	public MovieSounds[] SoundList;

	private GAFMovieClip _clip;
	private GAFBakedMovieClip _bakedClip;
	private Dictionary<int, List<AudioClip>> _soundsPerFrame;

	void Start () {
		_clip = this.gameObject.GetComponent<GAFMovieClip>();
		_bakedClip = this.gameObject.GetComponent<GAFBakedMovieClip>();
		_soundsPerFrame = new Dictionary<int, List<AudioClip>>();

		for (int a=0; a<SoundList.Length; a++) {
			int frame = SoundList[a].frame;
			List<AudioClip> list;
			// Only the first entry for a frame adds the trigger, so two sounds on frame 12 share
			// one trigger and play together.
			if (!_soundsPerFrame.TryGetValue(frame, out list)) {
				_soundsPerFrame[frame] = new List<AudioClip>();
				if (_clip != null) {
					_clip.addTrigger(playSound, (uint)frame);
				}
				else {
					_bakedClip.addTrigger(playSound, (uint)frame);
				}
			}
			_soundsPerFrame[frame].Add(SoundList[a].sound);
		}
	}

	void playSound(GAFBaseClip clip) {
		foreach (AudioClip sound in _soundsPerFrame[(int)clip.currentFrameNumber]) {
			AudioManager.Instance.PlayOneShot(sound, 1f);
		}
	}
}
