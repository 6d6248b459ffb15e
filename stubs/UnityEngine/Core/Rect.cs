// Stand-in for UnityEngine.Rect and Bounds: an axis-aligned rectangle and box.
using System;
using System.Globalization;

namespace UnityEngine
{
	public partial struct Rect : IEquatable<Rect>
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		/// <summary>
		/// Unity's xMin is x and xMax is x + width, so a negative width puts xMax below xMin there;
		/// this stub orders them, so Contains also accepts points inside a flipped rect, which
		/// Unity's Contains rejects.
		/// </summary>
		public float xMin { get { return Mathf.Min(x, x + width); } }
		public float yMin { get { return Mathf.Min(y, y + height); } }
		public float xMax { get { return Mathf.Max(x, x + width); } }
		public float yMax { get { return Mathf.Max(y, y + height); } }

		public bool Contains(Vector2 p) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }

		public static bool operator ==(Rect a, Rect b) { return a.Equals(b); }
		public static bool operator !=(Rect a, Rect b) { return !a.Equals(b); }

		public bool Equals(Rect o) { return x == o.x && y == o.y && width == o.width && height == o.height; }
		public override bool Equals(object other) { return other is Rect r && Equals(r); }
		public override int GetHashCode() { return HashCode.Combine(x, y, width, height); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
	}

	public partial struct Bounds : IEquatable<Bounds>
	{
		Vector3 boxCenter, boxExtents;

		public Bounds(Vector3 center, Vector3 size) { boxCenter = center; boxExtents = size * 0.5f; }

		public Vector3 center { get { return boxCenter; } set { boxCenter = value; } }
		public Vector3 extents { get { return boxExtents; } set { boxExtents = value; } }
		public Vector3 size { get { return boxExtents * 2f; } set { boxExtents = value * 0.5f; } }
		public Vector3 min { get { return boxCenter - boxExtents; } }
		public Vector3 max { get { return boxCenter + boxExtents; } }

		public void Expand(float amount) { boxExtents += Vector3.one * (amount * 0.5f); }

		public static bool operator ==(Bounds a, Bounds b) { return a.center == b.center && a.extents == b.extents; }
		public static bool operator !=(Bounds a, Bounds b) { return !(a == b); }

		public bool Equals(Bounds o) { return boxCenter.Equals(o.boxCenter) && boxExtents.Equals(o.boxExtents); }
		public override bool Equals(object other) { return other is Bounds b && Equals(b); }
		public override int GetHashCode() { return HashCode.Combine(boxCenter, boxExtents); }
		public override string ToString() { return "Center: " + boxCenter + ", Extents: " + boxExtents; }
	}
}
