// Stand-in for the engine's object cloning behind Object.Instantiate: copies the whole hierarchy with
// every component's serialized fields; references inside the copied hierarchy point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Instantiator
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return original.CloneAsset();
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<GameObject> all = new List<GameObject>();
			List<Component> copiedComponents = new List<Component>();
			GameObject root = CopyTree(source, map, all, copiedComponents);
			root.name = source.name + "(Clone)";
			foreach (Component c in copiedComponents) CopyFields(c, map[c], map, 0);
			if (source.transform.parent != null && !source.dormant && parent == null)
			{
				root.transform.localPosition = source.transform.position;
				root.transform.localRotation = source.transform.rotation;
			}
			if (parent != null) root.transform.SetParent(parent, position == null && worldPositionStays);
			if (position != null)
			{
				root.transform.position = position.Value;
				root.transform.rotation = rotation.Value;
			}
			EngineLoop.Wake(root, all);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<object, object> map, List<GameObject> all, List<Component> copiedComponents)
		{
			GameObject go = new GameObject(source.name, true);
			go.tag = source.tag;
			go.layer = source.layer;
			go.isStatic = source.isStatic;
			go.SetActive(source.activeSelf);
			all.Add(go);
			map[source] = go;
			Transform st = source.transform;
			if (st.GetType() != typeof(Transform)) go.AddComponent(st.GetType(), false);
			go.transform.localPosition = st.localPosition;
			go.transform.localRotation = st.localRotation;
			go.transform.localScale = st.localScale;
			map[st] = go.transform;
			copiedComponents.Add(st);
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = go.AddComponent(c.GetType(), false);
				if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
				map[c] = copy;
				copiedComponents.Add(c);
			}
			foreach (Transform child in st.children)
			{
				GameObject childCopy = CopyTree(child.gameObject, map, all, copiedComponents);
				childCopy.transform.SetParent(go.transform, false);
			}
			return go;
		}

		static bool IsEngineBase(Type t)
		{
			return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
				|| t == typeof(MonoBehaviour) || t == typeof(Transform);
		}

		/// <summary>The stand-ins keep their state in private fields and properties: all of it is copied.
		/// The game's own scripts have only their public and [SerializeField] fields copied, as the engine does.</summary>
		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			Assembly a = f.DeclaringType.Assembly;
			if (a == typeof(Object).Assembly || a.GetName().Name == "Plugins") return true;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
		{
			for (Type t = source.GetType(); !IsEngineBase(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Flags))
					if (IsSerialized(f) && TryCopy(f.GetValue(source), map, depth, out object copy))
						f.SetValue(target, copy);
		}

		static bool TryCopy(object value, Dictionary<object, object> map, int depth, out object copy)
		{
			copy = value;
			// A null value stays null in the copy, also for a field whose type is a [Serializable]
			// class; Unity never keeps such a field null and gives the clone a new default
			// instance of the field's type.
			if (value == null || value is string) return true;
			if (value is Object o)
			{
				if (map.TryGetValue(o, out object mapped)) copy = mapped;
				return true;
			}
			Type t = value.GetType();
			if (t.IsValueType) return true;
			if (value is Delegate || depth > 8) return false;
			if (value is Array array && t.GetArrayRank() == 1)
			{
				Array result = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					if (TryCopy(array.GetValue(i), map, depth + 1, out object element)) result.SetValue(element, i);
				copy = result;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
					list.Add(TryCopy(item, map, depth + 1, out object element) ? element : null);
				copy = list;
				return true;
			}
			// The copy is built with the value's runtime type; Unity, without
			// [SerializeReference], serializes a plain class by the field's declared type, so a
			// derived instance would come back as the declared type and lose its extra fields.
			if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
			{
				object result = t.GetConstructor(Flags & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(value, result, map, depth + 1);
				copy = result;
				return true;
			}
			return false;
		}
	}
}
