// Stands in for the UTime network-time plug-in (Assets.UTime.UTime): answers at once with this
// machine's own UTC clock.
using System;

namespace Assets.UTime
{
	public static class UTime
	{
		/// <summary>Calls back (success, error, utcTime).</summary>
		public static void GetUtcTimeAsync(Action<bool, string, DateTime> callback)
		{
			callback(true, null, DateTime.UtcNow);
		}
	}
}
