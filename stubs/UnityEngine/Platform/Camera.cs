// Stand-in for UnityEngine.Camera: an orthographic camera that draws nothing. Its conversions between
// screen, viewport and world points use its transform's position (rotation ignored), orthographicSize
// and aspect; the screen is Screen.width x Screen.height pixels.
namespace UnityEngine
{
	public partial class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public RenderTexture targetTexture;
		float? fixedAspect;

		/// <summary>The first enabled camera on an active object tagged MainCamera, or null.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera camera = go.GetComponent<Camera>();
					if (camera != null && camera.enabled) return camera;
				}
				return null;
			}
		}

		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		/// <summary>Width over height: the screen's unless set.</summary>
		public float aspect
		{
			get { return fixedAspect ?? (float)pixelWidth / pixelHeight; }
			set { fixedAspect = value; }
		}

		public void SetReplacementShader(Shader shader, string replacementTag) { }
		public void Render() { }

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 p = transform.position;
			return new Vector3(p.x + (position.x - 0.5f) * 2f * orthographicSize * aspect,
				p.y + (position.y - 0.5f) * 2f * orthographicSize, p.z + position.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = transform.position;
			return new Vector3((position.x - p.x) / (2f * orthographicSize * aspect) + 0.5f,
				(position.y - p.y) / (2f * orthographicSize) + 0.5f, position.z - p.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}
	}
}
