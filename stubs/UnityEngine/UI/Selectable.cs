// Stand-in for UnityEngine.UI.Selectable and Navigation: interactable and navigation links kept as
// plain state; Select makes the object the EventSystem's selection.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public struct Navigation
	{
		public enum Mode
		{
			None = 0,
			Horizontal = 1,
			Vertical = 2,
			Automatic = 3,
			Explicit = 4
		}

		public Mode mode { get; set; }
		public Selectable selectOnUp { get; set; }
		public Selectable selectOnDown { get; set; }
		public Selectable selectOnLeft { get; set; }
		public Selectable selectOnRight { get; set; }

		public static Navigation defaultNavigation
		{
			get { Navigation n = new Navigation(); n.mode = Mode.Automatic; return n; }
		}
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
		public Navigation navigation { get; set; } = Navigation.defaultNavigation;

		public virtual void Select()
		{
			if (EventSystem.current != null)
				EventSystem.current.SetSelectedGameObject(gameObject);
		}
	}
}
