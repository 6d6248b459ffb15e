// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent lists of listeners.
// Listeners are called in the order they were added; Instantiate does not copy them (as in Unity,
// only inspector-set listeners would be copied, and there are none).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	public abstract class UnityEventBase
	{
		public abstract void RemoveAllListeners();
	}

	/// <summary>Ordered listener list shared by the UnityEvent variants.</summary>
	public abstract class UnityEventBase<TAction> : UnityEventBase where TAction : System.Delegate
	{
		[NonSerialized] readonly List<TAction> _listeners = new List<TAction>();

		public void AddListener(TAction call) { _listeners.Add(call); }
		public void RemoveListener(TAction call) { _listeners.Remove(call); }
		public override void RemoveAllListeners() { _listeners.Clear(); }
		protected TAction[] Snapshot() { return _listeners.ToArray(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase<UnityAction>
	{
		public void Invoke() { foreach (var a in Snapshot()) a(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
	{
		public void Invoke(T0 arg0) { foreach (var a in Snapshot()) a(arg0); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>>
	{
		public void Invoke(T0 arg0, T1 arg1) { foreach (var a in Snapshot()) a(arg0, arg1); }
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase<UnityAction<T0, T1, T2>>
	{
		public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (var a in Snapshot()) a(arg0, arg1, arg2); }
	}
}
