// Stands in for UnityEngine.Social and UnityEngine.SocialPlatforms (ISocialPlatform, ILocalUser,
// IAchievement, the Local platform) and UnityEngine.SocialPlatforms.GameCenter: sign-in, not rebuilt.
// Authentication answers false unless a test's own call (Social.SignInNext) lets the next one
// succeed; achievement progress is kept in memory.
using System;
using System.Collections.Generic;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void LoadAchievements(Action<IAchievement[]> callback);
		void ShowAchievementsUI();
	}

	/// <summary>The platform Social uses until another is made active: progress kept in memory.</summary>
	public class Local : ISocialPlatform
	{
		class User : ILocalUser
		{
			public bool authenticated { get; set; }

			public void Authenticate(Action<bool> callback)
			{
				authenticated = Social.AnswerSignIn();
				callback?.Invoke(authenticated);
			}
		}

		class Achievement : IAchievement
		{
			public string id { get; set; }
			public double percentCompleted { get; set; }
			public bool completed { get { return percentCompleted >= 100.0; } }
		}

		readonly User user = new User();
		readonly Dictionary<string, double> progress = new Dictionary<string, double>();

		public ILocalUser localUser { get { return user; } }

		/// <summary>Keeps the highest progress reported; fails when nobody is signed in.</summary>
		public void ReportProgress(string achievementID, double value, Action<bool> callback)
		{
			if (user.authenticated) {
				progress.TryGetValue(achievementID, out double old);
				progress[achievementID] = Math.Max(old, value);
			}
			callback?.Invoke(user.authenticated);
		}

		/// <summary>The achievements with progress, or none when nobody is signed in.</summary>
		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			List<IAchievement> list = new List<IAchievement>();
			if (user.authenticated) {
				foreach (KeyValuePair<string, double> p in progress) list.Add(new Achievement { id = p.Key, percentCompleted = p.Value });
			}
			callback?.Invoke(list.ToArray());
		}

		public void ShowAchievementsUI() { }

		internal void SignOut() { user.authenticated = false; }
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public class GameCenterPlatform
	{
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		static readonly Local local = new Local();
		static ISocialPlatform active;
		static bool signInNext;

		static Social()
		{
			EngineLoop.Resetting += () => { local.SignOut(); active = null; };
		}

		public static ISocialPlatform Active { get { return active ?? local; } set { active = value; } }

		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }

		public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }

		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }

		/// <summary>Stand-in: the next authentication, on any platform, succeeds.</summary>
		public static void SignInNext() { signInNext = true; }

		/// <summary>Stand-in for the platforms: answers one authentication, true only after SignInNext.</summary>
		public static bool AnswerSignIn()
		{
			bool answer = signInNext;
			signInNext = false;
			return answer;
		}
	}
}
