// Stand-in for the engine's prefab assets: builds a prefab from its JSON description
// {"name", "tag", "layer", "active", "components": [{"type", "fields": {...}}], "children": [...]}.
// The prefab is an asset: outside any scene, it gets no messages until it is instantiated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	internal static class Prefabs
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		/// <summary>Fields set to {"ref": "a/b"}: the prefab's own object at that path below its root ("" is the root),
		/// or that object's component of the field's type; set once the whole prefab is built.</summary>
		static List<Action<GameObject>> refs = new List<Action<GameObject>>();

		internal static GameObject Build(string json, string defaultName)
		{
			List<Action<GameObject>> outer = refs;
			refs = new List<Action<GameObject>>();
			using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
			{
				GameObject go = Build(doc.RootElement, defaultName);
				foreach (Action<GameObject> r in refs) r(go);
				refs = outer;
				return go;
			}
		}

		static GameObject Build(JsonElement e, string defaultName)
		{
			GameObject go = new GameObject(e.TryGetProperty("name", out JsonElement n) ? n.GetString() : defaultName, true);
			if (e.TryGetProperty("tag", out JsonElement tag)) go.tag = tag.GetString();
			if (e.TryGetProperty("layer", out JsonElement layer)) go.layer = layer.ValueKind == JsonValueKind.Number ? layer.GetInt32() : LayerByName(layer.GetString());
			if (e.TryGetProperty("active", out JsonElement active)) go.SetActive(active.GetBoolean());
			HashSet<Component> described = new HashSet<Component>();
			if (e.TryGetProperty("components", out JsonElement components))
				foreach (JsonElement c in components.EnumerateArray())
				{
					Type type = FindType(c.GetProperty("type").GetString());
					if (type == null)
					{
						// The entry is skipped, so the built object has no component for it; Unity
						// keeps a Missing Script component in that place.
						Debug.LogWarning("The prefab " + go.name + " names a missing script: " + c.GetProperty("type").GetString());
						continue;
					}
					Component component;
					if (type == typeof(Transform)) component = go.transform;
					else if (typeof(Transform).IsAssignableFrom(type) && go.transform.GetType() == type) component = go.transform;
					else
					{
						component = go.components.FirstOrDefault(x => x.GetType() == type && !described.Contains(x)) ?? go.AddComponent(type);
					}
					described.Add(component);
					if (c.TryGetProperty("fields", out JsonElement fields))
						foreach (JsonProperty p in fields.EnumerateObject()) SetMember(component, p.Name, p.Value);
				}
			if (e.TryGetProperty("children", out JsonElement children))
				foreach (JsonElement child in children.EnumerateArray())
					Build(child, "GameObject").transform.SetParent(go.transform, false);
			return go;
		}

		static int LayerByName(string name)
		{
			MethodInfo m = typeof(Object).Assembly.GetType("UnityEngine.LayerMask")?.GetMethod("NameToLayer", new[] { typeof(string) });
			return m == null ? 0 : (int)m.Invoke(null, new object[] { name });
		}

		/// <summary>A component type by name or full name, in the game's assembly or the stand-ins; null if none.</summary>
		internal static Type FindType(string name)
		{
			if (types.TryGetValue(name, out Type found)) return found;
			try { Assembly.Load("Program"); } catch (Exception) { }
			IEnumerable<Type> all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
			{
				try { return a.GetTypes(); } catch (ReflectionTypeLoadException ex) { return ex.Types.Where(t => t != null); }
			}).Where(t => typeof(Component).IsAssignableFrom(t));
			found = all.FirstOrDefault(t => t.FullName == name) ?? all.FirstOrDefault(t => t.Name == name);
			types[name] = found;
			return found;
		}

		/// <summary>Sets a field or property by name (private ones too) from its JSON value.</summary>
		static void SetMember(object target, string name, JsonElement value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Flags);
				if (f != null)
				{
					if (value.ValueKind == JsonValueKind.Object && value.TryGetProperty("ref", out JsonElement path))
					{
						string at = path.GetString();
						refs.Add(root =>
						{
							GameObject part = (at.Length == 0 ? root.transform : root.transform.Find(at)).gameObject;
							f.SetValue(target, f.FieldType == typeof(GameObject) ? part : part.GetComponent(f.FieldType));
						});
					}
					else f.SetValue(target, Convert(value, f.FieldType));
					return;
				}
				PropertyInfo p = t.GetProperty(name, Flags);
				if (p != null && p.CanWrite)
				{
					p.SetValue(target, Convert(value, p.PropertyType));
					return;
				}
			}
			// Unity drops serialized data for a field it can't find without a warning; here each
			// such entry logs one.
			Debug.LogWarning("The prefab sets a missing field: " + target.GetType().Name + "." + name);
		}

		static float[] Floats(JsonElement e) { return e.EnumerateArray().Select(x => x.GetSingle()).ToArray(); }

		static object Convert(JsonElement v, Type type)
		{
			if (v.ValueKind == JsonValueKind.Null) return null;
			if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString(), true) : Enum.ToObject(type, v.GetInt64());
			if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (type == typeof(bool)) return v.GetBoolean();
			if (type.IsPrimitive) return System.Convert.ChangeType(v.GetDouble(), type, CultureInfo.InvariantCulture);
			if (v.ValueKind == JsonValueKind.Array)
			{
				if (type == typeof(Vector2)) { float[] a = Floats(v); return new Vector2(a[0], a[1]); }
				if (type == typeof(Vector3)) { float[] a = Floats(v); return new Vector3(a[0], a[1], a.Length > 2 ? a[2] : 0f); }
				if (type == typeof(Vector4)) { float[] a = Floats(v); return new Vector4(a[0], a[1], a.Length > 2 ? a[2] : 0f, a.Length > 3 ? a[3] : 0f); }
				if (type == typeof(Quaternion)) { float[] a = Floats(v); return a.Length > 3 ? new Quaternion(a[0], a[1], a[2], a[3]) : Quaternion.Euler(a[0], a[1], a[2]); }
				if (type == typeof(Color)) { float[] a = Floats(v); return new Color(a[0], a[1], a[2], a.Length > 3 ? a[3] : 1f); }
				if (type == typeof(Color32)) { float[] a = Floats(v); return new Color32((byte)a[0], (byte)a[1], (byte)a[2], a.Length > 3 ? (byte)a[3] : (byte)255); }
				if (type.IsArray)
				{
					JsonElement[] items = v.EnumerateArray().ToArray();
					Array array = Array.CreateInstance(type.GetElementType(), items.Length);
					for (int i = 0; i < items.Length; i++) array.SetValue(Convert(items[i], type.GetElementType()), i);
					return array;
				}
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				{
					IList list = (IList)Activator.CreateInstance(type);
					foreach (JsonElement item in v.EnumerateArray()) list.Add(Convert(item, type.GetGenericArguments()[0]));
					return list;
				}
			}
			if (typeof(Object).IsAssignableFrom(type) && v.ValueKind == JsonValueKind.String) return Resources.Load(v.GetString(), type);
			foreach (MethodInfo m in type.GetMethods(BindingFlags.Static | BindingFlags.Public))
			{
				if (m.Name != "op_Implicit" || m.ReturnType != type) continue;
				Type from = m.GetParameters()[0].ParameterType;
				if ((from == typeof(int) || from == typeof(float)) && v.ValueKind == JsonValueKind.Number || from == typeof(string) && v.ValueKind == JsonValueKind.String)
					return m.Invoke(null, new[] { Convert(v, from) });
			}
			if (v.ValueKind == JsonValueKind.Object)
			{
				object result = Activator.CreateInstance(type, true);
				foreach (JsonProperty p in v.EnumerateObject()) SetMember(result, p.Name, p.Value);
				return result;
			}
			throw new ArgumentException("Prefab value " + v.GetRawText() + " does not fit " + type.Name);
		}
	}
}
