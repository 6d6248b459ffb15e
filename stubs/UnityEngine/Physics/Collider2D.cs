// Stand-in for UnityEngine.Collider2D and BoxCollider2D: an axis-aligned box in world space (offset
// and size times the transform's lossyScale, around its position; rotation is ignored) that
// Physics2D queries. Every collider made registers itself so Physics2D can find it.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Collider2D : Behaviour
	{
		internal static readonly List<Collider2D> all = new List<Collider2D>();

		public Vector2 offset;
		public bool isTrigger;

		public Collider2D()
		{
			all.Add(this);
		}

		/// <summary>The world-space box; a base collider has no extent.</summary>
		public virtual Bounds bounds
		{
			get { return new Bounds(WorldCenter(Vector2.zero), Vector3.zero); }
		}

		protected Vector3 WorldCenter(Vector2 localOffset)
		{
			Vector3 p = transform.position;
			Vector3 s = transform.lossyScale;
			return new Vector3(p.x + localOffset.x * s.x, p.y + localOffset.y * s.y, p.z);
		}
	}

	public partial class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(WorldCenter(offset), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0f));
			}
		}
	}
}
