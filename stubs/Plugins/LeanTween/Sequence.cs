// Stands in for the Sequence helper that queues LeanTween tweens (used by CharControl and Entity; not
// part of LeanTween itself): steps run one after another, a step being one tween, a group of tweens
// that run together, or an action. Queued tweens wait (held) until their step comes.
using System;
using System.Collections.Generic;

public class Sequence
{
	readonly Queue<object> steps = new Queue<object>();
	int waiting;

	public void PushBack(LTDescr tween) { PushBack(new[] { tween }); }

	public void PushBack(LTDescr[] tweens)
	{
		foreach (LTDescr t in tweens) t.held = true;
		steps.Enqueue(tweens);
	}

	public void PushBack(Action action) { steps.Enqueue(action); }

	/// <summary>Starts the queued steps.</summary>
	public void Run() { Next(); }

	/// <summary>Runs the given tweens together as one step.</summary>
	public void RunActions(params LTDescr[] tweens)
	{
		PushBack(tweens);
		Run();
	}

	void Next()
	{
		while (steps.Count > 0) {
			object step = steps.Dequeue();
			if (step is Action action) {
				action();
				continue;
			}
			LTDescr[] tweens = (LTDescr[])step;
			waiting = 0;
			foreach (LTDescr t in tweens) {
				if (t == null || t.done) continue;
				waiting++;
				t.Ended += OnEnded;
				t.held = false;
			}
			if (waiting > 0) return;
		}
	}

	void OnEnded()
	{
		if (--waiting == 0) Next();
	}
}
