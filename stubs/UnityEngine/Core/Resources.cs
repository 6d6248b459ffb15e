// Stand-in for UnityEngine.Resources: loads from the Resources folder beside the built game.
// <path>.json / <path>.txt give a TextAsset, <path>.prefab.json a prefab; anything else a blank
// placeholder of the asked type (for an untyped load, of the type its folder holds) named after the
// path's last part. Loaded assets are cached per path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static partial class Resources
	{
		static readonly Dictionary<(string, Type), Object> placeholders = new Dictionary<(string, Type), Object>();
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<string, TextAsset> texts = new Dictionary<string, TextAsset>();

		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type key = systemTypeInstance == typeof(Object) ? UntypedPlaceholder(path) : systemTypeInstance;
			if (placeholders.TryGetValue((path, key), out Object found)) return found;
			Object asset = LoadFile(path, systemTypeInstance);
			if (asset != null) return asset;
			asset = Placeholder(path, key);
			placeholders[(path, key)] = asset;
			return asset;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			string dir = Resolve(path, "");
			if (dir != null && Directory.Exists(dir))
			{
				string root = Resolve("", "");
				return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
					.Select(f => Path.GetRelativePath(root, f).Replace('\\', '/'))
					.Select(f => f.EndsWith(".prefab.json") ? f.Substring(0, f.Length - 12) : f.Substring(0, f.Length - Path.GetExtension(f).Length))
					.Distinct()
					.Select(p => Load(p, typeof(T)) as T)
					.Where(a => a != null)
					.ToArray();
			}
			Object single = LoadFile(path, typeof(T));
			return single is T t ? new[] { t } : new T[0];
		}

		internal static void Reset()
		{
			placeholders.Clear();
			prefabs.Clear();
			texts.Clear();
		}

		/// <summary>The file at path + extension, matched without regard to case as the engine does.</summary>
		static string Resolve(string path, string extension)
		{
			string exact = Path.Combine(Root, path + extension);
			if (File.Exists(exact) || Directory.Exists(exact)) return exact;
			string current = Root;
			string[] parts = (path + extension).Split('/', StringSplitOptions.RemoveEmptyEntries);
			if (!Directory.Exists(current)) return null;
			foreach (string part in parts)
			{
				if (!Directory.Exists(current)) return null;
				string next = Directory.EnumerateFileSystemEntries(current)
					.FirstOrDefault(e => string.Equals(Path.GetFileName(e), part, StringComparison.OrdinalIgnoreCase));
				if (next == null) return null;
				current = next;
			}
			return current;
		}

		static Object LoadFile(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(Object) || typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
			{
				if (!prefabs.TryGetValue(path, out GameObject prefab))
				{
					string file = Resolve(path, ".prefab.json");
					if (file != null && File.Exists(file)) prefabs[path] = prefab = Prefabs.Build(File.ReadAllText(file), name);
				}
				if (prefab != null) return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : prefab;
			}
			if (type != typeof(Object) && type != typeof(TextAsset)) return null;
			if (texts.TryGetValue(path, out TextAsset text)) return text;
			foreach (string extension in new[] { ".json", ".txt", ".bytes" })
			{
				string file = Resolve(path, extension);
				if (file != null && File.Exists(file)) return texts[path] = new TextAsset(File.ReadAllBytes(file)) { name = name };
			}
			return null;
		}

		/// <summary>The engine knows a missing asset's type from its file; here the folders the game keeps
		/// art in tell it, and anything else is a GameObject.</summary>
		static Type UntypedPlaceholder(string path)
		{
			if (path.StartsWith("Audio/")) return typeof(AudioClip);
			if (path.StartsWith("Fonts/")) return typeof(Font);
			if (path.StartsWith("Sprites/Powerups/")) return typeof(Sprite);
			return typeof(GameObject);
		}

		static Object Placeholder(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(Object) || type == typeof(GameObject)) return new GameObject(name, true);
			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = new GameObject(name, true);
				return type == typeof(Transform) ? go.transform : go.AddComponent(type);
			}
			if (type.IsAbstract) return null;
			Object asset = (Object)Activator.CreateInstance(type);
			asset.name = name;
			return asset;
		}
	}
}
