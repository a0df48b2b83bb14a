/*
 * A window that shows the latest lobby events across its lines and the current player count,
 * subscribing to EventLobby's updates in Start and unsubscribing in OnDestroy. If no lobby
 * connection exists at Start, it shows a count of 1, connects, and posts a join message once the
 * connection is made. Each Show refreshes the match list, the lines and the count.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventLobbyWindow : Window
{
	public TextMesh[] lines;
	public bool showDebugLog = true;
	public TextMesh numConnectedPlayers;
	public int connectionTries = 10;
	public string noText = string.Empty;

	public Button playButton;

	public MatchMaker matchMaker;

	private void Start()
	{
		EventLobby.OnReceiveEvent += UpdateLines;
		EventLobby.OnNumPlayersUpdate += UpdateNumPlayers;
		if (!EventLobby.IsConnected())
		{
			if(showDebugLog)
				Debug.Log("EventLobbyWindow: Connect EventLobby");
			UpdateNumPlayers(1);
			// Removed when the window goes, so each connect posts one join message.
			EventLobby.OnConnected += PostJoin;
			EventLobby.Connect(PlayerIOManager.client, showDebugLog, connectionTries);
		}
	}

	private void OnDestroy()
	{
		EventLobby.OnReceiveEvent -= UpdateLines;
		EventLobby.OnNumPlayersUpdate -= UpdateNumPlayers;
		EventLobby.OnConnected -= PostJoin;
	}

	void PostJoin()
	{
		EventLobby.PostEvent(LocalPlayer.Name + " has joined");
	}

	public override void Show()
	{
		base.Show();
		matchMaker.RefreshMatchList();
		UpdateLines();
		UpdateNumPlayers(EventLobby.NumConnectedPlayers());
	}

	void UpdateLines(string s)
	{
		UpdateLines();
	}

	void UpdateNumPlayers(int num)
	{
		numConnectedPlayers.text = num.ToString();
	}

	void UpdateLines()
	{
		int i = 0;
		for (LinkedList<string>.Enumerator e = EventLobby.Events.GetEnumerator(); i < lines.Length && e.MoveNext(); i++)
		{
			lines[i].text = e.Current;
		}
		for (; i < lines.Length; i++)
		{
			lines[i].text = noText;
		}
	}
}
