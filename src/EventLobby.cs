/*
 * Keeps one static link to a shared Player.IO room of type EventLobby, created or joined under a
 * fixed name, and mirrors its broadcast text events and player count locally. Connect clears the
 * event list and starts the join without waiting. OnJoin stores the connection and hooks
 * HandleMessage, while OnFailedJoin retries until the try counter runs out. HandleMessage keeps
 * events newest first in Events, capped at MAX_EVENTS, and raises OnReceiveEvent or
 * OnNumPlayersUpdate. PostEvent sends text back to the room only while IsConnected holds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PlayerIOClient;

public class EventLobby
{
	private const string MSG_TYPE_EVENT = "EVENT";
	private const string MSG_TYPE_NUM_PLAYERS = "NUM_PLAYERS";
	private const string ROOM_TYPE_EVENTLOBBY = "EventLobby";
	// fixed room name => only ever one room of this type gets created
	private const string ROOM_NAME_EVENTLOBBY = "$service-room$";
	private const int MAX_EVENTS = 10;


	public static event Action<string> OnReceiveEvent;
	public static event System.Action OnConnected;
	public static event Action<int> OnNumPlayersUpdate;

	private void OnApplicationQuit()
	{
		if (IsConnected())
		{
			connection.Disconnect();
		}
	}

	private static void OnJoin(PlayerIOClient.Connection con)
	{
		if (showDebugLog)
		{
			Debug.Log("EventLobby connected");
		}
		// A second successful join replaces the stored connection, and the older one is
		// disconnected before it is overwritten.
		if (IsConnected())
		{
			Debug.LogError("EventLobby connected while another connection is still active. Disconnecting and overwriting the old connection...");
			connection.Disconnect();
		}
		connection = con;
		// Messages only reach HandleMessage through this subscription, so events and player counts
		// arrive only after a successful join.
		con.OnMessage += HandleMessage;
		if (OnConnected != null)
		{
			OnConnected();
		}
	}

	private static void HandleMessage(object sender, PlayerIOClient.Message m)
	{
		if (showDebugLog)
		{
			Debug.Log("EventLobby received message: " + m);
		}
		switch (m.Type)
		{
		case MSG_TYPE_EVENT:
			// Newest events go to the front: when an 11th arrives, the loop below drops the
			// oldest, which is the last entry.
			Events.AddFirst(m.GetString(0));
			while (Events.Count > MAX_EVENTS)
			{
				Events.RemoveLast();
			}
			if (OnReceiveEvent != null)
			{
				OnReceiveEvent(m.GetString(0));
			}
			break;
		case MSG_TYPE_NUM_PLAYERS:
			numPlayersConnected = m.GetInt(0);
			if (OnNumPlayersUpdate != null)
			{
				OnNumPlayersUpdate(m.GetInt(0));
			}
			break;
		default:
			Debug.LogWarning("EventLobby received unknown message!");
			break;
		}
	}

	private static void OnFailedJoin(PlayerIOError error)
	{
		// Each failure costs one try. With connectionTries 3, failures leave 2 and 1 (retry), then
		// 0 (give up), so three attempts in total; with 0 or 1 only the first attempt is made.
		connectionTries--;
		Debug.LogError(error);
		if (connectionTries > 0)
		{
			PlayerIOManager.client.Multiplayer.CreateJoinRoom(ROOM_NAME_EVENTLOBBY,
		                                                      ROOM_TYPE_EVENTLOBBY,
		                                                      true,
		                                                      null,
		                                                      null,
		                                                      OnJoin,
		                                                      OnFailedJoin);
		}
		else
		{
			Debug.LogError("EventLobby reached try join limit");
		}
	}

	// ==== PUBLIC STATICS ====

	public static LinkedList<string> Events
	{
		// Newest first, at most MAX_EVENTS entries; replaced by a new empty list on every Connect.
		get{ return events; }
		private set{ events = value; }
	}

	public static void Connect(PlayerIOClient.Client client,
	                           bool showDebugLog,
	                           int connectionTries)
	{
		if (IsConnected())
		{
			Debug.LogWarning("EventLobby started connecting while still connected, this will override the old connection");
		}
		EventLobby.connectionTries = connectionTries;
		EventLobby.showDebugLog = showDebugLog;
		EventLobby.Events = new LinkedList<string>();
		// The fixed room name puts every client in the same room; true is the visible flag, and
		// the two nulls mean no room or join data.
		client.Multiplayer.CreateJoinRoom(ROOM_NAME_EVENTLOBBY,
		                                  ROOM_TYPE_EVENTLOBBY,
		                                  true,
		                                  null,
		                                  null,
		                                  OnJoin,
		                                  OnFailedJoin);
	}

	public static void PostEvent(string message)
	{
		// Without a connection the message is logged and dropped, not queued.
		if (!IsConnected())
		{
			Debug.LogError("EventLobby can't post events while not connected, call Connect() first. Event \"" + message + "\" will not be posted.");
		}
		else
		{
			connection.Send(MSG_TYPE_EVENT, message);
		}
	}

	public static bool IsConnected()
	{
		// Both checks are needed: connection is null until the first join, and it keeps its object
		// after the link drops.
		return (connection != null && connection.Connected);
	}

	public static int NumConnectedPlayers()
	{
		return numPlayersConnected;
	}

	private static PlayerIOClient.Connection connection;
	private static int connectionTries;
	private static bool showDebugLog;
	private static int numPlayersConnected = 0;
	private static LinkedList<string> events = new LinkedList<string>();
}
