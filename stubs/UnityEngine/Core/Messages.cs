// Stand-in for the engine's script messages: finds Awake, Update, SendMessage targets and the like by
// reflection (private ones too) and logs what a script throws instead of stopping the loop.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		/// <summary>The most derived methods of that name (one per parameter count).</summary>
		static MethodInfo[] Find(Type type, string name)
		{
			if (cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Flags))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 2
						&& !list.Exists(o => o.GetParameters().Length == m.GetParameters().Length))
						list.Add(m);
			found = list.ToArray();
			cache[(type, name)] = found;
			return found;
		}

		/// <summary>The script's method of that name taking two values (OnRenderImage), or null.</summary>
		internal static MethodInfo WithTwo(MonoBehaviour mb, string name)
		{
			foreach (MethodInfo m in Find(mb.GetType(), name))
				if (m.GetParameters().Length == 2) return m;
			return null;
		}

		internal static bool Has(MonoBehaviour mb, string name)
		{
			foreach (MethodInfo m in Find(mb.GetType(), name))
				if (m.GetParameters().Length == 0) return true;
			return false;
		}

		/// <summary>Runs a parameterless message if the script has it.</summary>
		internal static object Run(MonoBehaviour mb, string name)
		{
			foreach (MethodInfo m in Find(mb.GetType(), name))
				if (m.GetParameters().Length == 0) return Invoke(mb, m, null);
			return null;
		}

		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		/// <summary>Calls the method on one script with the value if it takes one, without otherwise.</summary>
		internal static object Call(MonoBehaviour mb, string name, object value, Type returns, Action found = null)
		{
			MethodInfo[] methods = Find(mb.GetType(), name);
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (returns != null && !returns.IsAssignableFrom(m.ReturnType)) continue;
				if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
				{
					found?.Invoke();
					return Invoke(mb, m, new[] { value });
				}
			}
			foreach (MethodInfo m in methods)
				if (m.GetParameters().Length == 0 && (returns == null || returns.IsAssignableFrom(m.ReturnType)))
				{
					found?.Invoke();
					return Invoke(mb, m, null);
				}
			return null;
		}

		/// <summary>Calls the method on every script of the object; true when one had it.</summary>
		internal static bool SendTo(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed)
					Call(mb, name, value, null, () => received = true);
			return received;
		}
	}
}
