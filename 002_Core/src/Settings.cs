/*
 * Persists the app's small state on an Android device in two stores: string key/value settings in
 * the default shared preferences, and collections written with BinaryFormatter to fixed file names
 * under the ApplicationData folder. Each collection has a Serialize method that replaces its whole
 * file and a DeSerialize method that rebuilds it. The readers return a new empty collection when
 * the file is absent, and most do the same when it cannot be read. Activated tickets are also
 * mirrored to external storage, and that copy is read back through a type-restricting binder only
 * when the internal file is missing. GetSetting falls back to a second shared_prefs XML file and
 * copies any value it finds there into the default preferences.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Linq;
using Android.Content;
using Android.OS;
using Android.Widget;
using static Core.CoreApplication;
using Android.Preferences;

namespace Core
{
    public static class Settings
    {
        internal static string sharedSecret = "YOUR_SHARED_SECRET";

        /// <summary>
        /// The collection files below all live in the ApplicationData folder and hold
        /// BinaryFormatter output whatever their extension, so each name must stay the same for
        /// earlier data to be found.
        /// </summary>
        const string cstrLogFile = "hit_log.xml";

        const string cstrActivatedTicketsFile = "activated_tickets.xml";

        const string cstrTicketOpenDTsFile = "ticket_open_dts";

        const string cstrTicketLastDisplayedFile = "ticket_last_opened";

        const string cstrTicketTimeoutsFile = "ticket_timeouts";

        const string cstrServiceBookmarks = "service_bookmarks.xml";

        const string cstrVouchersTimeTampered = "vouchers_timetampered.xml";

        /// <summary>
        /// Concatenated directly onto the external storage directory's absolute path rather than
        /// passed to Path.Combine, which is why it carries both a leading and a trailing slash.
        /// </summary>
        const string cstrExternalActivatedTicketsFolder = "/.storage/";

        /// <summary>
        /// The name of the mirror copy of the activated tickets file kept in the external folder
        /// above.
        /// </summary>
        const string cstrExternalActivatedTicketsFile = "atl.txt";

        const string cstrCachedRegisteredRegionEventsFile = "registeredregions";

        const string cstrAlertNotificationsFile = "alert_notifications.xml";

        /// <summary>
        /// Limits what BinaryFormatter may build from the external activated tickets copy to
        /// strings, arrays of allowed types and a few generic collection types closed over allowed
        /// types. Any other type name makes deserialization throw.
        /// </summary>
        private sealed class ActivatedTicketsBinder : SerializationBinder
        {
            /// <summary>
            /// Resolves the type from its assembly-qualified name. An unresolvable name yields null
            /// and is rejected just like a type that fails the allow-list.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsAllowed(type))
                    throw new SerializationException("Unexpected type in activated tickets data: " + typeName);
                return type;
            }

            /// <summary>
            /// Recursive check: for Dictionary&lt;string, Dictionary&lt;string, string&gt;&gt; the
            /// definition Dictionary`2 passes, then both arguments are checked, and the inner
            /// Dictionary&lt;string, string&gt; recurses down to two strings, so the whole type is
            /// allowed.
            /// </summary>
            static bool IsAllowed(Type type)
            {
                // Arrays are judged by their element type, so arrays such as KeyValuePair<string,
                // string>[] pass when their element type does.
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());
                if (type == typeof(string))
                    return true;
                // Any non-generic type other than string is refused, including primitives and
                // object.
                if (!type.IsGenericType)
                    return false;
                var name = type.GetGenericTypeDefinition().FullName;
                // KeyValuePair and GenericEqualityComparer are accepted alongside Dictionary
                // because they can appear among the types a serialized Dictionary carries.
                if (name != "System.Collections.Generic.Dictionary`2" && name != "System.Collections.Generic.KeyValuePair`2" && name != "System.Collections.Generic.GenericEqualityComparer`1")
                    return false;
                return type.GetGenericArguments().All(IsAllowed);
            }
        }

        /// <summary>
        /// Overwrites one string preference. Commit writes synchronously, so the value is on disk
        /// when this returns.
        /// </summary>
        public static void SaveSetting(Context context, string name, string value)
        {
            using (var settings = PreferenceManager.GetDefaultSharedPreferences(context))
            {
                using (var editor = settings.Edit())
                {
                    // Removing and then putting within the same editor leaves only the new string
                    // under this key, whatever type was stored there before.
                    editor.Remove(name);
                    editor.PutString(name, value);
                    editor.Commit();
                }
            }
        }

        /// <summary>
        /// Deletes a single key from the default preferences. It behaves the same as RemoveSetting.
        /// </summary>
        public static void ClearSetting(Context context, string name)
        {
            using (var settings = PreferenceManager.GetDefaultSharedPreferences(context))
            {
                using (var editor = settings.Edit())
                {
                    editor.Remove(name);
                    editor.Commit();
                }
            }
        }

        /// <summary>
        /// Wipes every key in the default preferences. The binary collection files are not touched.
        /// </summary>
        public static void ClearAllSettings(Context context)
        {
            using (var settings = PreferenceManager.GetDefaultSharedPreferences(context))
            {
                using (var editor = settings.Edit())
                {
                    editor.Clear();
                    editor.Commit();
                }
            }
        }

        /// <summary>
        /// Replaces the log file with the given list. The LogItem type must be serializable, and a
        /// SerializationException is not caught here.
        /// </summary>
        public static void SerializeLogItem(Context context, List<LogItem> logItems)
        {
            var serializeLocation = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            var logFilePath = Path.Combine(serializeLocation, cstrLogFile);

            // The old file is deleted before the write and outside the try, so a failed write
            // never leaves the earlier contents behind. An IOException from this Delete reaches
            // the caller.
            if (File.Exists(logFilePath))
                File.Delete(logFilePath);

            if (!Directory.Exists(serializeLocation))
                Directory.CreateDirectory(serializeLocation);

            try
            {
                using (Stream fs = File.Open(logFilePath, FileMode.Create))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize(fs, logItems);
                }
            }
            catch (System.IO.IOException ioe)
            {
                Utilities.ConsoleLog("Logitems serialisation failed");
            }
        }

        /// <summary>
        /// Returns the stored log list, or a new empty list when the file is absent. A file that
        /// cannot be read or cast is deleted, so the next call starts clean.
        /// </summary>
        public static List<LogItem> DeSerializeLogItem(Context context)
        {
            var serializeLocation = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            var logFilePath = Path.Combine(serializeLocation, cstrLogFile);

            if (File.Exists(logFilePath))
            {
                try
                {
                    using (Stream fs = File.Open(logFilePath, FileMode.Open))
                    {
                        BinaryFormatter bf = new BinaryFormatter();
                        List<LogItem> logItems = (List<LogItem>)bf.Deserialize(fs);
                        return logItems;
                    }
                }
                catch (Exception e)
                {
                    Utilities.ConsoleLog("DeSerializeLogItem had a problem: " + e.Message);

                    File.Delete(logFilePath);
                    Utilities.ConsoleLog("Corrupted log removed.");
                }
            }

            return new List<LogItem>();
        }

        /// <summary>
        /// Writes the activated tickets to the internal file, then copies that same file to
        /// external storage when it is mounted. Failures in either step are swallowed, so the
        /// caller never learns whether anything was saved.
        /// </summary>
        public static void SerializeActivatedTickets(Context context, Dictionary<string, Dictionary<string, string>> activatedTickets)
        {
            var serializeLocation = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            var activatedTicketsPath = Path.Combine(serializeLocation, cstrActivatedTicketsFile);

            if (File.Exists(activatedTicketsPath))
                File.Delete(activatedTicketsPath);

            if (!Directory.Exists(serializeLocation))
                Directory.CreateDirectory(serializeLocation);

            try
            {
                using (Stream fs = File.Open(activatedTicketsPath, FileMode.Create))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize(fs, activatedTickets);
                }
            }
            catch { }

            // The mirror is made by copying the internal file just written, so both copies hold
            // identical bytes. If the internal write failed, the copy fails or carries whatever
            // was written, and its exception is swallowed.
            if ("mounted".Equals(Android.OS.Environment.ExternalStorageState))
            {
                var folderPath = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + cstrExternalActivatedTicketsFolder;
                var activatedTicketspath = Path.Combine(folderPath, cstrExternalActivatedTicketsFile);

                try
                {
                    if (File.Exists(activatedTicketspath))
                        File.Delete(activatedTicketspath);

                    if (!Directory.Exists(folderPath))
                        Directory.CreateDirectory(folderPath);

                    File.Copy(activatedTicketsPath, activatedTicketspath, true);
                }
                catch { }
            }
        }

        /// <summary>
        /// Reads the internal file when it exists. Only when it is absent and external storage is
        /// mounted does it fall back to the external mirror. Both sources accept either the current
        /// nested dictionary or an older flat Dictionary&lt;string, string&gt;.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> DeSerializeActivatedTickets(Context context)
        {
            var serializeLocation = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            var activatedTicketsFile = Path.Combine(serializeLocation, cstrActivatedTicketsFile);

            if (File.Exists(activatedTicketsFile))
            {
                // This branch has no try, so an exception while opening or deserializing the
                // internal file reaches the caller.
                using (Stream fs = File.Open(activatedTicketsFile, FileMode.Open))
                {
                    var bf = new BinaryFormatter();
                    var result = bf.Deserialize(fs);
                    if (result is Dictionary<string, Dictionary<string, string>>)
                    {
                        return result as Dictionary<string, Dictionary<string, string>>;
                    }

                    // Upgrade of the flat form, which maps ticket id to one value: an entry "T1"
                    // -> "X" becomes "T1" -> { "todt": "X", "ticketid": "T1" }. ForEach is an
                    // extension method not defined in this class.
                    var activatedTickets = result as Dictionary<string, string>;
                    var activatedTickets_Upgraded = new Dictionary<string, Dictionary<string, string>>();
                    activatedTickets.ForEach(i => activatedTickets_Upgraded.Add(i.Key, new Dictionary<string, string>() { { "todt", i.Value }, { "ticketid", i.Key } }));
                    return activatedTickets_Upgraded;
                }
            }
            else if ("mounted".Equals(Android.OS.Environment.ExternalStorageState))
            {
                // Any failure reading the external copy, including a type refused by the binder,
                // is logged and turns into an empty dictionary.
                try
                {
                    var folderPath = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + cstrExternalActivatedTicketsFolder;
                    var activatedTicketspath = Path.Combine(folderPath, cstrExternalActivatedTicketsFile);

                    if (File.Exists(activatedTicketspath))
                    {
                        using (Stream fs = File.Open(activatedTicketspath, FileMode.Open))
                        {
                            // The binder restricts what can be built from this external file to
                            // strings and the allowed dictionary shapes.
                            var bf = new BinaryFormatter { Binder = new ActivatedTicketsBinder() };
                            var result = bf.Deserialize(fs);
                            if (result is Dictionary<string, Dictionary<string, string>>)
                            {
                                return result as Dictionary<string, Dictionary<string, string>>;
                            }

                            // Same upgrade as for the internal file: each flat entry key -> value
                            // becomes key -> { "todt": value, "ticketid": key }.
                            var activatedTickets = result as Dictionary<string, string>;
                            var activatedTickets_Upgraded = new Dictionary<string, Dictionary<string, string>>();
                            activatedTickets.ForEach(i => activatedTickets_Upgraded.Add(i.Key, new Dictionary<string, string>() { { "todt", i.Value }, { "ticketid", i.Key } }));
                            return activatedTickets_Upgraded;
                        }
                    }

                    // Reached when storage is mounted but no mirror file exists.
                    return new Dictionary<string, Dictionary<string, string>>();
                }
                catch (Exception e)
                {
                    Utilities.ConsoleLog(e);
                    return new Dictionary<string, Dictionary<string, string>>();
                }
            }

            return new Dictionary<string, Dictionary<string, string>>();
        }

        /// <summary>
        /// Replaces the ticket open file with the given nested dictionary and logs success. An
        /// IOException is logged, while other exceptions reach the caller.
        /// </summary>
        public static void SerializeTicketOpenDTs(Context context, Dictionary<string, Dictionary<string, string>> ticketOpenDTs)
        {
            var serializeLocation = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            var filePath = Path.Combine(serializeLocation, cstrTicketOpenDTsFile);

            if (File.Exists(filePath))
                File.Delete(filePath);

            if (!Directory.Exists(serializeLocation))
                Directory.CreateDirectory(serializeLocation);

            try
            {
                using (Stream fs = File.Open(filePath, FileMode.Create))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize(fs, ticketOpenDTs);
                }

                Utilities.ConsoleLog("TicketOpenDTs serialisation succeeded!");
            }
            catch (System.IO.IOException ioe)
            {
                Utilities.ConsoleLog("TicketOpenDTs serialisation failed");
            }
        }

        /// <summary>
        /// Any failure, including a cast to the wrong type, returns an empty dictionary. Unlike the
        /// log reader, it leaves the unreadable file in place.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> DeSerializeTicketOpenDTs(Context context)
        {
            try
            {
                var serializeLocation = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                var filePath = Path.Combine(serializeLocation, cstrTicketOpenDTsFile);

                if (File.Exists(filePath))
                {
                    using (Stream fs = File.Open(filePath, FileMode.Open))
                    {
                        BinaryFormatter bf = new BinaryFormatter();
                        Dictionary<string, Dictionary<string, string>> ticketOpenDTs = (Dictionary<string, Dictionary<string, string>>)bf.Deserialize(fs);
                        return ticketOpenDTs;
                    }
                }

                return new Dictionary<string, Dictionary<string, string>>();
            }
            catch
            {
                return new Dictionary<string, Dictionary<string, string>>();
            }
        }

        /// <summary>
        /// Unlike the other writers, the delete and the directory creation sit inside the try, so
        /// an IOException from them is logged instead of reaching the caller.
        /// </summary>
        public static void SerializeTicketsLastDisplayed(Context context, Dictionary<string, string> ticketOpenDTs)
        {
            var serializeLocation = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            var filePath = Path.Combine(serializeLocation, cstrTicketLastDisplayedFile);

            try
            {
                if (File.Exists(filePath))
                    File.Delete(filePath);

                if (!Directory.Exists(serializeLocation))
                    Directory.CreateDirectory(serializeLocation);

                using (Stream fs = File.Open(filePath, FileMode.Create))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize(fs, ticketOpenDTs);
                }

                Utilities.ConsoleLog("TicketsLastDisplayed serialisation succeeded!");
            }
            catch (System.IO.IOException ioe)
            {
                Utilities.ConsoleLog("TicketsLastDisplayed serialisation failed");
            }
        }

        /// <summary>
        /// Reads the ticket id to string map written by SerializeTicketsLastDisplayed. Any failure
        /// yields an empty dictionary and keeps the file.
        /// </summary>
        public static Dictionary<string, string> DeSerializeTicketsLastDisplayed(Context context)
        {
            try
            {
                var serializeLocation = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                var filePath = Path.Combine(serializeLocation, cstrTicketLastDisplayedFile);

                if (File.Exists(filePath))
                {
                    using (Stream fs = File.Open(filePath, FileMode.Open))
                    {
                        BinaryFormatter bf = new BinaryFormatter();
                        Dictionary<string, string> ticketOpenDTs = (Dictionary<string, string>)bf.Deserialize(fs);
                        return ticketOpenDTs;
                    }
                }

                return new Dictionary<string, string>();
            }
            catch
            {
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Replaces the ticket timeouts file, following the same delete, create directory and write
        /// sequence as the other writers.
        /// </summary>
        public static void SerializeTicketTimeouts(Context context, Dictionary<string, Dictionary<string, string>> ticketTimeouts)
        {
            var serializeLocation = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            var filePath = Path.Combine(serializeLocation, cstrTicketTimeoutsFile);

            if (File.Exists(filePath))
                File.Delete(filePath);

            if (!Directory.Exists(serializeLocation))
                Directory.CreateDirectory(serializeLocation);

            try
            {
                using (Stream fs = File.Open(filePath, FileMode.Create))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize(fs, ticketTimeouts);
                }

                Utilities.ConsoleLog("TicketTimeouts serialisation succeeded!");
            }
            catch (System.IO.IOException ioe)
            {
                Utilities.ConsoleLog("TicketTimeouts serialisation failed");
            }
        }

        /// <summary>
        /// Has no try/catch, so an unreadable file or a wrong stored type throws to the caller
        /// instead of returning an empty dictionary.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> DeSerializeTicketTimeouts(Context context)
        {
            var serializeLocation = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            var filePath = Path.Combine(serializeLocation, cstrTicketTimeoutsFile);

            if (File.Exists(filePath))
            {
                using (Stream fs = File.Open(filePath, FileMode.Open))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    Dictionary<string, Dictionary<string, string>> ticketOpenDTs = (Dictionary<string, Dictionary<string, string>>)bf.Deserialize(fs);
                    return ticketOpenDTs;
                }
            }

            return new Dictionary<string, Dictionary<string, string>>();
        }

        /// <summary>
        /// Replaces the bookmarks file with the given list of strings.
        /// </summary>
        public static void SerializeServiceBookmarks(Context context, List<string> serviceBookmarks)
        {
            var serializeLocation = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            var filePath = Path.Combine(serializeLocation, cstrServiceBookmarks);

            if (File.Exists(filePath))
                File.Delete(filePath);

            if (!Directory.Exists(serializeLocation))
                Directory.CreateDirectory(serializeLocation);

            try
            {
                using (Stream fs = File.Open(filePath, FileMode.Create))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize(fs, serviceBookmarks);
                }
            }
            catch (System.IO.IOException ioe)
            {
                Utilities.ConsoleLog("SerializeServiceBookmarks serialisation failed");
            }
        }

        /// <summary>
        /// Returns the saved bookmarks. If reading or the cast fails, the file is deleted and an
        /// empty list is returned, so a bad file is reported only once.
        /// </summary>
        public static List<string> DeSerializeServiceBookmarks(Context context)
        {
            var serializeLocation = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            var filePath = Path.Combine(serializeLocation, cstrServiceBookmarks);

            if (File.Exists(filePath))
            {
                try
                {
                    using (Stream fs = File.Open(filePath, FileMode.Open))
                    {
                        BinaryFormatter bf = new BinaryFormatter();
                        List<string> serviceBookmarks = (List<string>)bf.Deserialize(fs);
                        return serviceBookmarks;
                    }
                }
                catch (Exception e)
                {
                    Utilities.ConsoleLog("DeSerializeServiceBookmarks had a problem: " + e.Message);

                    File.Delete(filePath);
                }
            }

            return new List<string>();
        }

        /// <summary>
        /// Callers should pass a List&lt;string&gt;: the reader casts back to exactly that type,
        /// and when the cast fails it deletes the file.
        /// </summary>
        public static void SerializeVouchersTimeTampered(Context context, IList<string> vouchersTimeTampered)
        {
            var serializeLocation = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            var filePath = Path.Combine(serializeLocation, cstrVouchersTimeTampered);

            if (File.Exists(filePath))
                File.Delete(filePath);

            if (!Directory.Exists(serializeLocation))
                Directory.CreateDirectory(serializeLocation);

            try
            {
                using (Stream fs = File.Open(filePath, FileMode.Create))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize(fs, vouchersTimeTampered);
                }
            }
            catch (System.IO.IOException ioe)
            {
                Utilities.ConsoleLog("SerializeVouchersTimeTampered serialisation failed");
            }
        }

        /// <summary>
        /// Returns the stored strings, or an empty list when the file is missing. On any read
        /// failure it also deletes the file.
        /// </summary>
        public static List<string> DeSerializeVouchersTimeTampered(Context context)
        {
            var serializeLocation = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            var filePath = Path.Combine(serializeLocation, cstrVouchersTimeTampered);

            if (File.Exists(filePath))
            {
                try
                {
                    using (Stream fs = File.Open(filePath, FileMode.Open))
                    {
                        BinaryFormatter bf = new BinaryFormatter();
                        List<string> vouchers = (List<string>)bf.Deserialize(fs);
                        return vouchers;
                    }
                }
                catch (Exception e)
                {
                    Utilities.ConsoleLog("DeSerializeVouchersTimeTampered had a problem: " + e.Message);

                    File.Delete(filePath);
                }
            }

            return new List<string>();
        }

        /// <summary>
        /// Looks the key up in the default preferences first. Because an empty result triggers the
        /// fallback, a key saved with an empty value is checked against the XML file on every call.
        /// Any exception, including an XML parse error, returns string.Empty.
        /// </summary>
        public static string GetSetting(Context context, string name)
        {
            try
            {
                using (var settings = PreferenceManager.GetDefaultSharedPreferences(context))
                {
                    var result = settings.GetString(name, string.Empty);
                    if (string.IsNullOrEmpty(result))
                    {
                        // Derives the app's data directory from the Personal folder by removing
                        // "/files": for example "/data/data/app/files" becomes "/data/data/app",
                        // and "/shared_prefs/..." is appended to it. Replace removes every
                        // occurrence of "/files" in the path, not just the last.
                        var settingFilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal).Replace("/files", "") + @"/shared_prefs/titanium.xml";
                        if (System.IO.File.Exists(settingFilePath))
                        {
                            XElement xmlRoot = XElement.Load(settingFilePath);

                            // Shared-preferences XML stores string values as <string
                            // name="key">value</string>, so the match is on the name attribute.
                            IEnumerable<XElement> results =
                                from item in xmlRoot.Descendants("string")
                                where (string)item.Attribute("name") == name
                                select item;

                            if (results.Count() > 0)
                            {
                                result = results.First().Value;
                                // The found value is copied into the default preferences, so later
                                // calls for this key return from the first lookup without opening
                                // the XML file.
                                SaveSetting(context, name, result);
                            }
                        }
                    }
                    return result;
                }
            }
            catch (Exception x)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Deletes a single key and commits synchronously. It is equivalent to ClearSetting.
        /// </summary>
        public static void RemoveSetting(Context context, string name)
        {
            using (var settings = PreferenceManager.GetDefaultSharedPreferences(context))
            {
                using (var editor = settings.Edit())
                {
                    editor.Remove(name);
                    editor.Commit();
                }
            }
        }

        /// <summary>
        /// Stores the account details from the first node only, so an empty sequence makes First
        /// throw before anything is saved.
        /// </summary>
        public static void SaveUserSettings(Context context, IEnumerable<INode> nodes)
        {                
            var userName = nodes.First().Name;
            var email = nodes.First()["Email"];
            var userID = nodes.First().ID;
            var authToken = nodes.First()["AuthToken"];
            var contentRoot = nodes.First()["ContentRoot"];

            // The header is built before any SaveSetting call, so if building it throws, none of
            // the six settings are written. It is stored along with the id and token it came from,
            // so a later change to either must be followed by regenerating this header.
            var authHeader = Utilities.Security.GenerateAuthHeader(userID, authToken);
        
            SaveSetting(context, "UserName", userName);
            SaveSetting(context, "Email", email);
            SaveSetting(context, "UserID", userID);
            SaveSetting(context, "AuthToken", authToken);
            SaveSetting(context, "AuthHeader", authHeader);
            SaveSetting(context, "ContentRoot", contentRoot);
        }

        /// <summary>
        /// Replaces the cached region events file with the given string map and logs the outcome of
        /// an IOException.
        /// </summary>
        public static void SerializeCachedRegisteredRegionEvents(Context context, Dictionary<string, string> cachedRegisteredRegionEvents)
        {
            var serializeLocation = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            var filePath = Path.Combine(serializeLocation, cstrCachedRegisteredRegionEventsFile);

            if (File.Exists(filePath))
                File.Delete(filePath);

            if (!Directory.Exists(serializeLocation))
                Directory.CreateDirectory(serializeLocation);

            try
            {
                using (Stream fs = File.Open(filePath, FileMode.Create))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize(fs, cachedRegisteredRegionEvents);
                }

                Utilities.ConsoleLog("CachedRegisteredRegionEvents serialisation succeeded!");
            }
            catch (System.IO.IOException ioe)
            {
                Utilities.ConsoleLog("CachedRegisteredRegionEvents serialisation failed");
            }
        }

        /// <summary>
        /// Returns the cached string map. Any failure yields an empty dictionary and leaves the
        /// file in place.
        /// </summary>
        public static Dictionary<string, string> DeSerializeCachedRegisteredRegionEvents(Context context)
        {
            try
            {
                var serializeLocation = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                var filePath = Path.Combine(serializeLocation, cstrCachedRegisteredRegionEventsFile);

                if (File.Exists(filePath))
                {
                    using (Stream fs = File.Open(filePath, FileMode.Open))
                    {
                        BinaryFormatter bf = new BinaryFormatter();
                        Dictionary<string, string> cachedRegisteredRegionEvents = (Dictionary<string, string>)bf.Deserialize(fs);
                        return cachedRegisteredRegionEvents;
                    }
                }

                return new Dictionary<string, string>();
            }
            catch
            {
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Replaces the alert notifications file. NotificationAlert must be serializable, and a
        /// SerializationException is not caught here.
        /// </summary>
        public static void SerializeAlertNotifications(Context context, List<NotificationAlert> alerts)
        {
            var serializeLocation = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            var filePath = Path.Combine(serializeLocation, cstrAlertNotificationsFile);

            if (File.Exists(filePath))
                File.Delete(filePath);

            if (!Directory.Exists(serializeLocation))
                Directory.CreateDirectory(serializeLocation);

            try
            {
                using (Stream fs = File.Open(filePath, FileMode.Create))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize(fs, alerts);
                }
                Utilities.ConsoleLog("SerializeAlertNotifications serialisation succeeded!");
            }
            catch (System.IO.IOException ioe)
            {
                Utilities.ConsoleLog("SerializeAlertNotifications serialisation failed");
            }
        }

        /// <summary>
        /// Returns the saved alerts, or an empty list when the file is missing or cannot be read or
        /// cast. An unreadable file is kept.
        /// </summary>
        public static List<NotificationAlert> DeSerializeAlertNotifications(Context context)
        {
            try
            {
                var serializeLocation = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                var filePath = Path.Combine(serializeLocation, cstrAlertNotificationsFile);

                if (File.Exists(filePath))
                {
                    using (Stream fs = File.Open(filePath, FileMode.Open))
                    {
                        BinaryFormatter bf = new BinaryFormatter();
                        List<NotificationAlert> alerts = (List<NotificationAlert>)bf.Deserialize(fs);
                        return alerts;
                    }
                }

                return new List<NotificationAlert>();
            }
            catch
            {
                return new List<NotificationAlert>();
            }
        }
    }
}
