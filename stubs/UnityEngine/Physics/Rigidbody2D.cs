// Stand-in for UnityEngine.Rigidbody2D and its enums: keeps the values set on it; no simulation runs.
// position reads and writes the transform's x and y; MovePosition sets it at once.
namespace UnityEngine
{
	public enum RigidbodyInterpolation2D { None = 0, Interpolate = 1, Extrapolate = 2 }

	public enum RigidbodySleepMode2D { NeverSleep = 0, StartAwake = 1, StartAsleep = 2 }

	public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }

	[System.Flags]
	public enum RigidbodyConstraints2D
	{
		None = 0,
		FreezePositionX = 1,
		FreezePositionY = 2,
		FreezeRotation = 4,
		FreezePosition = 3,
		FreezeAll = 7
	}

	public partial class Rigidbody2D : Component
	{
		public bool useAutoMass;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public float gravityScale = 1f;
		public bool isKinematic;
		public RigidbodyInterpolation2D interpolation;
		public RigidbodySleepMode2D sleepMode = RigidbodySleepMode2D.StartAwake;
		public CollisionDetectionMode2D collisionDetectionMode;
		public RigidbodyConstraints2D constraints;
		bool sleeping;

		public Vector2 position
		{
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}

		public void MovePosition(Vector2 target) { position = target; }

		public bool IsSleeping() { return sleeping; }
		public bool IsAwake() { return !sleeping; }
		public void Sleep() { sleeping = true; }
		public void WakeUp() { sleeping = false; }
	}
}
