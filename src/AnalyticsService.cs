/*
 * Static shortcut that returns AnalyticsManager.Instance to callers of this class.
 */
using UnityEngine;

public class AnalyticsService {

	public static AnalyticsManager Manager
	{
		get { return AnalyticsManager.Instance; }
	}
}
