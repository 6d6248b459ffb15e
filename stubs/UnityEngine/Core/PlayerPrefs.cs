// Stand-in for UnityEngine.PlayerPrefs: typed keys kept in a file under Application.persistentDataPath,
// read on first use and written on Save. Keys and strings are stored as hex of their UTF-16 code
// units, so every string (lone surrogates, control characters) comes back exactly.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static partial class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.txt";
		static Dictionary<string, object> values;
		static bool dirty;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null) Load();
				return values;
			}
		}

		static string Hex(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length * 4);
			foreach (char c in s) sb.Append(((int)c).ToString("x4"));
			return sb.ToString();
		}

		static string Unhex(string h)
		{
			StringBuilder sb = new StringBuilder(h.Length / 4);
			for (int i = 0; i + 4 <= h.Length; i += 4) sb.Append((char)int.Parse(h.Substring(i, 4), NumberStyles.HexNumber));
			return sb.ToString();
		}

		/// <summary>One line per key: type letter (i, f, s), hex key, value (hex for strings).</summary>
		static void Load()
		{
			values = new Dictionary<string, object>();
			dirty = false;
			if (!File.Exists(FilePath)) return;
			foreach (string line in File.ReadAllLines(FilePath))
			{
				string[] parts = line.Split(' ');
				if (parts.Length != 3) continue;
				string key = Unhex(parts[1]);
				switch (parts[0])
				{
					case "i": values[key] = int.Parse(parts[2], CultureInfo.InvariantCulture); break;
					case "f": values[key] = float.Parse(parts[2], CultureInfo.InvariantCulture); break;
					case "s": values[key] = Unhex(parts[2]); break;
				}
			}
		}

		public static void Save()
		{
			if (values == null || !dirty) return;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in values)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string value = kv.Value is int i ? i.ToString(CultureInfo.InvariantCulture)
					: kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Hex((string)kv.Value);
				sb.Append(type).Append(' ').Append(Hex(kv.Key)).Append(' ').Append(value).Append('\n');
			}
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, sb.ToString());
			dirty = false;
		}

		/// <summary>Forgets what is in memory, so the next read loads the file again.</summary>
		internal static void Drop()
		{
			values = null;
			dirty = false;
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			dirty = true;
		}

		public static void SetInt(string key, int value) { Set(key, value); }

		public static void SetFloat(string key, float value) { Set(key, value); }

		public static void SetString(string key, string value) { Set(key, value); }

		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }

		public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }

		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key)) dirty = true;
		}

		public static void DeleteAll()
		{
			Values.Clear();
			dirty = true;
		}
	}
}
