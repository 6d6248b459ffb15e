// Stand-in for UnityEngine.Gradient and its keys: keeps the keys; Evaluate interpolates them.
using System;

namespace UnityEngine
{
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}

	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	public class Gradient
	{
		GradientColorKey[] _colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		GradientAlphaKey[] _alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		/// <summary>
		/// Any number of keys is kept; Unity gradients hold at most eight color and eight alpha
		/// keys.
		/// </summary>
		public GradientColorKey[] colorKeys { get { return (GradientColorKey[])_colorKeys.Clone(); } set { _colorKeys = Sorted(value, k => k.time); } }
		public GradientAlphaKey[] alphaKeys { get { return (GradientAlphaKey[])_alphaKeys.Clone(); } set { _alphaKeys = Sorted(value, k => k.time); } }

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			this.colorKeys = colorKeys;
			this.alphaKeys = alphaKeys;
		}

		static T[] Sorted<T>(T[] keys, Func<T, float> time)
		{
			T[] r = (T[])keys.Clone();
			Array.Sort(r, (a, b) => time(a).CompareTo(time(b)));
			return r;
		}

		static float Blend<T>(T[] keys, float t, Func<T, float> time, Func<T, float> value)
		{
			if (keys.Length == 0) return 1f;
			if (t <= time(keys[0])) return value(keys[0]);
			for (int i = 1; i < keys.Length; i++)
				if (t <= time(keys[i]))
				{
					float span = time(keys[i]) - time(keys[i - 1]);
					float f = span > 0f ? (t - time(keys[i - 1])) / span : 1f;
					return value(keys[i - 1]) + (value(keys[i]) - value(keys[i - 1])) * f;
				}
			return value(keys[keys.Length - 1]);
		}

		public Color Evaluate(float time)
		{
			return new Color(
				Blend(_colorKeys, time, k => k.time, k => k.color.r),
				Blend(_colorKeys, time, k => k.time, k => k.color.g),
				Blend(_colorKeys, time, k => k.time, k => k.color.b),
				Blend(_alphaKeys, time, k => k.time, k => k.alpha));
		}
	}
}
