// Stands in for the engine's UnityEngine.Social: static calls that go to Social.Active. With no platform set
// (or after an engine reset) a tiny built-in platform answers: its user is not authenticated and every call fails.
using System;
using UnityEngine.SocialPlatforms;
using Range = UnityEngine.SocialPlatforms.Range;

namespace UnityEngine
{
	/// <summary>
	/// Routes every static call to Active, so assigning Active switches the platform for all
	/// callers at once. The fallback hands each answer to Engine.Post instead of calling the
	/// callback inline, gives empty arrays for loads, and makes each created leaderboard a separate
	/// fallback instance.
	/// </summary>
	public static class Social
	{
		private static ISocialPlatform active;

		static Social()
		{
			Engine.Resetting += () => active = null;
		}

		public static ISocialPlatform Active
		{
			get { return active ?? NoPlatform.Instance; }
			set { active = value; }
		}

		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Active.ReportProgress(achievementID, progress, callback);
		}

		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			Active.LoadAchievements(callback);
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Active.ReportScore(score, board, callback);
		}

		public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
		{
			Active.LoadUsers(userIDs, callback);
		}

		public static ILeaderboard CreateLeaderboard()
		{
			return Active.CreateLeaderboard();
		}

		public static void ShowLeaderboardUI()
		{
			Active.ShowLeaderboardUI();
		}

		/// <summary>The platform used while none is set: nobody signs in, nothing loads or saves.</summary>
		private class NoPlatform : ISocialPlatform, ILocalUser, ILeaderboard
		{
			public static readonly NoPlatform Instance = new NoPlatform();

			public ILocalUser localUser { get { return this; } }
			public string userName { get { return string.Empty; } }
			public string id { get; set; } = string.Empty;
			public bool authenticated { get { return false; } }
			public Range range { get; set; } = new Range(1, 10);
			public bool loading { get { return false; } }
			public IScore[] scores { get { return null; } }
			public IScore localUserScore { get { return null; } }

			private static void Answer<T>(Action<T> callback, T value)
			{
				if (callback != null) Engine.Post(() => callback(value));
			}

			public void LoadScores(Action<bool> callback) { Answer(callback, false); }
			public void ReportProgress(string achievementID, double progress, Action<bool> callback) { Answer(callback, false); }
			public void ReportScore(long score, string board, Action<bool> callback) { Answer(callback, false); }
			public void LoadAchievements(Action<IAchievement[]> callback) { Answer(callback, new IAchievement[0]); }
			public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { Answer(callback, new IUserProfile[0]); }
			public ILeaderboard CreateLeaderboard() { return new NoPlatform(); }
			public void ShowLeaderboardUI() { Debug.Log("Social.ShowLeaderboardUI(): no social platform"); }
		}
	}
}
