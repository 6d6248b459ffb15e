// Stand-in for UnityEngine.RectTransform's members: anchors, pivot and size are plain state, the
// rect is worked out from them and the parent's rect, and anchoredPosition is the localPosition
// measured from the anchor reference point (as in Unity, without any layout pass).
namespace UnityEngine
{
	public partial class RectTransform
	{
		Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
		Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
		Vector2 _pivot = new Vector2(0.5f, 0.5f);
		Vector2 _sizeDelta = new Vector2(100f, 100f);

		public Vector2 anchorMin { get { return _anchorMin; } set { Vector2 p = anchoredPosition; _anchorMin = value; anchoredPosition = p; } }
		public Vector2 anchorMax { get { return _anchorMax; } set { Vector2 p = anchoredPosition; _anchorMax = value; anchoredPosition = p; } }
		public Vector2 pivot { get { return _pivot; } set { Vector2 p = anchoredPosition; _pivot = value; anchoredPosition = p; } }
		public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }

		Rect parentRect
		{
			get
			{
				RectTransform p = parent as RectTransform;
				// With no parent RectTransform the parent rect is empty, so a root Canvas here
				// measures only its sizeDelta, unlike Unity, where a screen-space root canvas is
				// sized to the screen.
				return p != null ? p.rect : new Rect(0f, 0f, 0f, 0f);
			}
		}

		/// <summary>The anchor reference point in the parent's space.</summary>
		Vector2 anchorReference
		{
			get
			{
				Rect pr = parentRect;
				return new Vector2(
					pr.x + pr.width * Mathf.Lerp(_anchorMin.x, _anchorMax.x, _pivot.x),
					pr.y + pr.height * Mathf.Lerp(_anchorMin.y, _anchorMax.y, _pivot.y));
			}
		}

		public Vector2 anchoredPosition
		{
			get { Vector3 lp = localPosition; Vector2 r = anchorReference; return new Vector2(lp.x - r.x, lp.y - r.y); }
			set { Vector2 r = anchorReference; localPosition = new Vector3(value.x + r.x, value.y + r.y, localPosition.z); }
		}

		public Vector3 anchoredPosition3D
		{
			get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
			set { Vector2 r = anchorReference; localPosition = new Vector3(value.x + r.x, value.y + r.y, value.z); }
		}

		public Rect rect
		{
			get
			{
				Rect pr = parentRect;
				float w = _sizeDelta.x + pr.width * (_anchorMax.x - _anchorMin.x);
				float h = _sizeDelta.y + pr.height * (_anchorMax.y - _anchorMin.y);
				return new Rect(-_pivot.x * w, -_pivot.y * h, w, h);
			}
		}

		public Vector2 offsetMin
		{
			get { Vector2 a = anchoredPosition; return new Vector2(a.x - _sizeDelta.x * _pivot.x, a.y - _sizeDelta.y * _pivot.y); }
			set
			{
				Vector2 d = value - offsetMin;
				_sizeDelta -= d;
				anchoredPosition += new Vector2(d.x * (1f - _pivot.x), d.y * (1f - _pivot.y));
			}
		}

		public Vector2 offsetMax
		{
			get { Vector2 a = anchoredPosition; return new Vector2(a.x + _sizeDelta.x * (1f - _pivot.x), a.y + _sizeDelta.y * (1f - _pivot.y)); }
			set
			{
				Vector2 d = value - offsetMax;
				_sizeDelta += d;
				anchoredPosition += new Vector2(d.x * _pivot.x, d.y * _pivot.y);
			}
		}
	}
}
