// Stands in for the Lumos social platform (LumosSocial), its user (LumosUser) and its leaderboards and scores.
// Every call answers through Engine.Post on the next frame; the data lives in Lumos's store (see Lumos.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Range = UnityEngine.SocialPlatforms.Range;

public class LumosSocial : ISocialPlatform
{
	private static readonly LumosUser nobody = new LumosUser(string.Empty, null);

	public LumosSocial()
	{
		Lumos.Touch();
	}

	/// <summary>The user that last registered or authenticated, or an unauthenticated one.</summary>
	public ILocalUser localUser { get { return Lumos.localUser ?? nobody; } }

	/// <summary>Registers a new account (fails for an empty or taken id) and signs the user in.</summary>
	public static void RegisterUser(LumosUser user, Action<bool> callback)
	{
		Lumos.Touch();
		Lumos.Answer(callback, () =>
		{
			bool made = Lumos.Store(true, data =>
			{
				if (string.IsNullOrEmpty(user.id) || data.users.ContainsKey(user.id)) return false;
				data.users[user.id] = new LumosAccount { password = user.password };
				return true;
			});
			if (made) user.SignedIn(null);
			return made;
		});
	}

	private static string SignedInID()
	{
		return Lumos.localUser != null && Lumos.localUser.authenticated ? Lumos.localUser.id : null;
	}

	public void ReportProgress(string achievementID, double progress, Action<bool> callback)
	{
		string user = SignedInID();
		Lumos.Answer(callback, () => user != null && achievementID != null && Lumos.Store(true, data =>
		{
			LumosAccount account;
			if (!data.users.TryGetValue(user, out account)) return false;
			account.achievements[achievementID] = progress;
			return true;
		}));
	}

	public void LoadAchievements(Action<IAchievement[]> callback)
	{
		string user = SignedInID();
		Lumos.Answer(callback, () => Lumos.Store(false, data =>
		{
			LumosAccount account;
			if (user == null || !data.users.TryGetValue(user, out account)) return new IAchievement[0];
			return account.achievements.Select(a => (IAchievement)new LumosAchievement { id = a.Key, percentCompleted = a.Value }).ToArray();
		}));
	}

	/// <summary>Keeps the reported value as the user's score on that board.</summary>
	public void ReportScore(long score, string board, Action<bool> callback)
	{
		string user = SignedInID();
		Lumos.Answer(callback, () => user != null && board != null && Lumos.Store(true, data =>
		{
			Dictionary<string, long> scores;
			if (!data.boards.TryGetValue(board, out scores)) data.boards[board] = scores = new Dictionary<string, long>();
			scores[user] = score;
			return true;
		}));
	}

	/// <summary>Profiles of the known ids, in the order asked; unknown ids are left out.</summary>
	public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
	{
		Lumos.Answer(callback, () => Lumos.Store(false, data => (userIDs ?? new string[0])
			.Where(id => id != null && data.users.ContainsKey(id))
			.Select(id => (IUserProfile)new LumosUser(id, null) { userName = data.users[id].name ?? id })
			.ToArray()));
	}

	public ILeaderboard CreateLeaderboard()
	{
		return new LumosLeaderboard();
	}

	/// <summary>The service's own leaderboard screen, written to the log: every board, best first, with names.</summary>
	public void ShowLeaderboardUI()
	{
		Lumos.Store(false, data =>
		{
			foreach (KeyValuePair<string, Dictionary<string, long>> board in data.boards)
			{
				Debug.Log("Lumos leaderboard '" + board.Key + "':");
				foreach (LumosScore s in Ranked(board.Value))
					Debug.Log(s.rank + ". " + (data.users.TryGetValue(s.userID, out var u) && u.name != null ? u.name : s.userID) + " " + s.value);
			}
			return true;
		});
	}

	/// <summary>A board's scores, best first, ranked from 1 (equal scores by user id).</summary>
	private static LumosScore[] Ranked(Dictionary<string, long> board)
	{
		return (board ?? new Dictionary<string, long>())
			.OrderByDescending(s => s.Value).ThenBy(s => s.Key, StringComparer.Ordinal)
			.Select((s, i) => new LumosScore { userID = s.Key, value = s.Value, rank = i + 1 }).ToArray();
	}

	private class LumosAchievement : IAchievement
	{
		public string id { get; set; }
		public double percentCompleted { get; set; }
	}

	private class LumosScore : IScore
	{
		public string userID { get; set; }
		public long value { get; set; }
		public int rank { get; set; }
	}

	private class LumosLeaderboard : ILeaderboard
	{
		public string id { get; set; }
		public Range range { get; set; } = new Range(1, 10);
		public bool loading { get; private set; }
		/// <summary>The ranks in range, best first; null when there are none.</summary>
		public IScore[] scores { get; private set; }
		public IScore localUserScore { get; private set; }

		public void LoadScores(Action<bool> callback)
		{
			loading = true;
			string user = SignedInID();
			Lumos.Answer(callback, () =>
			{
				loading = false;
				if (string.IsNullOrEmpty(id)) return false;
				Dictionary<string, long> board;
				// A store that cannot be read is a service that does not answer: the load fails.
				try { board = Lumos.Store(false, data => data.boards.TryGetValue(id, out var b) ? b : null); }
				catch (JsonException) { return false; }
				LumosScore[] all = Ranked(board);
				IScore[] shown = all.Skip(Math.Max(range.from, 1) - 1).Take(Math.Max(range.count, 0)).ToArray();
				scores = shown.Length == 0 ? null : shown;
				localUserScore = all.FirstOrDefault(s => s.userID == user);
				return true;
			});
		}
	}
}

public class LumosUser : ILocalUser
{
	internal readonly string password;

	public LumosUser(string id, string password)
	{
		Lumos.Touch();
		this.id = id;
		this.password = password;
		userName = id;
	}

	public string id { get; private set; }
	/// <summary>The name given with UpdateInfo; the id until then.</summary>
	public string userName { get; internal set; }
	public bool authenticated { get; private set; }

	/// <summary>Signs in with the id and password; a wrong password or an unknown id fails.</summary>
	public void Authenticate(Action<bool> callback)
	{
		Lumos.Answer(callback, () =>
		{
			string name = null;
			bool known = Lumos.Store(false, data =>
			{
				LumosAccount account = data.SignIn(id, password);
				if (account != null) name = account.name;
				return account != null;
			});
			if (known) SignedIn(name);
			return known;
		});
	}

	internal void SignedIn(string name)
	{
		if (Lumos.localUser != null && Lumos.localUser != this) Lumos.localUser.authenticated = false;
		authenticated = true;
		userName = name ?? id;
		Lumos.localUser = this;
	}

	/// <summary>Stores the display name of this (registered) account; the five other fields the game leaves null are ignored.</summary>
	public void UpdateInfo(string name, object other1, object other2, object other3, object other4, object other5)
	{
		bool stored = Lumos.Store(true, data =>
		{
			LumosAccount account = data.SignIn(id, password);
			if (account != null) account.name = name;
			return account != null;
		});
		if (stored) userName = name ?? id;
		else Lumos.LogError("UpdateInfo: user '" + id + "' is not registered");
	}
}
