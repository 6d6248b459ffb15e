// Stands in for the LeanTween tweening plug-in (LeanTween, LTDescr, LeanTweenType): tweens of position,
// local position, scale, alpha, colour and rotation really interpolate on EngineLoop.FrameUpdate in
// scaled time, with the ease types the game names; delayedCall runs its action after the delay. A
// tween whose object was destroyed ends quietly. All tweens are dropped on EngineLoop.Resetting.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
	notUsed, linear, easeOutQuad, easeOutSine, easeOutBack, easeOutElastic
}

/// <summary>One running tween; the set... calls chain on it.</summary>
public class LTDescr
{
	internal enum Kind
	{
		Move, MoveLocal, MoveLocalY, CanvasMove, Scale, ScaleY, Alpha, CanvasAlpha, TextAlpha,
		CanvasColor, TextColor, RotateZ, RotateAround, Callback
	}

	static int lastId;

	public readonly int id;
	/// <summary>The tweened transform; null for a delayedCall without an object.</summary>
	public Transform trans;

	internal readonly Kind kind;
	internal readonly GameObject target;
	internal float time, delay, passed;
	internal bool started, paused, held, done;
	internal LeanTweenType ease = LeanTweenType.linear;
	internal bool recursive = true;
	internal Action onComplete;
	/// <summary>Raised when the tween finishes or is cancelled with its completion (Sequence waits on it).</summary>
	internal event Action Ended;
	internal Vector3 from, to;
	internal Color fromColor, toColor;
	internal float amount;

	internal LTDescr(Kind kind, GameObject target, float time)
	{
		id = ++lastId;
		this.kind = kind;
		this.target = target;
		this.trans = target != null ? target.transform : null;
		this.time = time;
	}

	public LTDescr setDelay(float delay) { this.delay = delay; return this; }
	public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }
	public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
	public LTDescr setRecursive(bool recursive) { this.recursive = recursive; return this; }
	public LTDescr pause() { paused = true; return this; }
	public LTDescr resume() { paused = false; return this; }

	internal bool TargetGone { get { return kind != Kind.Callback ? target == null : target is not null && target == null; } }

	/// <summary>Advances by dt; true once the tween has finished.</summary>
	internal bool Step(float dt)
	{
		if (target is not null) trans = target.transform;
		if (delay > 0f) {
			delay -= dt;
			if (delay > 0f) return false;
			dt = -delay;
			delay = 0f;
		}
		if (!started) {
			started = true;
			Begin();
		}
		passed += dt;
		float ratio = time > 0f ? Mathf.Min(passed / time, 1f) : 1f;
		Apply(ratio >= 1f ? 1f : Ease(ease, ratio));
		return ratio >= 1f;
	}

	internal void Finish(bool callOnComplete)
	{
		done = true;
		if (!callOnComplete) return;
		if (onComplete != null) onComplete();
		if (Ended != null) Ended();
	}

	void Begin()
	{
		switch (kind) {
		case Kind.Move: from = trans.position; break;
		case Kind.MoveLocal: from = trans.localPosition; break;
		case Kind.MoveLocalY: from = new Vector3(trans.localPosition.y, 0f, 0f); break;
		case Kind.CanvasMove: from = ((RectTransform)trans).anchoredPosition3D; break;
		case Kind.Scale: from = trans.localScale; break;
		case Kind.ScaleY: from = new Vector3(trans.localScale.y, 0f, 0f); break;
		case Kind.Alpha: from = new Vector3(FirstColor(typeof(SpriteRenderer)).a, 0f, 0f); break;
		case Kind.CanvasAlpha: from = new Vector3(FirstColor(typeof(Graphic)).a, 0f, 0f); break;
		case Kind.TextAlpha: from = new Vector3(FirstColor(typeof(Text)).a, 0f, 0f); break;
		case Kind.CanvasColor: fromColor = FirstColor(typeof(Graphic)); break;
		case Kind.TextColor: fromColor = FirstColor(typeof(Text)); break;
		case Kind.RotateZ:
			from = new Vector3(trans.eulerAngles.z, 0f, 0f);
			float end = to.x;
			while (end - from.x > 180f) end -= 360f;
			while (from.x - end > 180f) end += 360f;
			to = new Vector3(end, 0f, 0f);
			break;
		case Kind.RotateAround: from = trans.localEulerAngles; break;
		}
	}

	void Apply(float t)
	{
		switch (kind) {
		case Kind.Move: trans.position = Lerp(from, to, t); break;
		case Kind.MoveLocal: trans.localPosition = Lerp(from, to, t); break;
		case Kind.MoveLocalY: {
			Vector3 p = trans.localPosition;
			trans.localPosition = new Vector3(p.x, Lerp(from.x, to.x, t), p.z);
			break;
		}
		case Kind.CanvasMove: ((RectTransform)trans).anchoredPosition3D = Lerp(from, to, t); break;
		case Kind.Scale: trans.localScale = Lerp(from, to, t); break;
		case Kind.ScaleY: {
			Vector3 s = trans.localScale;
			trans.localScale = new Vector3(s.x, Lerp(from.x, to.x, t), s.z);
			break;
		}
		case Kind.Alpha: SetColors(null, Lerp(from.x, to.x, t), typeof(SpriteRenderer)); break;
		case Kind.CanvasAlpha: SetColors(null, Lerp(from.x, to.x, t), typeof(Graphic)); break;
		case Kind.TextAlpha: SetColors(null, Lerp(from.x, to.x, t), typeof(Text)); break;
		case Kind.CanvasColor: SetColors(Lerp(fromColor, toColor, t), 0f, typeof(Graphic)); break;
		case Kind.TextColor: SetColors(Lerp(fromColor, toColor, t), 0f, typeof(Text)); break;
		case Kind.RotateZ: {
			Vector3 e = trans.eulerAngles;
			trans.eulerAngles = new Vector3(e.x, e.y, Lerp(from.x, to.x, t));
			break;
		}
		case Kind.RotateAround: {
			float angle = amount * t;
			// This stub adds axis times the eased angle to each start Euler component, so an axis
			// of (0,0,1) with add 90 turns z by 90. The plug-in instead turns the transform about
			// the axis with Transform.RotateAround, which gives a different pose for a tilted or
			// non-unit axis.
			trans.localEulerAngles = new Vector3(from.x + to.x * angle, from.y + to.y * angle, from.z + to.z * angle);
			break;
		}
		}
	}

	Component[] Targets(Type type)
	{
		if (recursive) return target.GetComponentsInChildren(type, true);
		Component c = target.GetComponent(type);
		return c == null ? new Component[0] : new[] { c };
	}

	Color FirstColor(Type type)
	{
		Component c = target.GetComponent(type);
		if (c == null) c = target.GetComponentInChildren(type, true);
		return c == null ? Color.white : GetColor(c);
	}

	/// <summary>Sets the colour (or, when colour is null, only the alpha) of every target.</summary>
	void SetColors(Color? color, float alpha, Type type)
	{
		foreach (Component c in Targets(type)) {
			Color old = GetColor(c);
			SetColor(c, color ?? new Color(old.r, old.g, old.b, alpha));
		}
	}

	static Color GetColor(Component c)
	{
		if (c is SpriteRenderer sr) return sr.color;
		return ((Graphic)c).color;
	}

	static void SetColor(Component c, Color color)
	{
		if (c is SpriteRenderer sr) sr.color = color;
		else ((Graphic)c).color = color;
	}

	static float Lerp(float a, float b, float t) { return a + (b - a) * t; }

	static Vector3 Lerp(Vector3 a, Vector3 b, float t)
	{
		return new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t));
	}

	static Color Lerp(Color a, Color b, float t)
	{
		return new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t));
	}

	/// <summary>The standard (Penner) easing curves, t from 0 to 1.</summary>
	internal static float Ease(LeanTweenType type, float t)
	{
		switch (type) {
		case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
		case LeanTweenType.easeOutSine: return Mathf.Sin(t * Mathf.PI * 0.5f);
		case LeanTweenType.easeOutBack: {
			const float s = 1.70158f;
			float u = t - 1f;
			return u * u * ((s + 1f) * u + s) + 1f;
		}
		case LeanTweenType.easeOutElastic: {
			if (t <= 0f) return 0f;
			const float p = 0.3f;
			return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - p / 4f) * (2f * Mathf.PI) / p) + 1f;
		}
		default: return t;
		}
	}
}

/// <summary>The static entry points; tweens advance once a frame on EngineLoop.FrameUpdate.</summary>
public static class LeanTween
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();

	static LeanTween()
	{
		EngineLoop.FrameUpdate += Update;
		EngineLoop.Resetting += () => tweens.Clear();
	}

	/// <summary>Sizes LeanTween's pool in the plug-in; tweens here are unbounded.</summary>
	public static void init(int maxSimultaneousTweens) { }

	static LTDescr Add(LTDescr d)
	{
		tweens.Add(d);
		return d;
	}

	static LTDescr Add(LTDescr.Kind kind, GameObject go, float time, Vector3 to)
	{
		LTDescr d = new LTDescr(kind, go, time);
		d.to = to;
		return Add(d);
	}

	static LTDescr Add(LTDescr.Kind kind, GameObject go, float time, Color to)
	{
		LTDescr d = new LTDescr(kind, go, time);
		d.toColor = to;
		return Add(d);
	}

	public static LTDescr move(GameObject go, Vector3 to, float time) { return Add(LTDescr.Kind.Move, go, time, to); }
	public static LTDescr move(RectTransform rect, Vector3 to, float time) { return Add(LTDescr.Kind.CanvasMove, rect.gameObject, time, to); }
	public static LTDescr moveLocal(GameObject go, Vector3 to, float time) { return Add(LTDescr.Kind.MoveLocal, go, time, to); }
	public static LTDescr moveLocalY(GameObject go, float to, float time) { return Add(LTDescr.Kind.MoveLocalY, go, time, new Vector3(to, 0f, 0f)); }
	public static LTDescr scale(GameObject go, Vector3 to, float time) { return Add(LTDescr.Kind.Scale, go, time, to); }
	public static LTDescr scale(RectTransform rect, Vector3 to, float time) { return Add(LTDescr.Kind.Scale, rect.gameObject, time, to); }
	public static LTDescr scaleY(GameObject go, float to, float time) { return Add(LTDescr.Kind.ScaleY, go, time, new Vector3(to, 0f, 0f)); }

	/// <summary>Fades the sprite renderers of go (and its children unless setRecursive(false)).</summary>
	public static LTDescr alpha(GameObject go, float to, float time) { return Add(LTDescr.Kind.Alpha, go, time, new Vector3(to, 0f, 0f)); }
	/// <summary>Fades the UI images and texts of rect (and its children unless setRecursive(false)).</summary>
	public static LTDescr alpha(RectTransform rect, float to, float time) { return Add(LTDescr.Kind.CanvasAlpha, rect.gameObject, time, new Vector3(to, 0f, 0f)); }
	public static LTDescr alphaText(RectTransform rect, float to, float time) { return Add(LTDescr.Kind.TextAlpha, rect.gameObject, time, new Vector3(to, 0f, 0f)); }
	public static LTDescr color(RectTransform rect, Color to, float time) { return Add(LTDescr.Kind.CanvasColor, rect.gameObject, time, to); }
	public static LTDescr textColor(RectTransform rect, Color to, float time) { return Add(LTDescr.Kind.TextColor, rect.gameObject, time, to); }

	/// <summary>Turns the z angle to the nearest equivalent of to.</summary>
	public static LTDescr rotateZ(GameObject go, float to, float time) { return Add(LTDescr.Kind.RotateZ, go, time, new Vector3(to, 0f, 0f)); }

	/// <summary>Turns go by add degrees about axis, from where it stands when the tween starts.</summary>
	public static LTDescr rotateAround(GameObject go, Vector3 axis, float add, float time)
	{
		LTDescr d = Add(LTDescr.Kind.RotateAround, go, time, axis);
		d.amount = add;
		return d;
	}

	public static LTDescr delayedCall(float delay, Action callback) { return delayedCall(null, delay, callback); }

	public static LTDescr delayedCall(GameObject go, float delay, Action callback)
	{
		LTDescr d = new LTDescr(LTDescr.Kind.Callback, go, delay);
		d.onComplete = callback;
		return Add(d);
	}

	/// <summary>Stops every tween on go without its completion.</summary>
	public static void cancel(GameObject go)
	{
		foreach (LTDescr d in tweens.ToArray()) {
			if (On(d, go)) Remove(d);
		}
	}

	public static void cancel(int id, bool callOnComplete = false)
	{
		LTDescr d = tweens.Find(x => x.id == id);
		if (d == null) return;
		Remove(d);
		d.Finish(callOnComplete);
	}

	public static void cancelAll()
	{
		foreach (LTDescr d in tweens.ToArray()) Remove(d);
	}

	public static bool isTweening(GameObject go)
	{
		return tweens.Exists(d => On(d, go) && d.kind != LTDescr.Kind.Callback);
	}

	public static void pause(GameObject go) { ForObject(go, d => d.paused = true); }
	public static void resume(GameObject go) { ForObject(go, d => d.paused = false); }
	public static void pause(int id) { tweens.Find(d => d.id == id)?.pause(); }
	public static void resume(int id) { tweens.Find(d => d.id == id)?.resume(); }
	public static void pauseAll() { tweens.ForEach(d => d.paused = true); }
	public static void resumeAll() { tweens.ForEach(d => d.paused = false); }

	static void ForObject(GameObject go, Action<LTDescr> action)
	{
		foreach (LTDescr d in tweens) {
			if (On(d, go)) action(d);
		}
	}

	static bool On(LTDescr d, GameObject go) { return go is not null && ReferenceEquals(d.target, go); }

	static void Remove(LTDescr d)
	{
		tweens.Remove(d);
		d.done = true;
	}

	static void Update()
	{
		float dt = Time.deltaTime;
		foreach (LTDescr d in tweens.ToArray()) {
			if (d.done || d.paused || d.held) continue;
			if (d.TargetGone) {
				Remove(d);
				continue;
			}
			if (d.Step(dt)) {
				Remove(d);
				d.Finish(true);
			}
		}
	}
}
