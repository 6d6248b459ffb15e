// Stand-in for UnityEngine.Object: the base of every engine object, with Destroy, Instantiate,
// DontDestroyOnLoad, FindObjectOfType and the null comparison of destroyed objects.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public partial class Object
	{
		static int nextId;
		internal bool destroyed;
		int instanceId = ++nextId;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public int GetInstanceID() { return instanceId; }

		/// <summary>The copy Instantiate makes of an asset that is not a GameObject or Component.</summary>
		internal Object CloneAsset()
		{
			// A shallow MemberwiseClone: arrays, lists and other objects the asset refers to stay
			// shared with the original, whereas Unity's copy of an asset gets its own copy of the
			// serialized data.
			Object copy = (Object)MemberwiseClone();
			copy.instanceId = ++nextId;
			copy.name = name + "(Clone)";
			return copy;
		}

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>By reference (so lists find the very object), and a destroyed object equals null.</summary>
		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }

		public override int GetHashCode() { return instanceId; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		/// <summary>Destroyed at the end of the frame (or t seconds of scaled time later).</summary>
		public static void Destroy(Object obj, float t = 0f)
		{
			if (IsNull(obj)) return;
			EngineLoop.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
		{
			// allowDestroyingAssets is ignored here, so nothing is refused; Unity will not destroy
			// an asset unless it is true.
			if (IsNull(obj)) return;
			EngineLoop.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			go.transform.root.gameObject.sceneHandle = Scene.DontDestroyHandle;
		}

		public static Object Instantiate(Object original) { return Instantiator.Clone(original, null, false, null, null); }

		public static Object Instantiate(Object original, Transform parent) { return Instantiator.Clone(original, parent, false, null, null); }

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Instantiator.Clone(original, parent, instantiateInWorldSpace, null, null); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Instantiator.Clone(original, null, false, position, rotation); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Instantiator.Clone(original, parent, false, position, rotation); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			Object[] found = FindObjectsOfType(typeof(T));
			T[] result = new T[found.Length];
			Array.Copy(found, result, found.Length);
			return result;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in EngineLoop.FindActive(type)) return o;
			return null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return new List<Object>(EngineLoop.FindActive(type)).ToArray();
		}
	}
}
