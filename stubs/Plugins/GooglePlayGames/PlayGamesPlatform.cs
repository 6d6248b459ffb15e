// Stands in for Google Play Games (GooglePlayGames.PlayGamesPlatform, Achievement and
// BasicApi.PlayGamesClientConfiguration): sign-in, not rebuilt. Authentication answers false unless a
// test's own call (UnityEngine.Social.SignInNext) lets the next one succeed; achievement steps are
// kept in memory.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	public struct PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
		}
	}
}

namespace GooglePlayGames
{
	using GooglePlayGames.BasicApi;

	/// <summary>An achievement as the service keeps it.</summary>
	public class Achievement
	{
		public string Id { get; set; }
		public int CurrentSteps { get; set; }
	}

	public class PlayGamesPlatform : ISocialPlatform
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

		class Progress : IAchievement
		{
			public string id { get; set; }
			public double percentCompleted { get; set; }
			public bool completed { get { return percentCompleted >= 100.0; } }
		}

		static PlayGamesPlatform instance;

		readonly User user = new User();
		readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();
		readonly Dictionary<string, double> percent = new Dictionary<string, double>();

		static PlayGamesPlatform()
		{
			EngineLoop.Resetting += () => { if (instance != null) instance.user.authenticated = false; };
		}

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

		public static void InitializeInstance(PlayGamesClientConfiguration configuration) { Instance.configuration = configuration; }

		/// <summary>Makes this the platform behind UnityEngine.Social.</summary>
		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		PlayGamesClientConfiguration configuration;

		public ILocalUser localUser { get { return user; } }

		public void SignOut() { user.authenticated = false; }

		/// <summary>The kept achievement; one never touched has 0 steps.</summary>
		public Achievement GetAchievement(string achievementId)
		{
			if (!achievements.TryGetValue(achievementId, out Achievement a)) achievements[achievementId] = a = new Achievement { Id = achievementId };
			return a;
		}

		/// <summary>Adds steps; fails when nobody is signed in.</summary>
		public void IncrementAchievement(string achievementId, int steps, Action<bool> callback)
		{
			if (user.authenticated) GetAchievement(achievementId).CurrentSteps += steps;
			callback?.Invoke(user.authenticated);
		}

		/// <summary>Keeps the highest percentage reported; fails when nobody is signed in.</summary>
		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (user.authenticated) {
				percent.TryGetValue(achievementID, out double old);
				percent[achievementID] = Math.Max(old, progress);
			}
			callback?.Invoke(user.authenticated);
		}

		/// <summary>The achievements with reported progress, or none when nobody is signed in.</summary>
		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			List<IAchievement> list = new List<IAchievement>();
			if (user.authenticated) {
				foreach (KeyValuePair<string, double> p in percent) list.Add(new Progress { id = p.Key, percentCompleted = p.Value });
			}
			callback?.Invoke(list.ToArray());
		}

		public void ShowAchievementsUI() { }
	}
}
