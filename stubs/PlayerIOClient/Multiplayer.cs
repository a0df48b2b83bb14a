// Stand-in for the PlayerIO client SDK and its game server: there is no real network. Rooms live in the
// folder named by GAME_SERVER_DIR, so that every process (two copies of the game) meets in them; every answer
// and every message reaches its connection at a frame through the engine's main loop.
// Room types: "Tournament" (two players; INDEX to the joiner, NUM_PLAYER_UPDATE to all on join and leave),
// "EventLobby" (EVENT goes to everyone including its sender; NUM_PLAYERS to all on join and leave), any other
// type (PLAYER_JOINED / PLAYER_LEFT with the ConnectUserId; a user is in such a room once: joining it again drops
// the older connection, whose OnDisconnect then fires). Other messages go to the other connections.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;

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
        internal readonly string id = Guid.NewGuid().ToString("N");
        internal string room;
        internal readonly string userId;
        // Whether the join's answer has reached the caller; the room's messages wait for it.
        internal bool answered;

        internal Connection(string room, string userId)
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
                room = null;
                ServerRoom.Leave(this);
            }
        }

        public void Send(string type, params object[] parameters) => Send(Message.Create(type, parameters));

        public void Send(Message message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }
            if (room == null || !ServerRoom.Relay(this, message))
            {
                UnityEngine.Debug.Log("PlayerIO: " + userId + " sent " + message.Type + " on a closed connection; dropped");
            }
        }

        /// <summary>Hands a message that arrived to the handlers, if still connected.</summary>
        internal void Deliver(Message message)
        {
            MessageReceivedEventHandler handlers = OnMessage;
            if (room != null && handlers != null)
            {
                handlers(this, message);
            }
        }

        /// <summary>The server dropped this connection: closed now, OnDisconnect at the next frame.</summary>
        internal void Drop(string reason)
        {
            room = null;
            ServerRoom.Forget(this);
            ServerStore.Post(() => OnDisconnect?.Invoke(this, reason));
        }

        public override string ToString() => "Connection(" + userId + (room != null ? " in " + room : ", closed") + ")";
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

        /// <summary>The message as a row of the server folder: each value written with its type's name.</summary>
        internal Dictionary<string, object> ToRow(string to)
        {
            Dictionary<string, object> row = new Dictionary<string, object> { { "to", to }, { "type", Type } };
            for (int i = 0; i < values.Count; i++)
            {
                object v = values[i];
                row[i.ToString()] = v == null ? null : v.GetType().Name + ":" + (v is byte[] bytes ? Convert.ToBase64String(bytes) : Convert.ToString(v, CultureInfo.InvariantCulture));
            }
            return row;
        }

        internal static Message FromRow(Dictionary<string, object> row)
        {
            Message message = new Message((string)row["type"]);
            for (int i = 0; row.ContainsKey(i.ToString()); i++)
            {
                string v = (string)row[i.ToString()];
                string name = v?.Substring(0, v.IndexOf(':')), text = v?.Substring(v.IndexOf(':') + 1);
                message.values.Add(v == null ? null : name == "Byte[]" ? Convert.FromBase64String(text) : Convert.ChangeType(text, System.Type.GetType("System." + name), CultureInfo.InvariantCulture));
            }
            return message;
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

    /// <summary>
    /// The server side of the rooms, kept in the server folder so that every process meets in them: "rooms/members.json"
    /// holds a row per connection (its room, the room's type, the user, the slot, the process), "rooms/PID.json" the
    /// messages on their way to the connections of process PID, which it reads at each frame while it has any. A
    /// member whose process is gone, or whose own process no longer has its connection, is dropped (it left) the next
    /// time the rooms are read; a process that ends leaves its rooms.
    /// </summary>
    internal static class ServerRoom
    {
        private const string TOURNAMENT = "Tournament";
        private const string EVENT_LOBBY = "EventLobby";
        private static readonly string MEMBERS = Path.Combine("rooms", "members.json");
        private static readonly int process = Environment.ProcessId;
        // This process's open connections by id.
        private static readonly Dictionary<string, Connection> open = new Dictionary<string, Connection>();
        private static bool polling;

        static ServerRoom()
        {
            UnityEngine.Engine.Resetting += Reset;
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => LeaveAll();
        }

        internal static void Fail(Action<PlayerIOError> errorCallback, string text)
        {
            ServerStore.Run<Connection>(() => { throw new PlayerIOError(text); }, null, errorCallback);
        }

        /// <summary>Joins now; the answer and then the room's greetings arrive at the next frame, in that order.</summary>
        internal static void Join(string userId, string roomId, string createType, Action<Connection> successCallback, Action<PlayerIOError> errorCallback)
        {
            if (string.IsNullOrEmpty(roomId))
            {
                Fail(errorCallback, "A room id is required");
                return;
            }
            ServerStore.Run(() => Change(members =>
            {
                List<string> room = In(members, roomId);
                string type = room.Count > 0 ? (string)members[room[0]]["type"] : createType;
                if (type == null)
                {
                    throw new PlayerIOError("Unknown room '" + roomId + "'");
                }
                if (type == TOURNAMENT && room.Count >= 2)
                {
                    throw new PlayerIOError("The room '" + roomId + "' is full");
                }
                Connection connection = new Connection(roomId, userId);
                open[connection.id] = connection;
                UnityEngine.Debug.Log("PlayerIO: " + userId + " joined room '" + roomId + "' (" + type + "), " + (room.Count + 1) + " in it");
                int slot = 0;
                if (type == TOURNAMENT)
                {
                    // The joiner takes the lowest free index; the second one also learns player 0's id.
                    string first = room.Find(m => (int)members[m]["slot"] == 0);
                    slot = first == null ? 0 : 1;
                    Put(connection.id, process, first == null ? Message.Create("INDEX", 0) : Message.Create("INDEX", 1, members[first]["user"]));
                }
                else if (CountType(type) == null)
                {
                    string older = room.Find(m => (string)members[m]["user"] == userId);
                    if (older != null)
                    {
                        Remove(members, new List<string> { older }, "Joined again from another connection");
                    }
                    // Everyone already here hears of the joiner.
                    foreach (string member in In(members, roomId))
                    {
                        Put(members, member, Message.Create("PLAYER_JOINED", userId));
                    }
                }
                members[connection.id] = new Dictionary<string, object> { { "room", roomId }, { "type", type }, { "user", userId }, { "slot", slot }, { "process", process } };
                if (CountType(type) != null)
                {
                    SendAll(members, roomId, Message.Create(CountType(type), room.Count + 1));
                }
                if (!polling)
                {
                    polling = true;
                    ServerStore.Post(Poll);
                }
                return connection;
            }), connection =>
            {
                connection.answered = true;
                successCallback?.Invoke(connection);
                Receive();
            }, errorCallback);
        }

        /// <summary>Sends to the sender's room; false if the server no longer has the sender in it.</summary>
        internal static bool Relay(Connection sender, Message message)
        {
            return Change(members =>
            {
                if (!members.ContainsKey(sender.id))
                {
                    return false;
                }
                bool echo = (string)members[sender.id]["type"] == EVENT_LOBBY && message.Type == "EVENT";
                foreach (string member in In(members, sender.room))
                {
                    if (echo || member != sender.id)
                    {
                        Put(members, member, message);
                    }
                }
                return true;
            });
        }

        internal static void Leave(Connection connection)
        {
            // No longer open here, it is dropped as gone when the members are read.
            open.Remove(connection.id);
            Change(members => true);
        }

        internal static void Forget(Connection connection) => open.Remove(connection.id);

        /// <summary>The message that tells the members how many they are, or null for rooms that name who comes and goes.</summary>
        private static string CountType(string type) => type == TOURNAMENT ? "NUM_PLAYER_UPDATE" : type == EVENT_LOBBY ? "NUM_PLAYERS" : null;

        /// <summary>Reads the members under the folder's lock, drops those that are gone, changes and writes them.</summary>
        private static T Change<T>(Func<Dictionary<string, Dictionary<string, object>>, T> change)
        {
            return ServerStore.Locked(() =>
            {
                Dictionary<string, Dictionary<string, object>> members = ServerStore.Read(MEMBERS);
                List<string> gone = members.Keys.Where(m => (int)members[m]["process"] == process ? !open.ContainsKey(m) : !Alive((int)members[m]["process"])).ToList();
                if (gone.Count > 0)
                {
                    Remove(members, gone, null);
                }
                T result = change(members);
                ServerStore.Write(MEMBERS, members);
                return result;
            });
        }

        /// <summary>These members leave; the rest of their rooms is told, and a dropped connection learns it.</summary>
        private static void Remove(Dictionary<string, Dictionary<string, object>> members, List<string> leaving, string dropReason)
        {
            List<Dictionary<string, object>> rows = leaving.ConvertAll(m => members[m]);
            leaving.ForEach(m => members.Remove(m));
            for (int i = 0; i < leaving.Count; i++)
            {
                string roomId = (string)rows[i]["room"];
                string count = CountType((string)rows[i]["type"]);
                UnityEngine.Debug.Log("PlayerIO: " + rows[i]["user"] + " left room '" + roomId + "', " + In(members, roomId).Count + " in it");
                SendAll(members, roomId, count != null ? Message.Create(count, In(members, roomId).Count) : Message.Create("PLAYER_LEFT", rows[i]["user"]));
                Connection connection;
                if (dropReason != null && open.TryGetValue(leaving[i], out connection))
                {
                    connection.Drop(dropReason);
                }
                else if (dropReason != null)
                {
                    Put(leaving[i], (int)rows[i]["process"], Message.Create("$drop", dropReason));
                }
                else if ((int)rows[i]["process"] != process && !Alive((int)rows[i]["process"]))
                {
                    File.Delete(Path.Combine(ServerStore.Folder, Inbox((int)rows[i]["process"])));
                }
            }
        }

        private static List<string> In(Dictionary<string, Dictionary<string, object>> members, string roomId) => members.Keys.Where(m => (string)members[m]["room"] == roomId).ToList();

        private static void SendAll(Dictionary<string, Dictionary<string, object>> members, string roomId, Message message)
        {
            foreach (string member in In(members, roomId))
            {
                Put(members, member, message);
            }
        }

        private static void Put(Dictionary<string, Dictionary<string, object>> members, string member, Message message) => Put(member, (int)members[member]["process"], message);

        /// <summary>Adds the message to the inbox of that connection's process (under the lock).</summary>
        private static void Put(string to, int toProcess, Message message)
        {
            string file = Inbox(toProcess);
            Dictionary<string, Dictionary<string, object>> rows = ServerStore.Read(file);
            rows[((rows.Count == 0 ? 0 : rows.Keys.Max(int.Parse)) + 1).ToString("D9")] = message.ToRow(to);
            ServerStore.Write(file, rows);
        }

        private static string Inbox(int pid) => Path.Combine("rooms", pid + ".json");

        private static bool Alive(int pid)
        {
            try
            {
                using (Process p = Process.GetProcessById(pid))
                {
                    return !p.HasExited;
                }
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>Once a frame while this process has connections: what arrived for them.</summary>
        private static void Poll()
        {
            if (open.Count == 0)
            {
                polling = false;
                return;
            }
            ServerStore.Post(Poll);
            Receive();
        }

        /// <summary>Hands what arrived to the connections that have their answer; the rest waits.</summary>
        private static void Receive()
        {
            string file = Inbox(process);
            if (!File.Exists(Path.Combine(ServerStore.Folder, file)))
            {
                return;
            }
            List<KeyValuePair<Connection, Message>> arrived = ServerStore.Locked(() =>
            {
                Dictionary<string, Dictionary<string, object>> rows = ServerStore.Read(file);
                List<KeyValuePair<Connection, Message>> taken = new List<KeyValuePair<Connection, Message>>();
                foreach (string key in rows.Keys.OrderBy(k => k, StringComparer.Ordinal).ToList())
                {
                    Connection connection;
                    if (!open.TryGetValue((string)rows[key]["to"], out connection) || connection.answered)
                    {
                        if (connection != null)
                        {
                            taken.Add(new KeyValuePair<Connection, Message>(connection, Message.FromRow(rows[key])));
                        }
                        rows.Remove(key);
                    }
                }
                if (rows.Count == 0)
                {
                    File.Delete(Path.Combine(ServerStore.Folder, file));
                }
                else
                {
                    ServerStore.Write(file, rows);
                }
                return taken;
            });
            foreach (KeyValuePair<Connection, Message> a in arrived)
            {
                try
                {
                    if (a.Value.Type != "$drop")
                    {
                        a.Key.Deliver(a.Value);
                    }
                    else if (a.Key.Connected)
                    {
                        a.Key.Drop(a.Value.GetString(0));
                    }
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }
        }

        /// <summary>A fresh engine: this process's connections are closed; the folder drops them when next read.</summary>
        private static void Reset()
        {
            foreach (Connection connection in open.Values)
            {
                connection.room = null;
            }
            open.Clear();
            polling = false;
        }

        /// <summary>The process ends: its connections leave their rooms, and its inbox goes.</summary>
        private static void LeaveAll()
        {
            if (open.Count == 0 || !Directory.Exists(ServerStore.Folder))
            {
                return;
            }
            foreach (Connection connection in open.Values.ToList())
            {
                connection.Disconnect();
            }
            ServerStore.Locked(() => { File.Delete(Path.Combine(ServerStore.Folder, Inbox(process))); return true; });
        }
    }
}
