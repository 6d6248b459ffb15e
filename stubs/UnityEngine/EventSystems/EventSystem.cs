// Stand-in for UnityEngine.EventSystems.EventSystem: keeps the current selection; current is the
// first enabled EventSystem. No input is read and no events are sent.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> _enabled = new List<EventSystem>();

		static EventSystem()
		{
			EngineLoop.Resetting += () => _enabled.Clear();
		}

		public static EventSystem current
		{
			get
			{
				_enabled.RemoveAll(e => e == null);
				return _enabled.Count > 0 ? _enabled[0] : null;
			}
			set
			{
				_enabled.Remove(value);
				_enabled.Insert(0, value);
			}
		}

		public GameObject firstSelectedGameObject;
		public bool sendNavigationEvents = true;
		GameObject _selected;

		public GameObject currentSelectedGameObject { get { return _selected; } }

		public void SetSelectedGameObject(GameObject selected)
		{
			_selected = selected;
		}

		void OnEnable()
		{
			if (!_enabled.Contains(this))
				_enabled.Add(this);
		}

		void OnDisable()
		{
			_enabled.Remove(this);
		}
	}
}
