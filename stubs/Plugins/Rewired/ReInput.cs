// Stands in for the Rewired input plug-in (ReInput, Player, the controller helper): a player's
// actions read the stand-in UnityEngine.Input through one fixed action-to-key table; no joystick is
// ever connected.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public static class ReInput
	{
		public static readonly PlayerHelper players = new PlayerHelper();
		public static readonly ControllerHelper controllers = new ControllerHelper();
	}

	public class PlayerHelper
	{
		readonly Dictionary<int, Player> byId = new Dictionary<int, Player>();

		public Player GetPlayer(int playerId)
		{
			if (!byId.TryGetValue(playerId, out Player p)) byId[playerId] = p = new Player(playerId);
			return p;
		}
	}

	public class ControllerHelper
	{
		public int joystickCount { get { return 0; } }
	}

	/// <summary>One player's actions. Every player reads the same keyboard.</summary>
	public class Player
	{
		/// <summary>The action-to-key table: buttons, and axes as (negative, positive) key pairs.</summary>
		static readonly Dictionary<string, KeyCode[]> buttons = new Dictionary<string, KeyCode[]> {
			{ "Jump", new[] { KeyCode.Space } },
			{ "Shoot", new[] { KeyCode.X, KeyCode.LeftControl } },
			{ "UIStart", new[] { KeyCode.Return, KeyCode.KeypadEnter } },
			{ "UICancel", new[] { KeyCode.Escape, KeyCode.Backspace } },
		};
		static readonly Dictionary<string, KeyCode[][]> axes = new Dictionary<string, KeyCode[][]> {
			{ "Walk", new[] { new[] { KeyCode.LeftArrow, KeyCode.A }, new[] { KeyCode.RightArrow, KeyCode.D } } },
			{ "UIHorizontal", new[] { new[] { KeyCode.LeftArrow, KeyCode.A }, new[] { KeyCode.RightArrow, KeyCode.D } } },
			{ "UIVertical", new[] { new[] { KeyCode.DownArrow, KeyCode.S }, new[] { KeyCode.UpArrow, KeyCode.W } } },
		};

		public readonly int id;

		internal Player(int id) { this.id = id; }

		public bool GetButton(string action) { return Any(action, Input.GetKey); }
		public bool GetButtonDown(string action) { return Any(action, Input.GetKeyDown); }
		public bool GetButtonUp(string action) { return Any(action, Input.GetKeyUp); }

		public bool GetAnyButton() { return AnyButton(Input.GetKey); }
		public bool GetAnyButtonDown() { return AnyButton(Input.GetKeyDown); }
		public bool GetAnyButtonUp() { return AnyButton(Input.GetKeyUp); }

		/// <summary>-1, 0 or 1: keys give no analogue values.</summary>
		public float GetAxis(string action) { return GetAxisRaw(action); }

		public float GetAxisRaw(string action)
		{
			if (!axes.TryGetValue(action, out KeyCode[][] pair)) return 0f;
			float value = 0f;
			foreach (KeyCode k in pair[0]) if (Input.GetKey(k)) { value -= 1f; break; }
			foreach (KeyCode k in pair[1]) if (Input.GetKey(k)) { value += 1f; break; }
			return value;
		}

		static bool Any(string action, System.Func<KeyCode, bool> test)
		{
			if (!buttons.TryGetValue(action, out KeyCode[] keys)) return false;
			foreach (KeyCode k in keys) if (test(k)) return true;
			return false;
		}

		static bool AnyButton(System.Func<KeyCode, bool> test)
		{
			foreach (string action in buttons.Keys) if (Any(action, test)) return true;
			return false;
		}
	}
}

namespace Rewired.Integration.UnityUI
{
	/// <summary>Rewired's UI input module; keeps its settings, drives nothing.</summary>
	public class RewiredStandaloneInputModule : UnityEngine.EventSystems.BaseInputModule
	{
		public float inputActionsPerSecond = 10f;
	}
}
