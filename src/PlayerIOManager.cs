using UnityEngine;
using PlayerIOClient;

/// <summary>
/// Keeps the connection to the game server: registers a new player under a free friend code, connects an
/// existing one on start, and holds the live room connection that matches use.
/// </summary>
public class PlayerIOManager : MonoBehaviour {

	public static PlayerIOManager Instance {get; private set;}

	public static Client client;
	public static Connection connection;

	public static event System.Action OnClientConnected;

	public string gameId = "game";
	public bool showDebugLog = true;

	// Friend codes are typed by players, so letters and digits that look alike are left out.
	private const string FRIEND_CODE_CHARS = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
	private const int FRIEND_CODE_LENGTH = 4;
	private const int MAX_REGISTER_TRIES = 20;

	void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	void Start()
	{
		if (Instance == this && LocalPlayer.ExistsPlayerData)
		{
			Connect();
		}
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public static bool IsReady()
	{
		return client != null;
	}

	public void CreatePlayer()
	{
		Register(NewFriendCode(), MAX_REGISTER_TRIES);
	}

	private void Connect()
	{
		if (!LocalPlayer.PlayerIORegistered)
		{
			Register(string.IsNullOrEmpty(LocalPlayer.ID) ? NewFriendCode() : LocalPlayer.ID, MAX_REGISTER_TRIES);
			return;
		}
		if (showDebugLog) Debug.Log("PlayerIOManager.Connect() as " + LocalPlayer.ID);
		PlayerIO.QuickConnect.SimpleConnect(gameId, LocalPlayer.ID, LocalPlayer.Password, ClientConnected, delegate(PlayerIOError error) {
			Debug.LogError("PlayerIOManager: connecting failed: " + error.Message);
		});
	}

	private void Register(string friendCode, int triesLeft)
	{
		if (showDebugLog) Debug.Log("PlayerIOManager.Register(" + friendCode + ")");
		PlayerIO.QuickConnect.SimpleRegister(gameId, friendCode, LocalPlayer.Password, null, delegate(Client newClient) {
			LocalPlayer.ID = friendCode;
			LocalPlayer.PlayerIORegistered = true;
			ClientConnected(newClient);
			if (LumosManager.Instance) LumosManager.Instance.CreatePlayer();
		}, delegate(PlayerIOError error) {
			// A taken code is refused; another one is tried.
			if (triesLeft > 1)
			{
				Register(NewFriendCode(), triesLeft - 1);
			}
			else
			{
				Debug.LogError("PlayerIOManager: registering failed: " + error.Message);
			}
		});
	}

	private void ClientConnected(Client newClient)
	{
		client = newClient;
		if (showDebugLog) Debug.Log("PlayerIOManager: connected as " + client.ConnectUserId);
		if (OnClientConnected != null)
		{
			OnClientConnected();
		}
	}

	private static string NewFriendCode()
	{
		char[] code = new char[FRIEND_CODE_LENGTH];
		for (int i = 0; i < code.Length; i++)
		{
			code[i] = FRIEND_CODE_CHARS[Random.Range(0, FRIEND_CODE_CHARS.Length)];
		}
		return new string(code);
	}

	/// <summary>
	/// A new room connection replaces the old one, which is closed.
	/// </summary>
	public static void RegisterNewConnection(Connection newConnection)
	{
		if (connection != newConnection)
		{
			CloseConnection();
		}
		connection = newConnection;
	}

	public static void CloseConnection()
	{
		if (connection != null)
		{
			if (connection.Connected)
			{
				connection.Disconnect();
			}
			connection = null;
		}
	}
}
