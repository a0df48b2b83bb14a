// Stand-in for the PlayerIO client SDK and its game server: there is no real network. Users, BigDB tables and
// rooms live in an in-process server that keeps them as JSON files in the folder named by the environment
// variable GAME_SERVER_DIR (default "game-data/server" under the current directory).
// This file: simple users (PlayerIO.QuickConnect), Client, PlayerIOError and the shared disk store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace PlayerIOClient
{
    /// <summary>
    /// Registers and signs in simple users against users.json, a map from each name to the SHA-256
    /// hex of the name, a newline and the password, kept in the shared server folder. Each call
    /// does its work at once on the caller's thread inside ServerStore.Run, which turns any
    /// exception into a PlayerIOError and posts the success or error callback to the next engine
    /// frame; with no error callback, the error is only logged. The sign-in read and the register's
    /// read, check and write run under the folder's .lock file, retried every 5 ms for up to 10
    /// seconds. Write replaces a file through a .tmp copy.
    /// </summary>
    public static class PlayerIO
    {
        /// <summary>Simple users: a name and a password; their ConnectUserId is "simple" + name.</summary>
        public static class QuickConnect
        {
            private const string USERS_FILE = "users.json";

            /// <summary>
            /// In this stub the game id is only checked to be non-empty and the email is ignored,
            /// whereas the real PlayerIO service uses the game id to choose which game the user
            /// belongs to.
            /// </summary>
            public static void SimpleRegister(string gameId, string username, string password, string email, Action<Client> successCallback, Action<PlayerIOError> errorCallback)
            {
                ServerStore.Run(() =>
                {
                    Require(gameId, "A game id");
                    Require(username, "A username");
                    Require(password, "A password");
                    return ServerStore.Locked(() =>
                    {
                        Dictionary<string, Dictionary<string, object>> users = ServerStore.Read(USERS_FILE);
                        if (users.ContainsKey(username))
                        {
                            throw new PlayerIOError("The username '" + username + "' is already taken");
                        }
                        users[username] = new Dictionary<string, object> { { "password", Hash(username, password) } };
                        ServerStore.Write(USERS_FILE, users);
                        UnityEngine.Debug.Log("PlayerIO: registered simple user '" + username + "'");
                        return new Client("simple" + username);
                    });
                }, successCallback, errorCallback);
            }

            public static void SimpleConnect(string gameId, string username, string password, Action<Client> successCallback, Action<PlayerIOError> errorCallback)
            {
                ServerStore.Run(() =>
                {
                    Require(gameId, "A game id");
                    Dictionary<string, Dictionary<string, object>> users = ServerStore.Locked(() => ServerStore.Read(USERS_FILE));
                    if (username == null || !users.ContainsKey(username) || !Equals(users[username].GetValueOrDefault("password"), Hash(username, password ?? string.Empty)))
                    {
                        throw new PlayerIOError("Unknown user or wrong password");
                    }
                    UnityEngine.Debug.Log("PlayerIO: simple user '" + username + "' connected");
                    return new Client("simple" + username);
                }, successCallback, errorCallback);
            }

            private static void Require(string value, string what)
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new PlayerIOError(what + " is required");
                }
            }

            private static string Hash(string username, string password) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(username + "\n" + password)));
        }
    }

    /// <summary>A connected user: its id, its rooms and its database.</summary>
    public class Client
    {
        internal Client(string connectUserId)
        {
            ConnectUserId = connectUserId;
            Multiplayer = new Multiplayer(this);
            BigDB = new BigDB();
        }

        public string ConnectUserId { get; }
        public Multiplayer Multiplayer { get; }
        public BigDB BigDB { get; }
    }

    public class PlayerIOError : Exception
    {
        public PlayerIOError(string message) : base(message) { }

        public override string ToString() => "PlayerIOError: " + Message;
    }

    /// <summary>The server's folder, its JSON files, and the queued answers of the server.</summary>
    internal static class ServerStore
    {
        internal static string Folder
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_SERVER_DIR");
                return Path.GetFullPath(string.IsNullOrEmpty(dir) ? Path.Combine("game-data", "server") : dir);
            }
        }

        /// <summary>Does the work now and queues its answer for the next frame.</summary>
        internal static void Run<T>(Func<T> work, Action<T> successCallback, Action<PlayerIOError> errorCallback)
        {
            T result;
            try
            {
                result = work();
            }
            catch (Exception e)
            {
                PlayerIOError error = e as PlayerIOError ?? new PlayerIOError(e.GetType().Name + ": " + e.Message);
                if (errorCallback != null)
                {
                    Post(() => errorCallback(error));
                }
                else
                {
                    UnityEngine.Debug.Log("PlayerIO: unhandled " + error);
                }
                return;
            }
            if (successCallback != null)
            {
                Post(() => successCallback(result));
            }
        }

        internal static void Post(System.Action action) => UnityEngine.Engine.Post(action);

        /// <summary>Runs the work holding the folder's lock file, so that two processes do not write at once.</summary>
        internal static T Locked<T>(Func<T> work)
        {
            Directory.CreateDirectory(Folder);
            string lockPath = Path.Combine(Folder, ".lock");
            DateTime giveUp = DateTime.UtcNow.AddSeconds(10);
            while (true)
            {
                FileStream lockFile;
                try
                {
                    lockFile = new FileStream(lockPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException)
                {
                    if (DateTime.UtcNow > giveUp)
                    {
                        throw new PlayerIOError("The server folder stays locked: " + lockPath);
                    }
                    Thread.Sleep(5);
                    continue;
                }
                using (lockFile)
                {
                    return work();
                }
            }
        }

        /// <summary>A file of rows: { key: { property: string|bool|number|null } }; a missing file is empty.</summary>
        internal static Dictionary<string, Dictionary<string, object>> Read(string file)
        {
            Dictionary<string, Dictionary<string, object>> rows = new Dictionary<string, Dictionary<string, object>>();
            string path = Path.Combine(Folder, file);
            if (File.Exists(path))
            {
                foreach (KeyValuePair<string, Dictionary<string, JsonElement>> row in JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, JsonElement>>>(File.ReadAllText(path)))
                {
                    rows[row.Key] = row.Value.ToDictionary(p => p.Key, p => FromJson(p.Value));
                }
            }
            return rows;
        }

        /// <summary>Writes the whole file anew (through a temporary file, so that a reader never sees half of it).</summary>
        internal static void Write(string file, Dictionary<string, Dictionary<string, object>> rows)
        {
            string path = Path.Combine(Folder, file);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path + ".tmp", JsonSerializer.Serialize(rows, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(path + ".tmp", path, true);
        }

        private static object FromJson(JsonElement value)
        {
            switch (value.ValueKind)
            {
                case JsonValueKind.String: return value.GetString();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Number: return value.TryGetInt32(out int i) ? (object)i : value.GetDouble();
                default: return null;
            }
        }
    }
}
