// Stand-in for UnityEngine.UI.Button: onClick is a working UnityEvent; nothing presses it but the
// code or a test.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick { get { return _onClick; } set { _onClick = value; } }
		ButtonClickedEvent _onClick = new ButtonClickedEvent();
	}
}
