// Stand-in for UnityEngine.AudioSource, AudioClip and AudioListener: nothing is heard. A source
// keeps its settings and a clock on unscaled time: it plays while its clip is looping or until the
// clip's length (at its pitch) has passed, one-shots likewise; a blank clip lasts 0 s.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public int samples { get; private set; }
		public int channels { get; private set; } = 1;
		public int frequency { get; private set; } = 44100;
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		/// <summary>
		/// Accepts any counts; Unity logs an error and returns null when lengthSamples, channels or
		/// frequency is not positive.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip c = new AudioClip();
			c.name = name;
			c.samples = lengthSamples;
			c.channels = channels;
			c.frequency = frequency;
			return c;
		}
	}

	public static class AudioListener
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }
		float _volume = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;

		bool _playing;
		bool _paused;
		float _start;
		float _pausedTime;
		float _oneShotEnd = float.NegativeInfinity;

		static float now { get { return Time.unscaledTime; } }

		float clipDuration { get { return clip == null || pitch == 0f ? 0f : clip.length / Mathf.Abs(pitch); } }

		public float time
		{
			get { return _paused ? _pausedTime : _playing ? Mathf.Max(0f, (now - _start) * Mathf.Abs(pitch)) : 0f; }
			set { _start = now - value / (pitch == 0f ? 1f : Mathf.Abs(pitch)); _pausedTime = value; }
		}

		public bool isPlaying
		{
			get
			{
				if (_paused)
					return false;
				bool main = _playing && clip != null && (loop || now - _start < clipDuration);
				return main || now < _oneShotEnd;
			}
		}

		public void Play()
		{
			PlayDelayed(0f);
		}

		public void PlayDelayed(float delay)
		{
			if (clip == null)
				return;
			_playing = true;
			_paused = false;
			_start = now + delay;
		}

		public void Stop()
		{
			_playing = false;
			_paused = false;
			_oneShotEnd = float.NegativeInfinity;
		}

		public void Pause()
		{
			if (!_playing || _paused)
				return;
			_pausedTime = time;
			_paused = true;
		}

		public void UnPause()
		{
			if (!_paused)
				return;
			_paused = false;
			time = _pausedTime;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (clip == null)
				return;
			float d = pitch == 0f ? 0f : clip.length / Mathf.Abs(pitch);
			_oneShotEnd = Mathf.Max(_oneShotEnd, now + d);
		}
	}
}
