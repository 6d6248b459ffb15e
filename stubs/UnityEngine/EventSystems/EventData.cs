// Stand-in for UnityEngine.EventSystems event data: BaseEventData and PointerEventData.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		readonly EventSystem _eventSystem;

		public BaseEventData(EventSystem eventSystem) { _eventSystem = eventSystem; }

		public GameObject selectedObject
		{
			// A missing event system gives null and ignores sets; Unity throws.
			get { return _eventSystem != null ? _eventSystem.currentSelectedGameObject : null; }
			set { if (_eventSystem != null) _eventSystem.SetSelectedGameObject(value); }
		}
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public Vector2 position { get; set; }
	}
}
