// Stand-in for UnityEngine.Physics2D: exact queries over the enabled BoxCollider2D components of active
// objects, as world-space axis-aligned boxes (triggers included). Edges count as inside; a ray that
// starts inside a box hits it at distance 0 with the normal against the ray. After each fixed step the
// loop sends OnTriggerEnter2D for the pairs of boxes that began to overlap (SendTriggerEnters).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics2D
	{
		public const int AllLayers = -1;

		/// <summary>The pairs of boxes that overlapped at the last fixed step.</summary>
		static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();

		struct Box
		{
			public BoxCollider2D c;
			public float x0, x1, y0, y1;
			public bool trigger, body;
		}

		/// <summary>
		/// OnTriggerEnter2D, once, to every behaviour of each object (disabled ones too, as the engine
		/// does) with the other's box, for each pair that overlaps now and did not at the last step,
		/// where one box is a trigger and one of the two objects has a Rigidbody2D. The boxes are swept
		/// along x so only neighbours are compared.
		/// </summary>
		internal static void SendTriggerEnters()
		{
			var boxes = new List<Box>();
			foreach (var pair in Boxes(AllLayers))
			{
				BoxCollider2D box = pair.Key;
				Vector3 min = pair.Value.min, max = pair.Value.max;
				boxes.Add(new Box { c = box, x0 = min.x, x1 = max.x, y0 = min.y, y1 = max.y, trigger = box.isTrigger, body = box.GetComponent<Rigidbody2D>() != null });
			}
			boxes.Sort((p, q) => p.x0.CompareTo(q.x0));
			var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
			var entered = new List<(BoxCollider2D, BoxCollider2D)>();
			for (int i = 0; i < boxes.Count; i++)
			{
				Box a = boxes[i];
				for (int j = i + 1; j < boxes.Count && boxes[j].x0 <= a.x1; j++)
				{
					Box b = boxes[j];
					if (!(a.body || b.body) || !(a.trigger || b.trigger) || b.y0 > a.y1 || b.y1 < a.y0 || a.c.gameObject == b.c.gameObject) continue;
					now.Add((a.c, b.c));
					if (!touching.Contains((a.c, b.c)) && !touching.Contains((b.c, a.c))) entered.Add((a.c, b.c));
				}
			}
			touching = now;
			foreach (var (a, b) in entered)
			{
				Messages.SendTo(a.gameObject, "OnTriggerEnter2D", b);
				Messages.SendTo(b.gameObject, "OnTriggerEnter2D", a);
			}
		}

		/// <summary>The boxes a query sees, in the order their colliders were made.</summary>
		static List<KeyValuePair<BoxCollider2D, Bounds>> Boxes(int layerMask)
		{
			var boxes = new List<KeyValuePair<BoxCollider2D, Bounds>>();
			Collider2D.all.RemoveAll(c => c == null);
			foreach (Collider2D c in Collider2D.all.ToArray())
			{
				BoxCollider2D box = c as BoxCollider2D;
				if (box == null || !box.enabled || !box.gameObject.activeInHierarchy) continue;
				if ((layerMask & (1 << box.gameObject.layer)) == 0) continue;
				boxes.Add(new KeyValuePair<BoxCollider2D, Bounds>(box, box.bounds));
			}
			return boxes;
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = AllLayers)
		{
			RaycastHit2D[] hits = RaycastAll(origin, direction, distance, layerMask);
			return hits.Length > 0 ? hits[0] : new RaycastHit2D();
		}

		/// <summary>Every box along the ray within distance, nearest first.</summary>
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = AllLayers)
		{
			Vector2 dir = direction.sqrMagnitude > 0f ? direction.normalized : Vector2.zero;
			var hits = new List<RaycastHit2D>();
			foreach (var pair in Boxes(layerMask))
			{
				float t;
				Vector2 normal;
				if (!RayBox(origin, dir, pair.Value, out t, out normal) || t > distance) continue;
				hits.Add(new RaycastHit2D {
					collider = pair.Key,
					point = origin + dir * t,
					normal = normal,
					distance = t,
					fraction = float.IsInfinity(distance) || distance <= 0f ? 0f : t / distance
				});
			}
			// A stable sort keeps equal distances in collider order.
			var sorted = new List<RaycastHit2D>();
			foreach (RaycastHit2D h in hits)
			{
				int i = sorted.Count;
				while (i > 0 && sorted[i - 1].distance > h.distance) i--;
				sorted.Insert(i, h);
			}
			return sorted.ToArray();
		}

		/// <summary>Slab test of a ray (unit or zero direction) against a box: entry distance and face normal.</summary>
		static bool RayBox(Vector2 origin, Vector2 dir, Bounds b, out float tEnter, out Vector2 normal)
		{
			Vector3 min = b.min, max = b.max;
			normal = Vector2.zero;
			tEnter = 0f;
			if (origin.x >= min.x && origin.x <= max.x && origin.y >= min.y && origin.y <= max.y)
			{
				normal = -dir;
				return true;
			}
			float tExit = float.PositiveInfinity;
			tEnter = float.NegativeInfinity;
			for (int axis = 0; axis < 2; axis++)
			{
				float o = axis == 0 ? origin.x : origin.y;
				float d = axis == 0 ? dir.x : dir.y;
				float lo = axis == 0 ? min.x : min.y;
				float hi = axis == 0 ? max.x : max.y;
				if (d == 0f)
				{
					if (o < lo || o > hi) return false;
					continue;
				}
				float t1 = (lo - o) / d, t2 = (hi - o) / d;
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
				if (t1 > tEnter)
				{
					tEnter = t1;
					normal = axis == 0 ? new Vector2(-Mathf.Sign(d), 0f) : new Vector2(0f, -Mathf.Sign(d));
				}
				if (t2 < tExit) tExit = t2;
			}
			return tEnter >= 0f && tEnter <= tExit;
		}

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = AllLayers)
		{
			Collider2D[] all = OverlapCircleAll(point, radius, layerMask);
			return all.Length > 0 ? all[0] : null;
		}

		/// <summary>Boxes whose closest point to the centre lies within radius.</summary>
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = AllLayers)
		{
			var found = new List<Collider2D>();
			foreach (var pair in Boxes(layerMask))
			{
				Vector3 min = pair.Value.min, max = pair.Value.max;
				float dx = point.x - Mathf.Clamp(point.x, min.x, max.x);
				float dy = point.y - Mathf.Clamp(point.y, min.y, max.y);
				if (dx * dx + dy * dy <= radius * radius) found.Add(pair.Key);
			}
			return found.ToArray();
		}

		public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = AllLayers)
		{
			Collider2D[] all = OverlapAreaAll(pointA, pointB, layerMask);
			return all.Length > 0 ? all[0] : null;
		}

		/// <summary>Boxes that overlap or touch the rectangle with corners pointA and pointB.</summary>
		public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask = AllLayers)
		{
			Vector2 lo = new Vector2(Mathf.Min(pointA.x, pointB.x), Mathf.Min(pointA.y, pointB.y));
			Vector2 hi = new Vector2(Mathf.Max(pointA.x, pointB.x), Mathf.Max(pointA.y, pointB.y));
			var found = new List<Collider2D>();
			foreach (var pair in Boxes(layerMask))
			{
				Vector3 min = pair.Value.min, max = pair.Value.max;
				if (min.x <= hi.x && max.x >= lo.x && min.y <= hi.y && max.y >= lo.y) found.Add(pair.Key);
			}
			return found.ToArray();
		}

		public static Collider2D OverlapPoint(Vector2 point, int layerMask = AllLayers)
		{
			Collider2D[] all = OverlapPointAll(point, layerMask);
			return all.Length > 0 ? all[0] : null;
		}

		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = AllLayers)
		{
			return OverlapAreaAll(point, point, layerMask);
		}
	}
}
