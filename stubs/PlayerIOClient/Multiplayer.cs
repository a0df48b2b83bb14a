// Stand-in for the PlayerIO client SDK and its game server: there is no real network. Rooms live in an
// in-process registry (cleared when the engine resets); every answer and every message reaches its
// connection at the next frame through the engine's main loop.
// Room types: "Tournament" (two players; INDEX to the joiner, NUM_PLAYER_UPDATE to all on join and leave),
// "EventLobby" (EVENT goes to everyone including its sender; NUM_PLAYERS to all on join and leave), any other
// type (PLAYER_JOINED / PLAYER_LEFT with the ConnectUserId; a user is in such a room once: joining it again drops
// the older connection, whose OnDisconnect then fires). Other messages go to the other connections.
using System;
using System.Collections.Generic;

namespace PlayerIOClient
{
    public delegate void MessageReceivedEventHandler(object sender, Message e);
    public delegate void DisconnectEventHandler(object sender, string reason);

    public class Multiplayer
    {
        private readonly Client client;

        internal Multiplayer(Client client) { this.client = client; }

        /// <summary>Joins the room with this id, creating it with this type first if nobody is in it.</summary>
        public void CreateJoinRoom(string roomId, string roomType, bool visible, Dictionary<string, string> roomData, Dictionary<string, string> joinData, Action<Connection> successCallback, Action<PlayerIOError> errorCallback)
        {
            if (string.IsNullOrEmpty(roomType))
            {
                ServerRoom.Fail(errorCallback, "A room type is required");
                return;
            }
            ServerRoom.Join(client.ConnectUserId, roomId, roomType, successCallback, errorCallback);
        }

        /// <summary>Joins a room that exists; an unknown room id is an error.</summary>
        public void JoinRoom(string roomId, Dictionary<string, string> joinData, Action<Connection> successCallback, Action<PlayerIOError> errorCallback)
        {
            ServerRoom.Join(client.ConnectUserId, roomId, null, successCallback, errorCallback);
        }
    }

    /// <summary>One user's membership in one room.</summary>
    public class Connection
    {
        internal ServerRoom room;
        internal readonly string userId;
        internal int slot;

        internal Connection(ServerRoom room, string userId)
        {
            this.room = room;
            this.userId = userId;
        }

        public event MessageReceivedEventHandler OnMessage;

        /// <summary>Raised (at the next frame) when the server drops this connection; not on Disconnect().</summary>
        public event DisconnectEventHandler OnDisconnect;

        public bool Connected => room != null;

        public void Disconnect()
        {
            if (room != null)
            {
                ServerRoom left = room;
                room = null;
                left.Leave(this);
            }
        }

        public void Send(string type, params object[] parameters) => Send(Message.Create(type, parameters));

        public void Send(Message message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }
            if (room == null)
            {
                UnityEngine.Debug.Log("PlayerIO: " + userId + " sent " + message.Type + " on a closed connection; dropped");
                return;
            }
            room.Relay(this, message);
        }

        /// <summary>Hands the message to the handlers at the next frame, if still connected then.</summary>
        internal void Deliver(Message message)
        {
            ServerStore.Post(() =>
            {
                MessageReceivedEventHandler handlers = OnMessage;
                if (room != null && handlers != null)
                {
                    handlers(this, message);
                }
            });
        }

        internal void Drop(string reason)
        {
            ServerRoom left = room;
            room = null;
            left.Leave(this);
            ServerStore.Post(() => OnDisconnect?.Invoke(this, reason));
        }

        public override string ToString() => "Connection(" + userId + (room != null ? " in " + room.id : ", closed") + ")";
    }

    /// <summary>A message: a type and typed values (string, bool, integers, floats, byte[]).</summary>
    public class Message
    {
        private readonly List<object> values = new List<object>();

        private Message(string type)
        {
            Type = type;
        }

        public static Message Create(string type, params object[] parameters)
        {
            if (string.IsNullOrEmpty(type))
            {
                throw new ArgumentException("A message needs a type");
            }
            Message message = new Message(type);
            foreach (object value in parameters ?? new object[0])
            {
                if (!(value == null || value is string || value is bool || value is byte[] || IsNumber(value)))
                {
                    throw new ArgumentException("A message cannot carry a " + value.GetType().Name + " (" + type + ")");
                }
                message.values.Add(value);
            }
            return message;
        }

        public string Type { get; private set; }
        
        public string GetString(int index) => (string)At(index, "string", v => v == null || v is string);
        public int GetInt(int index) => checked(Convert.ToInt32(At(index, "int", v => IsNumber(v) && !(v is float || v is double))));
        public float GetFloat(int index) => Convert.ToSingle(At(index, "float", IsNumber));
        public bool GetBoolean(int index) => (bool)At(index, "bool", v => v is bool);

        public override string ToString()
        {
            List<string> shown = values.ConvertAll(v => v == null ? "null" : v is string ? "\"" + v + "\"" : v.ToString());
            return "Message " + Type + "(" + string.Join(", ", shown) + ")";
        }

        internal static bool IsNumber(object v) => v is int || v is uint || v is long || v is ulong || v is float || v is double;

        private object At(int index, string typeName, Predicate<object> fits)
        {
            if (index < 0 || index >= values.Count)
            {
                throw new ArgumentOutOfRangeException("index", "The message " + Type + " has " + values.Count + " values, not one at " + index);
            }
            if (!fits(values[index]))
            {
                throw new InvalidCastException("Value " + index + " of the message " + Type + " is a " + values[index].GetType().Name + ", not a " + typeName);
            }
            return values[index];
        }
    }

    /// <summary>The server side of a room: its connections and what it tells them.</summary>
    internal class ServerRoom
    {
        private const string TOURNAMENT = "Tournament";
        private const string EVENT_LOBBY = "EventLobby";
        private static readonly Dictionary<string, ServerRoom> rooms = new Dictionary<string, ServerRoom>();

        internal readonly string id;
        private readonly string type;
        private readonly List<Connection> members = new List<Connection>();

        static ServerRoom()
        {
            UnityEngine.Engine.Resetting += Reset;
        }

        private ServerRoom(string id, string type)
        {
            this.id = id;
            this.type = type;
        }

        internal static void Fail(Action<PlayerIOError> errorCallback, string text)
        {
            ServerStore.Run<Connection>(() => { throw new PlayerIOError(text); }, null, errorCallback);
        }

        /// <summary>Joins now; the answer and then the room's greetings arrive at the next frame, in that order.</summary>
        internal static void Join(string userId, string roomId, string createType, Action<Connection> successCallback, Action<PlayerIOError> errorCallback)
        {
            ServerRoom room;
            if (string.IsNullOrEmpty(roomId))
            {
                Fail(errorCallback, "A room id is required");
                return;
            }
            if (!rooms.TryGetValue(roomId, out room))
            {
                if (createType == null)
                {
                    Fail(errorCallback, "Unknown room '" + roomId + "'");
                    return;
                }
                room = new ServerRoom(roomId, createType);
                rooms[roomId] = room;
            }
            if (room.type == TOURNAMENT && room.members.Count >= 2)
            {
                Fail(errorCallback, "The room '" + roomId + "' is full");
                return;
            }
            Connection connection = new Connection(room, userId);
            if (successCallback != null)
            {
                ServerStore.Post(() => successCallback(connection));
            }
            room.Add(connection);
        }

        internal void Relay(Connection sender, Message message)
        {
            bool echo = type == EVENT_LOBBY && message.Type == "EVENT";
            foreach (Connection member in members)
            {
                if (echo || member != sender)
                {
                    member.Deliver(message);
                }
            }
        }

        internal void Leave(Connection connection)
        {
            members.Remove(connection);
            UnityEngine.Debug.Log("PlayerIO: " + connection.userId + " left room '" + id + "', " + members.Count + " in it");
            ServerRoom current;
            if (members.Count == 0 && rooms.TryGetValue(id, out current) && current == this)
            {
                rooms.Remove(id);
            }
            SendAll(CountType != null ? Message.Create(CountType, members.Count) : Message.Create("PLAYER_LEFT", connection.userId));
        }

        /// <summary>The message that tells the members how many they are, or null for rooms that name who comes and goes.</summary>
        private string CountType => type == TOURNAMENT ? "NUM_PLAYER_UPDATE" : type == EVENT_LOBBY ? "NUM_PLAYERS" : null;

        private void Add(Connection connection)
        {
            UnityEngine.Debug.Log("PlayerIO: " + connection.userId + " joined room '" + id + "' (" + type + "), " + (members.Count + 1) + " in it");
            if (type == TOURNAMENT)
            {
                // The joiner takes the lowest free index; the second one also learns player 0's id.
                Connection first = members.Find(m => m.slot == 0);
                connection.slot = first == null ? 0 : 1;
                connection.Deliver(first == null ? Message.Create("INDEX", 0) : Message.Create("INDEX", 1, first.userId));
            }
            else if (CountType == null)
            {
                Connection older = members.Find(m => m.userId == connection.userId);
                if (older != null)
                {
                    older.Drop("Joined again from another connection");
                }
                // Everyone already here hears of the joiner.
                foreach (Connection member in members)
                {
                    member.Deliver(Message.Create("PLAYER_JOINED", connection.userId));
                }
            }
            members.Add(connection);
            if (CountType != null)
            {
                SendAll(Message.Create(CountType, members.Count));
            }
        }

        private void SendAll(Message message)
        {
            foreach (Connection member in members)
            {
                member.Deliver(message);
            }
        }

        private static void Reset()
        {
            foreach (ServerRoom room in rooms.Values)
            {
                foreach (Connection member in room.members)
                {
                    member.room = null;
                }
            }
            rooms.Clear();
        }
    }
}
