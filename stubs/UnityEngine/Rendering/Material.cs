// Stand-in for UnityEngine.Material, MaterialPropertyBlock and Shader: property values kept in
// dictionaries by name; nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Texture> _globalTextures = new Dictionary<string, Texture>();

		static Shader()
		{
			EngineLoop.Resetting += () => _globalTextures.Clear();
		}

		public static void SetGlobalTexture(string name, Texture value) { _globalTextures[name] = value; }
		public static Texture GetGlobalTexture(string name) { Texture t; return _globalTextures.TryGetValue(name, out t) ? t : null; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public Material() { }
		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			shader = source.shader;
			enableInstancing = source.enableInstancing;
			name = source.name;
			foreach (var kv in source._values)
				_values[kv.Key] = kv.Value;
		}

		public Shader shader { get; set; }
		public bool enableInstancing { get; set; }

		/// <summary>
		/// Reading a value through another type's getter throws InvalidCastException here, as one
		/// dictionary holds every type; Unity keeps floats, colors and textures apart and does not
		/// throw.
		/// </summary>
		T Get<T>(string name, T fallback) { object v; return _values.TryGetValue(name, out v) ? (T)v : fallback; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		/// <summary>With no shader source at hand: true once a value of that name was set.</summary>
		public bool HasProperty(string name) { return _values.ContainsKey(name); }
		public void SetFloat(string name, float value) { _values[name] = value; }
		public float GetFloat(string name) { return Get(name, 0f); }
		public void SetColor(string name, Color value) { _values[name] = value; }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public void SetTexture(string name, Texture value) { _values[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetTextureOffset(string name, Vector2 value) { _values[name + "_ST_offset"] = value; }
		public Vector2 GetTextureOffset(string name) { return Get(name + "_ST_offset", Vector2.zero); }
	}

	public class MaterialPropertyBlock
	{
		internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

		/// <summary>
		/// Same cast rule as Material: a name set as one type and read as another throws.
		/// </summary>
		T Get<T>(string name, T fallback) { object v; return values.TryGetValue(name, out v) ? (T)v : fallback; }

		public void Clear() { values.Clear(); }
		public void SetFloat(string name, float value) { values[name] = value; }
		public float GetFloat(string name) { return Get(name, 0f); }
		public void SetColor(string name, Color value) { values[name] = value; }
		public Color GetColor(string name) { return Get(name, default(Color)); }
		public void SetTexture(string name, Texture value) { values[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
	}
}
