// Stand-in for the PlayerIO client SDK and its game server: there is no real network. BigDB is an in-process
// database: one JSON file per table ("bigdb/<table>.json" in the folder named by GAME_SERVER_DIR), re-read on
// every access so that two processes or runs sharing the folder see each other's rows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PlayerIOClient
{
    public class BigDB
    {
        /// <summary>The indexes the server defines, "table/index" -> the properties it is ordered by.</summary>
        private static readonly Dictionary<string, string[]> Indexes = new Dictionary<string, string[]>
        {
            { "Matches/byPlayersTurn", new string[] { "PLAYERS_TURN" } },
            { "Matches/byPlayers", new string[] { "PLAYER0_ID", "PLAYER1_ID" } },
            { "Matches/byPlayerZeroID", new string[] { "PLAYER0_ID" } },
            { "Matches/byPlayerOneID", new string[] { "PLAYER1_ID" } },
        };

        internal BigDB() { }

        /// <summary>Loads the row, creating and storing an empty one if the key is not there.</summary>
        public void LoadOrCreate(string table, string key, Action<DatabaseObject> successCallback, Action<PlayerIOError> errorCallback)
        {
            ServerStore.Run(() => ServerStore.Locked(() =>
            {
                string file = TableFile(table);
                CheckKey(key);
                Dictionary<string, Dictionary<string, object>> rows = ServerStore.Read(file);
                if (!rows.ContainsKey(key))
                {
                    rows[key] = new Dictionary<string, object>();
                    ServerStore.Write(file, rows);
                }
                return new DatabaseObject(table, key, rows[key]);
            }), successCallback, errorCallback);
        }

        /// <summary>Loads the row; a missing key answers null.</summary>
        public void Load(string table, string key, Action<DatabaseObject> successCallback, Action<PlayerIOError> errorCallback)
        {
            ServerStore.Run(() =>
            {
                string file = TableFile(table);
                CheckKey(key);
                Dictionary<string, object> values;
                return ServerStore.Locked(() => ServerStore.Read(file)).TryGetValue(key, out values) ? new DatabaseObject(table, key, values) : null;
            }, successCallback, errorCallback);
        }

        /// <summary>
        /// Rows of an index whose leading properties equal indexPath and whose next property lies in [start, stop]
        /// (null: unbounded), in index order (then by key), at most limit of them (limit &lt;= 0: all).
        /// </summary>
        public void LoadRange(string table, string index, object[] indexPath, object start, object stop, int limit, Action<DatabaseObject[]> successCallback, Action<PlayerIOError> errorCallback)
        {
            ServerStore.Run(() =>
            {
                string file = TableFile(table);
                string[] properties;
                if (!Indexes.TryGetValue(table + "/" + index, out properties))
                {
                    throw new PlayerIOError("The table '" + table + "' has no index '" + index + "'");
                }
                object[] path = indexPath ?? new object[0];
                if (path.Length > properties.Length || (path.Length == properties.Length && (start != null || stop != null)))
                {
                    throw new PlayerIOError("The index '" + index + "' has only " + properties.Length + " properties");
                }
                List<KeyValuePair<string, Dictionary<string, object>>> found = ServerStore.Locked(() => ServerStore.Read(file)).Where(row => InRange(row.Value, properties, path, start, stop)).ToList();
                found.Sort((a, b) =>
                {
                    int order = properties.Select(property => Compare(a.Value[property], b.Value[property])).FirstOrDefault(o => o != 0);
                    return order != 0 ? order : string.CompareOrdinal(a.Key, b.Key);
                });
                return found.Take(limit > 0 ? limit : found.Count).Select(row => new DatabaseObject(table, row.Key, row.Value)).ToArray();
            }, successCallback, errorCallback);
        }

        public void DeleteKeys(string table, string[] keys, System.Action successCallback, Action<PlayerIOError> errorCallback)
        {
            Change(table, rows =>
            {
                foreach (string key in keys ?? new string[0])
                {
                    CheckKey(key);
                    rows.Remove(key);
                }
            }, successCallback, errorCallback);
        }

        internal static void Store(string table, string key, Dictionary<string, object> values, System.Action successCallback, Action<PlayerIOError> errorCallback)
        {
            Dictionary<string, object> copy = new Dictionary<string, object>(values);
            Change(table, rows => rows[key] = copy, successCallback, errorCallback);
        }

        private static void Change(string table, Action<Dictionary<string, Dictionary<string, object>>> change, System.Action successCallback, Action<PlayerIOError> errorCallback)
        {
            ServerStore.Run(() => ServerStore.Locked(() =>
            {
                string file = TableFile(table);
                Dictionary<string, Dictionary<string, object>> rows = ServerStore.Read(file);
                change(rows);
                ServerStore.Write(file, rows);
                return true;
            }), successCallback == null ? null : (bool done) => successCallback(), errorCallback);
        }

        private static bool InRange(Dictionary<string, object> row, string[] properties, object[] path, object start, object stop)
        {
            foreach (string property in properties)
            {
                if (!row.ContainsKey(property))
                {
                    return false;
                }
            }
            for (int i = 0; i < path.Length; i++)
            {
                if (Compare(row[properties[i]], path[i]) != 0)
                {
                    return false;
                }
            }
            if (path.Length < properties.Length)
            {
                object value = row[properties[path.Length]];
                if ((start != null && Compare(value, start) < 0) || (stop != null && Compare(value, stop) > 0))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Orders null &lt; bools &lt; numbers &lt; strings; within a kind by value (strings ordinal).</summary>
        private static int Compare(object a, object b)
        {
            int kind = Kind(a).CompareTo(Kind(b));
            if (kind != 0 || a == null)
            {
                return kind;
            }
            if (a is string sa)
            {
                return string.CompareOrdinal(sa, (string)b);
            }
            if (a is bool ba)
            {
                return ba.CompareTo((bool)b);
            }
            return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
        }

        private static int Kind(object value)
        {
            if (value == null || value is bool || value is string)
            {
                return value == null ? 0 : value is bool ? 1 : 3;
            }
            if (Message.IsNumber(value))
            {
                return 2;
            }
            throw new PlayerIOError("BigDB cannot compare a value of type " + value.GetType().Name);
        }

        private static string TableFile(string table)
        {
            if (string.IsNullOrEmpty(table))
            {
                throw new PlayerIOError("A table name is required");
            }
            foreach (char c in table)
            {
                if (!char.IsAsciiLetterOrDigit(c) && c != '_')
                {
                    throw new PlayerIOError("Invalid table name '" + table + "'");
                }
            }
            return Path.Combine("bigdb", table + ".json");
        }

        private static void CheckKey(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new PlayerIOError("A key is required");
            }
        }
    }

    /// <summary>One row of a table: typed properties under a key.</summary>
    public class DatabaseObject
    {
        private readonly string table;
        private readonly Dictionary<string, object> values;

        internal DatabaseObject(string table, string key, Dictionary<string, object> values)
        {
            this.table = table;
            Key = key;
            this.values = new Dictionary<string, object>(values);
        }

        public string Key { get; private set; }

        /// <summary>
        /// This stub can set only string, bool and int values, whereas the PlayerIO DatabaseObject
        /// also takes other types, such as long, double, DateTime and byte arrays, and nested
        /// objects and arrays.
        /// </summary>
        public DatabaseObject Set(string property, string value) => SetValue(property, value);
        public DatabaseObject Set(string property, bool value) => SetValue(property, value);
        public DatabaseObject Set(string property, int value) => SetValue(property, value);

        public string GetString(string property) => Get<string>(property, "string", true);
        public bool GetBool(string property) => Get<bool>(property, "bool", false);
        public int GetInt(string property) => Get<int>(property, "int", false);

        /// <summary>Stores the row as it is now, replacing what the table holds under its key.</summary>
        public void Save(System.Action successCallback, Action<PlayerIOError> errorCallback)
        {
            // The whole row is written as this object holds it, with no optimistic-lock check,
            // whereas PlayerIO also offers Save overloads that use an optimistic lock.
            BigDB.Store(table, Key, values, successCallback, errorCallback);
        }

        private DatabaseObject SetValue(string property, object value)
        {
            if (string.IsNullOrEmpty(property))
            {
                throw new PlayerIOError("A property name is required");
            }
            values[property] = value;
            return this;
        }

        private T Get<T>(string property, string typeName, bool nullable)
        {
            object value;
            if (property == null || !values.TryGetValue(property, out value))
            {
                throw new PlayerIOError("The object " + table + "/" + Key + " has no property '" + property + "'");
            }
            if (!(value is T || (value == null && nullable)))
            {
                throw new PlayerIOError("The property '" + property + "' of " + table + "/" + Key + " is not a " + typeName);
            }
            return (T)value;
        }
    }
}
