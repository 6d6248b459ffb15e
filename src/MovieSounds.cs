using System;
using UnityEngine;

/// <summary>
/// A sound to play when a movie clip reaches frame, listed on PopupMovieSounds.
/// </summary>
[Serializable]
public class MovieSounds {

	public int frame;
	public AudioClip sound;
}
