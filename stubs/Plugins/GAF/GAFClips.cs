// Stands in for the GAF animation plug-in (GAF.Core.GAFMovieClip, GAFBakedMovieClip,
// GAFInternal.Core.GAFBaseClip): nothing is drawn, but a clip's current frame and playing state
// advance on EngineLoop.FrameUpdate at a fixed 30 fps in scaled time, and triggers added with
// addTrigger fire when their frame is reached. Frames count from 1; a clip without its art has
// framesCount frames (a field a prefab description may set).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GAFInternal.Core
{
	public enum GAFWrapMode { Once, Loop }

	public class GAFClipSettings
	{
		public bool playAutomatically;
	}

	/// <summary>
	/// A clip's run state lives outside the component (keyed by it), so a copy made by Instantiate
	/// never shares its settings, frame or triggers with the original.
	/// </summary>
	public abstract class GAFBaseClip : MonoBehaviour
	{
		public const float FramesPerSecond = 30f;

		class State
		{
			public GAFClipSettings settings = new GAFClipSettings();
			public GAFWrapMode wrapMode = GAFWrapMode.Loop;
			public uint frame = 1;
			public bool playing, started;
			public float elapsed;
			public List<(uint frame, Action<GAFBaseClip> callback)> triggers = new List<(uint, Action<GAFBaseClip>)>();
		}

		static readonly Dictionary<GAFBaseClip, State> states = new Dictionary<GAFBaseClip, State>(ReferenceEqualityComparer.Instance);

		static GAFBaseClip()
		{
			EngineLoop.FrameUpdate += UpdateAll;
			EngineLoop.Resetting += () => states.Clear();
		}

		public uint framesCount = 60;

		protected GAFBaseClip() { states[this] = new State(); }

		State state
		{
			get
			{
				if (!states.TryGetValue(this, out State s)) states[this] = s = new State();
				return s;
			}
		}

		public GAFClipSettings settings { get { return state.settings; } }
		public uint currentFrameNumber { get { return state.frame; } }
		public uint getCurrentFrameNumber() { return state.frame; }
		public uint getFramesCount() { return framesCount; }
		public bool isPlaying() { return state.playing; }

		public void play()
		{
			state.started = true;
			state.playing = true;
		}

		public void stop()
		{
			State s = state;
			s.playing = false;
			s.frame = 1;
			s.elapsed = 0f;
		}

		public void setAnimationWrapMode(GAFWrapMode mode) { state.wrapMode = mode; }

		/// <summary>Calls callback with this clip each time frameNumber is reached.</summary>
		public int addTrigger(Action<GAFBaseClip> callback, uint frameNumber)
		{
			state.triggers.Add((frameNumber, callback));
			return state.triggers.Count - 1;
		}

		static void UpdateAll()
		{
			foreach (GAFBaseClip clip in new List<GAFBaseClip>(states.Keys)) {
				if (clip == null) states.Remove(clip);
				else if (clip.isActiveAndEnabled) clip.Advance(Time.deltaTime);
			}
		}

		/// <summary>Plays once the clip is first active if playAutomatically is set (GAF's Start).</summary>
		void Advance(float dt)
		{
			State s = state;
			if (!s.started) {
				s.started = true;
				if (s.settings.playAutomatically) s.playing = true;
			}
			if (!s.playing) return;
			s.elapsed += dt;
			while (s.playing && s.elapsed >= 1f / FramesPerSecond) {
				s.elapsed -= 1f / FramesPerSecond;
				if (s.frame < framesCount) s.frame++;
				else if (s.wrapMode == GAFWrapMode.Loop) s.frame = 1;
				else {
					s.playing = false;
					break;
				}
				foreach (var t in s.triggers.ToArray()) {
					if (t.frame == s.frame) t.callback(this);
				}
			}
		}
	}
}

namespace GAF.Core
{
	public class GAFMovieClip : GAFInternal.Core.GAFBaseClip
	{
	}

	public class GAFBakedMovieClip : GAFInternal.Core.GAFBaseClip
	{
	}
}
