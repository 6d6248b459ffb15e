// Stand-in for UnityEngine.UI.ScrollRect, Scrollbar and Mask: positions, size and elasticity kept
// as plain state; nothing scrolls on its own or clips.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		public float elasticity { get; set; } = 0.1f;
		public float horizontalNormalizedPosition { get; set; }
		public float verticalNormalizedPosition { get; set; }
		public Scrollbar verticalScrollbar { get; set; }
	}

	public class Scrollbar : Selectable
	{
		public float size { get { return _size; } set { _size = Mathf.Clamp01(value); } }
		float _size = 0.2f;
	}

	[RequireComponent(typeof(RectTransform))]
	public class Mask : UIBehaviour
	{
	}
}
