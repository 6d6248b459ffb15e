// Stands in for Unity Ads (UnityEngine.Advertisements): an ad service, not rebuilt. No placement is
// ever ready unless a test's own call (Advertisement.MakeReady) makes it ready; showing it then hands
// the result that call chose to the ShowOptions callback, on the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed, Skipped, Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		static readonly Dictionary<string, ShowResult> ready = new Dictionary<string, ShowResult>();
		static readonly List<Action> pending = new List<Action>();

		static Advertisement()
		{
			EngineLoop.FrameUpdate += Deliver;
			EngineLoop.Resetting += () => { pending.Clear(); ready.Clear(); isInitialized = false; };
		}

		public static bool isSupported { get { return true; } }
		public static bool isInitialized { get; private set; }

		public static void Initialize(string gameId, bool testMode) { isInitialized = true; }

		public static bool IsReady(string placementId) { return placementId != null && ready.ContainsKey(placementId); }

		/// <summary>A placement that is not ready reports Failed.</summary>
		public static void Show(string placementId, ShowOptions options)
		{
			ShowResult result = ShowResult.Failed;
			if (IsReady(placementId)) {
				result = ready[placementId];
				ready.Remove(placementId);
			}
			Action<ShowResult> callback = options?.resultCallback;
			if (callback != null) pending.Add(() => callback(result));
		}

		/// <summary>Stand-in: makes the placement ready; showing it reports result.</summary>
		public static void MakeReady(string placementId, ShowResult result) { ready[placementId] = result; }

		static void Deliver()
		{
			Action[] due = pending.ToArray();
			pending.Clear();
			foreach (Action a in due) a();
		}
	}
}
