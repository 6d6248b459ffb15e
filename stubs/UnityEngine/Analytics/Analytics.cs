// Stand-in for the engine's analytics service (UnityEngine.Analytics.Analytics): nothing is sent
// anywhere; the custom events are only kept in memory, in order, so a test can read them. A restart
// (EngineLoop.Reset) drops them.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok
	}

	public static class Analytics
	{
		/// <summary>Stand-in only: every event received since the start, oldest first.</summary>
		public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Events = new List<KeyValuePair<string, IDictionary<string, object>>>();

		static Analytics()
		{
			EngineLoop.Resetting += () => Events.Clear();
		}

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
			return AnalyticsResult.Ok;
		}
	}
}
