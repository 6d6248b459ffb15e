// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic: colour, material and raycast flag kept
// as plain state; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		public Color color { get; set; } = Color.white;
		public bool raycastTarget { get; set; } = true;
		public virtual Material material { get; set; }

		public RectTransform rectTransform
		{
			get
			{
				RectTransform rt = GetComponent<RectTransform>();
				return rt != null ? rt : gameObject.AddComponent<RectTransform>();
			}
		}

		public virtual void SetNativeSize() { }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}
}
