using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Core
{
    /// <summary>
    /// Small helpers the app calls as extension methods on collections, JSON objects and strings.
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// Runs the action for each element in order. The sequence is read once, so a lazy query
        /// is evaluated as it goes.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            if (source == null || action == null) return;
            foreach (T item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// The property names of a JSON object, in document order. A snapshot is returned, so
        /// callers may change the object while walking the keys.
        /// </summary>
        public static IEnumerable<string> Keys(this JObject obj)
        {
            if (obj == null) return Enumerable.Empty<string>();
            return obj.Properties().Select(p => p.Name).ToList();
        }

        /// <summary>
        /// "#RRGGBB" or "#AARRGGBB" to a colour; anything unreadable gives black.
        /// </summary>
        public static Android.Graphics.Color GetColorFromHexString(this string hexColour)
        {
            return Utilities.GetColorFromHexString(hexColour);
        }

        /// <summary>Most entries the app's persisted log keeps; older ones are dropped first.</summary>
        public const int MaxLogItems = 500;

        /// <summary>
        /// Writes a line to the console and adds it to the app's persisted log (LogItems, saved with
        /// Settings.SerializeLogItem).
        /// </summary>
        public static void Log(this CoreApplication app, string message)
        {
            Utilities.ConsoleLog(message);
            if (app == null) return;
            try
            {
                if (app.LogItems == null) app.LogItems = new List<LogItem>();
                List<LogItem> snapshot;
                lock (app.LogItems)
                {
                    app.LogItems.Add(new LogItem("app", message));
                    while (app.LogItems.Count > MaxLogItems) app.LogItems.RemoveAt(0);
                    snapshot = app.LogItems.ToList();
                }
                Settings.SerializeLogItem(app, snapshot);
            }
            catch (Exception ex)
            {
                Utilities.ConsoleLog("Log not saved: " + ex.Message);
            }
        }
    }
}
