// Stand-in for UnityEngine.Sprite: a rect of a texture with a pivot and pixels-per-unit. A blank
// placeholder (parameterless constructor) is one blank pixel.
namespace UnityEngine
{
	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		/// <summary>Pivot in pixels from the rect's bottom left corner.</summary>
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }

		public Sprite()
		{
			texture = new Texture2D();
			rect = new Rect(0f, 0f, texture.width, texture.height);
			pivot = new Vector2(rect.width * 0.5f, rect.height * 0.5f);
			pixelsPerUnit = 100f;
		}

		public Bounds bounds
		{
			get
			{
				Vector2 size = new Vector2(rect.width, rect.height) / pixelsPerUnit;
				Vector2 center = new Vector2(rect.width * 0.5f - pivot.x, rect.height * 0.5f - pivot.y) / pixelsPerUnit;
				return new Bounds(center, size);
			}
		}

		/// <summary>pivot is normalized (0..1) over rect, as in Unity.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			Sprite s = new Sprite();
			s.texture = texture;
			s.rect = rect;
			s.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			s.pixelsPerUnit = pixelsPerUnit;
			return s;
		}
	}
}
