// Stand-in for UnityEngine.Collider2D and BoxCollider2D: a box in world space (offset and size
// times the transform's lossyScale, around its position, turned by its rotation about z) that
// Physics2D queries through its axis-aligned bounds. Every collider made registers itself so Physics2D can find it.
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
			get { return new Bounds(transform.position, Vector3.zero); }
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
				Quaternion q = transform.rotation;
				Vector3 p = transform.position;
				Vector3 at = q * new Vector3(offset.x * s.x, offset.y * s.y, 0f);
				Vector3 r = q * Vector3.right;
				float x = Mathf.Abs(size.x * s.x), y = Mathf.Abs(size.y * s.y);
				return new Bounds(new Vector3(p.x + at.x, p.y + at.y, p.z), new Vector3(Mathf.Abs(r.x) * x + Mathf.Abs(r.y) * y, Mathf.Abs(r.y) * x + Mathf.Abs(r.x) * y, 0f));
			}
		}
	}
}
