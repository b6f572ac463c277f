// Stand-in for the brand's content server: what it keeps on disk in its data folder.
// users/<id>.json, tickets/<user>.json, bookmarks/<key>.json, wallet/<key>.json,
// devices/<device>.json, pages/<id>.json (pages the server made: receipts, orders, scans)
// and logs/<name>.jsonl (check-ins, region events, alerts, orders, form submissions).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public class UserRecord
    {
        public string ID { get; set; }
        public string Brand { get; set; }
        public string PhoneNumber { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string PinHash { get; set; }
        public string Created { get; set; }
        /// <summary>The device that holds the user's tickets; another device must ask to unlock them.</summary>
        public string TicketDeviceID { get; set; }
        /// <summary>When the tickets came to that device ("u").</summary>
        public string TicketDeviceSince { get; set; }
        public List<AuthTokenRecord> Tokens { get; set; } = new List<AuthTokenRecord>();
    }

    public class AuthTokenRecord
    {
        public string Token { get; set; }
        public string Issued { get; set; }
        public string Expires { get; set; }
        /// <summary>Why the token stopped working before it expired ("pin-changed"); null while it works.</summary>
        public string Revoked { get; set; }
    }

    public class DataStore
    {
        readonly object gate = new object();
        public string Folder { get; }

        public DataStore(string folder)
        {
            Folder = folder;
        }

        /// <summary>Keeps file names to plain characters, whatever a device or user sends as an ID.</summary>
        public static string SafeName(string key)
        {
            if (string.IsNullOrEmpty(key)) return "_";
            var builder = new StringBuilder();
            foreach (var c in key)
                builder.Append(char.IsLetterOrDigit(c) || c == '-' || c == '_' || c == '.' ? c : '_');
            return builder.ToString();
        }

        string PathOf(string kind, string key)
        {
            return Path.Combine(Folder, kind, SafeName(key) + ".json");
        }

        void Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var temporary = path + ".tmp";
            File.WriteAllText(temporary, text);
            File.Move(temporary, path, true);
        }

        #region Users

        public UserRecord LoadUser(string id)
        {
            lock (gate)
            {
                var path = PathOf("users", id);
                if (string.IsNullOrEmpty(id) || !File.Exists(path)) return null;
                return JsonConvert.DeserializeObject<UserRecord>(File.ReadAllText(path));
            }
        }

        /// <summary>The first user of the brand (or of no brand in particular) that matches.</summary>
        public UserRecord FindUser(string brand, Func<UserRecord, bool> match)
        {
            lock (gate)
            {
                var folder = Path.Combine(Folder, "users");
                if (!Directory.Exists(folder)) return null;
                foreach (var file in Directory.GetFiles(folder, "*.json"))
                {
                    var user = JsonConvert.DeserializeObject<UserRecord>(File.ReadAllText(file));
                    if ((string.IsNullOrEmpty(user.Brand) || user.Brand == brand) && match(user)) return user;
                }
                return null;
            }
        }

        public UserRecord FindUserByPhone(string brand, string phoneNumber) => FindUser(brand, u => u.PhoneNumber == phoneNumber);

        /// <summary>Keeps a new user, unless the brand has one with that phone number already (false).</summary>
        public bool AddUser(UserRecord user)
        {
            lock (gate)
            {
                if (FindUserByPhone(user.Brand, user.PhoneNumber) != null) return false;
                SaveUser(user);
                return true;
            }
        }

        /// <summary>Reads, changes and writes one user under the store's lock; returns the user as written.</summary>
        public UserRecord UpdateUser(string id, Action<UserRecord> change)
        {
            lock (gate)
            {
                var user = LoadUser(id);
                change(user);
                SaveUser(user);
                return user;
            }
        }

        public void SaveUser(UserRecord user)
        {
            lock (gate) Write(PathOf("users", user.ID), JsonConvert.SerializeObject(user, Formatting.Indented));
        }

        #endregion

        #region Lists and objects kept per key

        public List<JObject> LoadList(string kind, string key)
        {
            lock (gate)
            {
                var path = PathOf(kind, key);
                if (!File.Exists(path)) return new List<JObject>();
                return Nodes.ReadArray(path).OfType<JObject>().ToList();
            }
        }

        public void SaveList(string kind, string key, IEnumerable<JObject> items)
        {
            lock (gate) Write(PathOf(kind, key), new JArray(items).ToString(Formatting.Indented));
        }

        public JObject LoadObject(string kind, string key)
        {
            lock (gate)
            {
                var path = PathOf(kind, key);
                return File.Exists(path) ? Nodes.ReadObject(path) : null;
            }
        }

        public void SaveObject(string kind, string key, JObject item)
        {
            lock (gate) Write(PathOf(kind, key), item.ToString(Formatting.Indented));
        }

        /// <summary>Reads, changes and writes one list under the store's lock.</summary>
        public T UpdateList<T>(string kind, string key, Func<List<JObject>, T> change)
        {
            lock (gate)
            {
                var list = LoadList(kind, key);
                var result = change(list);
                SaveList(kind, key, list);
                return result;
            }
        }

        public IEnumerable<string> Keys(string kind)
        {
            lock (gate)
            {
                var folder = Path.Combine(Folder, kind);
                if (!Directory.Exists(folder)) return new List<string>();
                return Directory.GetFiles(folder, "*.json").Select(Path.GetFileNameWithoutExtension).ToList();
            }
        }

        #endregion

        public List<JObject> LoadTickets(string userID) => LoadList("tickets", userID);

        /// <summary>Adds one line to logs/&lt;name&gt;.jsonl, stamped with the server's time.</summary>
        public void Append(string name, JObject entry)
        {
            entry["ServerTime"] = Nodes.Date(DateTime.UtcNow);
            lock (gate)
            {
                var path = Path.Combine(Folder, "logs", SafeName(name) + ".jsonl");
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.AppendAllText(path, entry.ToString(Formatting.None) + "\n");
            }
        }

        public List<JObject> ReadLog(string name)
        {
            lock (gate)
            {
                var path = Path.Combine(Folder, "logs", SafeName(name) + ".jsonl");
                if (!File.Exists(path)) return new List<JObject>();
                return File.ReadAllLines(path).Where(l => l.Length > 0).Select(Nodes.ParseObject).ToList();
            }
        }
    }
}
