// Stand-in for UnityEngine.UI.CanvasScaler: plain state.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour
	{
		/// <summary>
		/// Only stored here; unlike Unity, nothing scales the canvas from it.
		/// </summary>
		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
	}
}
