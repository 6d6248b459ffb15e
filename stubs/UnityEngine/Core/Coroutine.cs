// Stand-in for UnityEngine.Coroutine and the yield instructions (YieldInstruction, WaitForSeconds,
// WaitForEndOfFrame, CustomYieldInstruction): a running routine with its stack of nested routines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class YieldInstruction
	{
	}

	public partial class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed partial class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>Waits while keepWaiting is true; run as a nested routine.</summary>
	public abstract partial class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext() { return keepWaiting; }

		public virtual void Reset() { }
	}

	public sealed partial class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal bool done;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object wait;
		int waitFrame;
		float resumeAt;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal bool Ready(bool endOfFrame)
		{
			if (wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || Time.frameCount <= waitFrame) return false;
			if (wait is WaitForSeconds) return Time.time >= resumeAt;
			if (wait is Coroutine child) return child.done;
			return true;
		}

		/// <summary>Runs the routine up to its next yield.</summary>
		internal void Advance()
		{
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					done = true;
					return;
				}
				if (done) return;
				if (!moved)
				{
					stack.Pop();
					if (stack.Count == 0) done = true;
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				wait = current;
				waitFrame = Time.frameCount;
				if (current is WaitForSeconds w) resumeAt = Time.time + w.seconds;
				return;
			}
		}
	}
}
