// Stand-in for UnityEngine.Animator, RuntimeAnimatorController and AnimatorStateInfo: Play records
// the state and the parameters are kept; no clip is played. With no clip lengths at hand, a state's
// normalizedTime counts the scaled seconds since it was played, times speed (as if every clip
// lasted one second).
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
	}

	public struct AnimatorStateInfo
	{
		internal int _shortNameHash;
		internal float _normalizedTime;

		public int shortNameHash { get { return _shortNameHash; } }
		/// <summary>
		/// Unity hashes the layer-qualified path here; this stub repeats shortNameHash.
		/// </summary>
		public int fullPathHash { get { return _shortNameHash; } }
		public float normalizedTime { get { return _normalizedTime; } }
		public bool IsName(string name) { return Animator.StringToHash(name) == _shortNameHash; }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> _params = new Dictionary<int, object>();
		int _state;
		float _playedAt;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;

		public static int StringToHash(string name)
		{
			uint c = 0xFFFFFFFFu;
			foreach (char ch in name)
			{
				c ^= (byte)ch;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
			}
			return (int)(c ^ 0xFFFFFFFFu);
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
		{
			Play(StringToHash(stateName), layer, normalizedTime);
		}

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
		{
			_state = stateNameHash;
			_playedAt = Time.time - (float.IsInfinity(normalizedTime) ? 0f : normalizedTime);
		}

		/// <summary>
		/// Ignores the layer; all layers share one state, unlike Unity.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo info = new AnimatorStateInfo();
			info._shortNameHash = _state;
			info._normalizedTime = (Time.time - _playedAt) * speed;
			return info;
		}

		T Get<T>(string name) { object v; return _params.TryGetValue(StringToHash(name), out v) ? (T)v : default(T); }

		/// <summary>
		/// A trigger stays set until ResetTrigger; Unity clears it when a transition consumes it.
		/// </summary>
		public void SetTrigger(string name) { _params[StringToHash(name)] = true; }
		public void ResetTrigger(string name) { _params[StringToHash(name)] = false; }
		public void SetBool(string name, bool value) { _params[StringToHash(name)] = value; }
		public bool GetBool(string name) { return Get<bool>(name); }
		public void SetFloat(string name, float value) { _params[StringToHash(name)] = value; }
		public float GetFloat(string name) { return Get<float>(name); }
		public void SetInteger(string name, int value) { _params[StringToHash(name)] = value; }
		public int GetInteger(string name) { return Get<int>(name); }
	}
}
