// Stand-in for UnityEngine.RaycastHit2D: what a 2D ray query hit; converts to false when nothing was hit.
namespace UnityEngine
{
	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
		public Vector2 normal;
		public float distance;
		public float fraction;

		public Transform transform { get { return collider != null ? collider.transform : null; } }

		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}
}
