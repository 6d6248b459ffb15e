// Stand-in for UnityEngine.GameObject: name, tag, layer, active state, components, and the scene-wide
// Find / FindGameObjectWithTag look-ups over the active objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool dormant;
		internal int sceneHandle;
		bool selfActive = true;
		Transform trans;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components) AddComponent(t);
		}

		/// <summary>An asset (prefab) or a clone under construction: outside any scene, gets no messages.</summary>
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			dormant = asset;
			trans = new Transform();
			trans.Attach(this);
			components.Add(trans);
			if (!asset) EngineLoop.Register(this);
		}

		/// <summary>
		/// Any string is stored here. Unity rejects a tag that is not defined in the project's tag
		/// list.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		/// <summary>
		/// Any int is stored here. Unity accepts only layers 0 to 31.
		/// </summary>
		public int layer { get; set; }

		public bool isStatic { get; set; }

		public GameObject gameObject { get { return this; } }

		public Transform transform { get { return trans; } }

		public bool activeSelf { get { return selfActive; } }

		public bool activeInHierarchy
		{
			get { return !dormant && !destroyed && selfActive && (trans.parent == null || trans.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>The old engine property: active in the hierarchy; setting it is SetActive.</summary>
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public bool CompareTag(string tag) { return this.tag == tag; }

		public void SetActive(bool value)
		{
			if (selfActive == value) return;
			bool was = activeInHierarchy;
			selfActive = value;
			if (was != activeInHierarchy) EngineLoop.ActivationChanged(this, !was);
		}

		internal void ReplaceTransform(Transform t)
		{
			Transform old = trans;
			t.CopyFrom(old);
			t.Attach(this);
			components[components.IndexOf(old)] = t;
			trans = t;
			old.destroyed = true;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType) { return AddComponent(componentType, true); }

		internal Component AddComponent(Type componentType, bool addRequired)
		{
			if (addRequired)
				foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
					foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
						if (t != null && typeof(Component).IsAssignableFrom(t) && GetComponent(t) == null) AddComponent(t);
			Component c = (Component)Activator.CreateInstance(componentType, true);
			// Any Transform type replaces the current transform here and keeps its state. Unity
			// does this for RectTransform but refuses a second plain Transform.
			if (c is Transform t2)
			{
				ReplaceTransform(t2);
				return t2;
			}
			c.Attach(this);
			components.Add(c);
			if (!dormant) EngineLoop.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		public T[] GetComponents<T>() { return Cast<T>(GetComponents(typeof(T))); }

		internal Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) list.Add(c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list, true);
			return list.Count > 0 ? list[0] : null;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive)); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list, false);
			return list.ToArray();
		}

		public T GetComponentInParent<T>(bool includeInactive = false) { return (T)(object)GetComponentInParent(typeof(T), includeInactive); }

		internal Component GetComponentInParent(Type type, bool includeInactive = false)
		{
			for (Transform t = trans; t != null; t = t.parent)
			{
				if (!includeInactive && !t.gameObject.activeIgnoringDormant) continue;
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			List<Component> list = new List<Component>();
			for (Transform t = trans; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeIgnoringDormant) list.AddRange(t.gameObject.GetComponents(typeof(T)));
			return Cast<T>(list.ToArray());
		}

		/// <summary>Active by its own and its parents' flags; for prefab assets too.</summary>
		internal bool activeIgnoringDormant
		{
			get { return selfActive && !destroyed && (trans.parent == null || trans.parent.gameObject.activeIgnoringDormant); }
		}

		bool CollectInChildren(Type type, bool includeInactive, List<Component> list, bool first)
		{
			if (!includeInactive && !activeIgnoringDormant) return false;
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed)
				{
					list.Add(c);
					if (first) return true;
				}
			foreach (Transform child in trans.children.ToArray())
				if (child.gameObject.CollectInChildren(type, includeInactive, list, first) && first) return true;
			return false;
		}

		static T[] Cast<T>(Component[] found)
		{
			T[] result = new T[found.Length];
			for (int i = 0; i < found.Length; i++) result[i] = (T)(object)found[i];
			return result;
		}

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = Messages.SendTo(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			for (Transform t = trans; t != null; t = t.parent)
				received |= Messages.SendTo(t.gameObject, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = Broadcast(methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		bool Broadcast(string methodName, object parameter)
		{
			if (!activeInHierarchy) return false;
			bool received = Messages.SendTo(this, methodName, parameter);
			foreach (Transform child in trans.children.ToArray())
				received |= child.gameObject.Broadcast(methodName, parameter);
			return received;
		}

		/// <summary>The object at the path: a name, "a/b" (a parent and child), or "/a/b" from a root. The path's
		/// head must be active; below it the engine walks children as Transform.Find does, inactive ones too.</summary>
		public static GameObject Find(string name)
		{
			bool fromRoot = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in EngineLoop.LiveObjects())
			{
				if (go.name != parts[parts.Length - 1]) continue;
				Transform t = go.trans;
				int i = parts.Length - 2;
				for (; i >= 0; i--)
				{
					t = t.parent;
					if (t == null || t.name != parts[i]) break;
				}
				if (i < 0 && (!fromRoot || t.parent == null) && t.gameObject.activeInHierarchy) return go;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		/// <summary>
		/// A tag that is not defined just matches nothing here, in FindGameObjectsWithTag too.
		/// Unity throws for such a tag.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in EngineLoop.LiveObjects())
				if (go.activeInHierarchy && go.tag == tag) return go;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in EngineLoop.LiveObjects())
				if (go.activeInHierarchy && go.tag == tag) list.Add(go);
			return list.ToArray();
		}
	}
}
