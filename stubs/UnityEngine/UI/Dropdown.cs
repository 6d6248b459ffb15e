// Stand-in for UnityEngine.UI.Dropdown: the chosen value; a change fires onValueChanged.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Dropdown : Selectable
	{
		[Serializable]
		public class DropdownEvent : UnityEvent<int>
		{
		}

		public DropdownEvent onValueChanged { get { return _onValueChanged; } set { _onValueChanged = value; } }
		DropdownEvent _onValueChanged = new DropdownEvent();
		int _value;

		public int value
		{
			get { return _value; }
			set
			{
				// No clamping to the option count here, unlike Unity.
				if (_value == value)
					return;
				_value = value;
				_onValueChanged.Invoke(value);
			}
		}
	}
}
