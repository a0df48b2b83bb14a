// Stands in for the Lumos sign-in and social service client: Lumos (ready state, OnReady, LogError) and the
// service's storage. The "server" is one JSON file, lumos.json, in the PlayerIO stand-in's server folder
// (ServerStore: GAME_SERVER_DIR, locked the same way), read again on every call so it lasts across runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using PlayerIOClient;
using UnityEngine;

public static class Lumos
{
	private static Action onReady;
	private static bool isReady;
	private static bool touched;
	private static int generation;
	internal static LumosUser localUser;

	static Lumos()
	{
		Engine.Resetting += () =>
		{
			generation++;
			isReady = false;
			touched = false;
			onReady = null;
			localUser = null;
		};
	}

	/// <summary>Raised once, on the first frame after anything touched Lumos.</summary>
	public static event Action OnReady
	{
		add { Touch(); onReady += value; }
		remove { onReady -= value; }
	}

	public static bool ready
	{
		get { Touch(); return isReady; }
	}

	public static void LogError(string message)
	{
		Touch();
		Debug.LogError("Lumos: " + message);
	}

	/// <summary>The service is reached on the next frame after its first use.</summary>
	internal static void Touch()
	{
		if (touched) return;
		touched = true;
		Later(() =>
		{
			isReady = true;
			if (onReady != null) onReady();
		});
	}

	/// <summary>Runs a service answer at the start of the next frame, unless the engine was reset meanwhile.</summary>
	internal static void Later(Action answer)
	{
		int asked = generation;
		Engine.Post(() =>
		{
			if (asked == generation) answer();
		});
	}

	internal static void Answer<T>(Action<T> callback, Func<T> work)
	{
		Later(() =>
		{
			T result = work();
			if (callback != null) callback(result);
		});
	}

	private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
	{
		IncludeFields = true,
		WriteIndented = true,
		NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
	};

	/// <summary>Reads the store, runs work on it and writes it back when work changed it; the server folder is locked meanwhile.</summary>
	internal static T Store<T>(bool change, Func<LumosData, T> work)
	{
		return ServerStore.Locked(() =>
		{
			string path = Path.Combine(ServerStore.Folder, "lumos.json");
			string text = File.Exists(path) ? File.ReadAllText(path) : "";
			LumosData data = text.Length == 0 ? new LumosData() : JsonSerializer.Deserialize<LumosData>(text, Options);
			T result = work(data);
			if (change) File.WriteAllText(path, JsonSerializer.Serialize(data, Options));
			return result;
		});
	}
}

internal class LumosData
{
	public Dictionary<string, LumosAccount> users = new Dictionary<string, LumosAccount>();
	/// <summary>Leaderboard id -> user id -> last reported score.</summary>
	public Dictionary<string, Dictionary<string, long>> boards = new Dictionary<string, Dictionary<string, long>>();

	/// <summary>The account with this id and password, or null.</summary>
	public LumosAccount SignIn(string id, string password)
	{
		LumosAccount account;
		return id != null && users.TryGetValue(id, out account) && account.password == password ? account : null;
	}
}

internal class LumosAccount
{
	public string password;
	public string name;
	/// <summary>Achievement id -> percent completed.</summary>
	public Dictionary<string, double> achievements = new Dictionary<string, double>();
}
