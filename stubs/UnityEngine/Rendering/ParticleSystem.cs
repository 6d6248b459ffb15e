// Stand-in for UnityEngine.ParticleSystem, its modules and ParticleSystemRenderer: settings kept as
// plain state, no particles are simulated. Play/Pause/Stop keep a clock on scaled game time: a
// played system without loop stays alive for duration + startLifetime, so code waiting for it to
// finish sees it end; Stop leaves startLifetime for the last particles.
using System;

namespace UnityEngine
{
	public enum ParticleSystemStopBehavior
	{
		StopEmittingAndClear = 0,
		StopEmitting = 1
	}

	public class ParticleSystemRenderer : Renderer
	{
	}

	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			public float constantMin;
			public float constantMax;

			public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
			public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }

			public float constant { get { return constantMax; } set { constantMin = constantMax = value; } }

			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		public struct MinMaxGradient
		{
			public Color color;
			public Gradient gradient;

			public MinMaxGradient(Color color) { this.color = color; gradient = null; }
			public MinMaxGradient(Gradient gradient) { color = Color.white; this.gradient = gradient; }

			public Color Evaluate(float time) { return gradient != null ? gradient.Evaluate(time) : color; }

			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
			public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
		}

		/// <summary>
		/// Only the time and counts are kept here, whereas Unity's burst also carries a cycle
		/// count, a repeat interval and a probability.
		/// </summary>
		public struct Burst
		{
			public float time;
			public short minCount;
			public short maxCount;

			public Burst(float _time, short _count) { time = _time; minCount = maxCount = _count; }
		}

		public struct MainModule
		{
			readonly ParticleSystem _ps;
			internal MainModule(ParticleSystem ps) { _ps = ps; }

			public float duration { get { return _ps.duration; } set { _ps.duration = value; } }
			public bool loop { get { return _ps.loop; } set { _ps.loop = value; } }
			/// <summary>
			/// Only constantMax is stored, so a random-between-two-constants lifetime or size reads
			/// back as one constant, while Unity keeps both bounds.
			/// </summary>
			public MinMaxCurve startLifetime { get { return _ps.startLifetime; } set { _ps.startLifetime = value.constantMax; } }
			public MinMaxCurve startSize { get { return _ps.startSize; } set { _ps.startSize = value.constantMax; } }
			/// <summary>
			/// Only the color is stored and any gradient is dropped, so this reads back as a plain
			/// color, while Unity keeps the gradient.
			/// </summary>
			public MinMaxGradient startColor { get { return _ps.startColor; } set { _ps.startColor = value.color; } }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem _ps;
			internal EmissionModule(ParticleSystem ps) { _ps = ps; }

			public bool enabled { get { return _ps._emissionEnabled; } set { _ps._emissionEnabled = value; } }
			public MinMaxCurve rate { get { return _ps._emissionRate; } set { _ps._emissionRate = value; } }
			public void SetBursts(Burst[] bursts) { _ps._bursts = (Burst[])bursts.Clone(); }
			public int GetBursts(Burst[] bursts)
			{
				Burst[] b = _ps._bursts ?? new Burst[0];
				Array.Copy(b, bursts, Math.Min(b.Length, bursts.Length));
				return b.Length;
			}
		}

		public struct ColorOverLifetimeModule
		{
			readonly ParticleSystem _ps;
			internal ColorOverLifetimeModule(ParticleSystem ps) { _ps = ps; }

			public bool enabled { get { return _ps._colorOverLifetimeEnabled; } set { _ps._colorOverLifetimeEnabled = value; } }
			public MinMaxGradient color { get { return _ps._colorOverLifetime; } set { _ps._colorOverLifetime = value; } }
		}

		public struct TextureSheetAnimationModule
		{
			readonly ParticleSystem _ps;
			internal TextureSheetAnimationModule(ParticleSystem ps) { _ps = ps; }

			public bool enabled { get { return _ps._sheetEnabled; } set { _ps._sheetEnabled = value; } }
			public int numTilesX { get { return _ps._numTilesX; } set { _ps._numTilesX = value; } }
			public int numTilesY { get { return _ps._numTilesY; } set { _ps._numTilesY = value; } }
		}

		public float duration = 5f;
		public bool loop = true;
		public float startLifetime = 5f;
		public float startSize = 1f;
		public float startRotation;
		public Color startColor = Color.white;

		bool _emissionEnabled = true;
		MinMaxCurve _emissionRate = 10f;
		Burst[] _bursts;
		bool _colorOverLifetimeEnabled;
		MinMaxGradient _colorOverLifetime = Color.white;
		bool _sheetEnabled;
		int _numTilesX = 1;
		int _numTilesY = 1;

		bool _started;
		bool _paused;
		bool _cleared;
		float _elapsed;
		float _mark;
		float _stopAt = -1f;

		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(this); } }
		public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }
		public TextureSheetAnimationModule textureSheetAnimation { get { return new TextureSheetAnimationModule(this); } }

		float elapsed { get { return !_started || _paused ? _elapsed : _elapsed + (Time.time - _mark); } }

		float aliveEnd
		{
			get
			{
				float emitEnd = loop ? float.PositiveInfinity : duration;
				if (_stopAt >= 0f)
					emitEnd = Mathf.Min(emitEnd, _stopAt);
				return emitEnd + (_cleared ? 0f : startLifetime);
			}
		}

		bool aliveSelf { get { return _started && elapsed < aliveEnd; } }

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
		}

		public bool isPlaying { get { return aliveSelf && !_paused && _stopAt < 0f; } }
		public bool isPaused { get { return aliveSelf && _paused; } }
		public bool isStopped { get { return !isPlaying && !isPaused; } }
		public float time { get { float e = elapsed; return loop && duration > 0f ? e % duration : Mathf.Min(e, duration); } }

		public bool IsAlive(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
				if (ps.aliveSelf)
					return true;
			return false;
		}

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
				ps.PlaySelf();
		}

		void PlaySelf()
		{
			if (isPaused)
			{
				_paused = false;
				_mark = Time.time;
			}
			else if (!isPlaying)
			{
				_started = true;
				_paused = false;
				_cleared = false;
				_elapsed = 0f;
				_stopAt = -1f;
				_mark = Time.time;
			}
		}

		public void Pause(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
				if (ps.isPlaying)
				{
					ps._elapsed = ps.elapsed;
					ps._paused = true;
				}
		}

		public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				if (!ps._started)
					continue;
				ps._elapsed = ps.elapsed;
				ps._mark = Time.time;
				ps._paused = false;
				if (ps._stopAt < 0f)
					ps._stopAt = ps._elapsed;
				if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
					ps._cleared = true;
			}
		}

		/// <summary>Removes the live particles: a stopped system ends at once.</summary>
		public void Clear(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
				if (ps._stopAt >= 0f || !ps.loop && ps.elapsed >= ps.duration)
					ps._cleared = true;
		}
	}
}
