// Stand-in for UnityEngine.Renderer, SpriteRenderer, MeshRenderer, MeshFilter and the
// UnityEngine.Rendering enums they use: plain state, nothing is drawn. A SpriteRenderer starts with
// the default sprite material (shader "Sprites/Default"); material gives this renderer its own copy
// of the shared material, as in Unity; isVisible means the bounds lie in the main camera's
// orthographic view.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off = 0,
		On = 1,
		TwoSided = 2,
		ShadowsOnly = 3
	}

	public enum ReflectionProbeUsage
	{
		Off = 0,
		BlendProbes = 1,
		BlendProbesAndSkybox = 2,
		Simple = 3
	}
}

namespace UnityEngine
{
	public class Renderer : Component
	{
		bool _enabled = true;
		Material _shared;
		bool _instanced;
		Dictionary<string, object> _block;

		public bool enabled { get { return _enabled; } set { _enabled = value; } }
		/// <summary>
		/// Name and ID are independent here, while in Unity setting either one updates the other.
		/// </summary>
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get; set; }
		public int sortingOrder { get; set; }

		public Material sharedMaterial
		{
			get { return _shared; }
			set { _shared = value; _instanced = false; }
		}

		public Material material
		{
			get
			{
				if (!_instanced && _shared != null)
				{
					_shared = new Material(_shared);
					_instanced = true;
				}
				return _shared;
			}
			set { _shared = value; _instanced = true; }
		}

		/// <summary>
		/// A plain Renderer gives a zero-size box at its position here, while Unity's bounds
		/// enclose the drawn geometry.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public bool isVisible
		{
			get
			{
				Camera cam = Camera.main;
				if (!_enabled || !gameObject.activeInHierarchy || cam == null)
					return false;
				Vector3 c = cam.transform.position;
				float h = cam.orthographicSize;
				float w = h * cam.aspect;
				Bounds b = bounds;
				return b.max.x >= c.x - w && b.min.x <= c.x + w && b.max.y >= c.y - h && b.min.y <= c.y + h;
			}
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			_block = properties == null ? null : new Dictionary<string, object>(properties.values);
		}

		public void GetPropertyBlock(MaterialPropertyBlock dest)
		{
			dest.values.Clear();
			if (_block != null)
				foreach (var kv in _block)
					dest.values[kv.Key] = kv.Value;
		}
	}

	public enum SpriteDrawMode
	{
		Simple = 0,
		Sliced = 1,
		Tiled = 2
	}

	public class SpriteRenderer : Renderer
	{
		public SpriteRenderer()
		{
			Material m = new Material(new Shader { name = "Sprites/Default" });
			m.name = "Sprites-Default";
			sharedMaterial = m;
		}

		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }

		public override Bounds bounds
		{
			get
			{
				if (sprite == null)
					return base.bounds;
				Bounds sb = sprite.bounds;
				Vector3 s = transform.lossyScale;
				// Rotation is ignored: the box is the sprite's size times the scale, while Unity's
				// world bounds grow to enclose a rotated sprite.
				Vector3 size = new Vector3(Mathf.Abs(sb.size.x * s.x), Mathf.Abs(sb.size.y * s.y), 0f);
				return new Bounds(transform.TransformPoint(sb.center), size);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
		public bool receiveShadows { get; set; } = true;
		public bool useLightProbes { get; set; } = true;
		public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
		public Rendering.ReflectionProbeUsage reflectionProbeUsage { get; set; } = Rendering.ReflectionProbeUsage.BlendProbes;
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	/// <summary>Plain mesh data.</summary>
	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];

		public void Clear()
		{
			vertices = new Vector3[0];
			triangles = new int[0];
			uv = new Vector2[0];
		}

		public void RecalculateBounds() { }
		public void RecalculateNormals() { }
	}

	public static class StaticBatchingUtility
	{
		/// <summary>
		/// Does nothing here, while Unity merges the static meshes under the root.
		/// </summary>
		public static void Combine(GameObject staticBatchRoot) { }
	}
}
