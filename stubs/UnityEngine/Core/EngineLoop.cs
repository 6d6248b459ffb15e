// Stand-in only, no engine counterpart: the frame loop that the engine runs by itself. The start
// program and the tests move time only through Step and Run; Reset stands for a restart.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineLoop
	{
		/// <summary>Once a frame after Update and the coroutines, before LateUpdate.</summary>
		public static event Action FrameUpdate;

		/// <summary>At the very end of each Step.</summary>
		public static event Action FrameEnded;

		/// <summary>First thing in Reset, so plug-ins drop their own state.</summary>
		public static event Action Resetting;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<(Object obj, float at)> delayedDestroy = new List<(Object, float)>();
		static readonly HashSet<Object> destroying = new HashSet<Object>();
		static bool objectsDirty, behavioursDirty;
		static float fixedAccumulator;
		static string pendingScene;

		public static void Run(float seconds, float frameTime = 1f / 60f)
		{
			int frames = (int)Math.Ceiling(seconds / frameTime - 1e-4);
			for (int i = 0; i < frames; i++) Step(frameTime);
		}

		public static void Step(float deltaTime)
		{
			Time.BeginFrame(deltaTime);
			if (pendingScene != null) LoadPendingScene();
			RunStarts();
			fixedAccumulator += Time.deltaTime;
			while (Time.fixedDeltaTime > 0f && fixedAccumulator >= Time.fixedDeltaTime - 1e-5f)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.inFixedStep = true;
				Time.fixedTime += Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
				Physics2D.SendTriggerEnters();
				Time.inFixedStep = false;
			}
			Broadcast("Update");
			RunCoroutines(false);
			Raise(FrameUpdate);
			Broadcast("LateUpdate");
			RenderImages();
			RunCoroutines(true);
			// Destruction happens here, after LateUpdate, OnRenderImage and the end-of-frame
			// coroutines. Unity destroys objects after the Update loop and before rendering, so
			// here a behaviour destroyed in Update still gets OnRenderImage.
			for (int i = 0; i < delayedDestroy.Count; i++)
				if (delayedDestroy[i].at <= Time.time)
				{
					pendingDestroy.Add(delayedDestroy[i].obj);
					delayedDestroy.RemoveAt(i--);
				}
			while (pendingDestroy.Count > 0)
			{
				Object[] batch = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
			Raise(FrameEnded);
		}

		/// <summary>A restart of the program: every object, coroutine and scene is gone, time starts
		/// again, and PlayerPrefs are saved and read anew from the (re-read) persistent data path.</summary>
		public static void Reset()
		{
			Raise(Resetting);
			// Everything is dropped with no OnDisable, OnDestroy or OnApplicationQuit. Unity sends
			// these when the player quits.
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear();
			behaviours.Clear();
			pendingStart.Clear();
			foreach (Coroutine c in coroutines) c.done = true;
			coroutines.Clear();
			pendingDestroy.Clear();
			delayedDestroy.Clear();
			destroying.Clear();
			fixedAccumulator = 0f;
			pendingScene = null;
			Time.Reset();
			SceneManagement.SceneManager.Reset();
			Resources.Reset();
			PlayerPrefs.Save();
			Application.ReadPaths();
			PlayerPrefs.Drop();
		}

		static void Raise(Action action)
		{
			if (action == null) return;
			foreach (Action a in action.GetInvocationList())
			{
				try { a(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		internal static void Register(GameObject go)
		{
			objects.Add(go);
			go.sceneHandle = SceneManagement.Scene.ActiveHandle;
		}

		internal static IEnumerable<GameObject> LiveObjects()
		{
			if (objectsDirty)
			{
				objects.RemoveAll(o => o.destroyed);
				objectsDirty = false;
			}
			return objects.ToArray();
		}

		internal static IEnumerable<Object> FindActive(Type type)
		{
			foreach (GameObject go in LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.components.ToArray())
					if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
			}
		}

		internal static void ComponentAdded(Component c)
		{
			if (!(c is MonoBehaviour mb)) return;
			behaviours.Add(mb);
			if (mb.gameObject.activeInHierarchy) Activate(mb);
		}

		/// <summary>A dormant clone comes alive: registered, in the active scene, then awakened.</summary>
		internal static void Wake(GameObject root, List<GameObject> all)
		{
			foreach (GameObject go in all)
			{
				go.dormant = false;
				objects.Add(go);
				foreach (Component c in go.components)
					if (c is MonoBehaviour mb) behaviours.Add(mb);
			}
			if (root.transform.parent == null) root.sceneHandle = SceneManagement.Scene.ActiveHandle;
			if (root.activeInHierarchy) ActivationChanged(root, true);
		}

		static void Activate(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Messages.Run(mb, "Awake");
				if (mb.destroyed || !mb.gameObject.activeInHierarchy) return;
			}
			if (!mb.enabled) return;
			Messages.Run(mb, "OnEnable");
			if (!mb.started && !pendingStart.Contains(mb)) pendingStart.Add(mb);
		}

		static void Deactivate(MonoBehaviour mb)
		{
			if (mb.awoken && mb.enabled) Messages.Run(mb, "OnDisable");
			StopCoroutines(mb);
		}

		static void Subtree(GameObject go, List<GameObject> list, bool onlySelfActive)
		{
			list.Add(go);
			foreach (Transform child in go.transform.children.ToArray())
				if (!onlySelfActive || child.gameObject.activeSelf) Subtree(child.gameObject, list, onlySelfActive);
		}

		/// <summary>The object's active-in-hierarchy state turned: Awake/OnEnable or OnDisable below it.</summary>
		internal static void ActivationChanged(GameObject root, bool nowActive)
		{
			if (root.dormant) return;
			List<GameObject> list = new List<GameObject>();
			Subtree(root, list, true);
			foreach (GameObject go in list)
				foreach (Component c in go.components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
					if (!nowActive) Deactivate(mb);
					else if (go.activeInHierarchy) Activate(mb);
				}
		}

		internal static void EnabledChanged(MonoBehaviour mb, bool enabled)
		{
			if (enabled) Activate(mb);
			else Messages.Run(mb, "OnDisable");
		}

		static void RunStarts()
		{
			while (pendingStart.Count > 0)
			{
				MonoBehaviour[] batch = pendingStart.ToArray();
				pendingStart.Clear();
				foreach (MonoBehaviour mb in batch)
				{
					if (mb.destroyed || mb.started || !mb.isActiveAndEnabled) continue;
					mb.started = true;
					if (Messages.Run(mb, "Start") is System.Collections.IEnumerator routine) StartCoroutine(mb, routine);
				}
			}
		}

		static void Broadcast(string message)
		{
			if (behavioursDirty)
			{
				behaviours.RemoveAll(b => b.destroyed);
				behavioursDirty = false;
			}
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Messages.Run(mb, message);
		}

		/// <summary>The cameras draw: OnRenderImage(source, destination) to each enabled behaviour of an
		/// enabled camera that has it, with a screen-sized source and the camera's target (null: the screen).</summary>
		static void RenderImages()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.destroyed || !mb.isActiveAndEnabled) continue;
				System.Reflection.MethodInfo m = Messages.WithTwo(mb, "OnRenderImage");
				Camera cam = m != null ? mb.GetComponent<Camera>() : null;
				// Nothing is drawn into the source first, unlike Unity, where the source holds the
				// camera's rendered image.
				if (cam != null && cam.enabled)
					Messages.Invoke(mb, m, new object[] { new RenderTexture(cam.pixelWidth, cam.pixelHeight, 24), cam.targetTexture });
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (delay > 0f) delayedDestroy.Add((obj, Time.time + delay));
			else if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed || !destroying.Add(obj)) return;
			try
			{
				if (obj is GameObject go) DestroyObject(go);
				else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
				else if (obj is Component c)
				{
					if (c is MonoBehaviour mb)
					{
						if (mb.gameObject.activeInHierarchy) Deactivate(mb);
						if (mb.awoken) Messages.Run(mb, "OnDestroy");
						StopCoroutines(mb);
					}
					c.gameObject.components.Remove(c);
					c.destroyed = true;
					behavioursDirty = true;
				}
				else obj.destroyed = true;
			}
			finally
			{
				destroying.Remove(obj);
			}
		}

		static void DestroyObject(GameObject root)
		{
			List<GameObject> all = new List<GameObject>();
			Subtree(root, all, false);
			if (!root.dormant)
			{
				foreach (GameObject go in all)
				{
					if (!go.activeInHierarchy) continue;
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour mb && !mb.destroyed) Deactivate(mb);
				}
				foreach (GameObject go in all)
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour mb && !mb.destroyed)
						{
							if (mb.awoken) Messages.Run(mb, "OnDestroy");
							StopCoroutines(mb);
						}
			}
			root.transform.Detach();
			foreach (GameObject go in all)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objectsDirty = behavioursDirty = true;
		}

		internal static void RequestScene(string path) { pendingScene = path; }

		static void LoadPendingScene()
		{
			string path = pendingScene;
			pendingScene = null;
			foreach (GameObject go in LiveObjects())
				if (!go.destroyed && go.transform.parent == null && go.sceneHandle != SceneManagement.Scene.DontDestroyHandle)
					DestroyNow(go);
			SceneManagement.SceneManager.Activate(path);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, System.Collections.IEnumerator routine)
		{
			if (routine == null)
			{
				Debug.LogError("StartCoroutine called with a null routine.");
				return null;
			}
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(owner, routine);
			coroutines.Add(c);
			c.Advance();
			return c;
		}

		internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
		{
			if (routine != null && routine.owner == (object)owner) routine.done = true;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines)
				if (c.owner == (object)owner) c.done = true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.done = true;
				else if (c.Ready(endOfFrame)) c.Advance();
			}
			coroutines.RemoveAll(c => c.done);
		}
	}
}
