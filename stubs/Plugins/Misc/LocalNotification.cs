// Stands in for the LocalNotification plug-in: a plain state holder of the notifications scheduled;
// nothing is shown.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
	public enum NotificationExecuteMode { Inexact, Exact, ExactAndAllowWhileIdle }

	public class Notification
	{
		public long delaySeconds;
		public string title, message;
	}

	/// <summary>Stand-in: the scheduled notifications by id.</summary>
	public static readonly Dictionary<int, Notification> Scheduled = new Dictionary<int, Notification>();

	public static void SendNotification(int id, long delaySeconds, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon, NotificationExecuteMode executeMode)
	{
		Scheduled[id] = new Notification { delaySeconds = delaySeconds, title = title, message = message };
	}

	public static void CancelNotification(int id) { Scheduled.Remove(id); }
}
