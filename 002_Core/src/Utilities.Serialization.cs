/*
 * Converts lists and dictionaries to and from JSON text with Json.NET, treating null or empty
 * input as an empty collection. Dictionaries of dictionaries are double-encoded: the outer
 * object's values are JSON strings, each holding one inner dictionary.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Core
{
    public class Serialization
    {
        public static IList<T> DeSerializeFromJson<T>(string data)
        {
            if (String.IsNullOrEmpty(data))
                return new List<T>();

            List<T> red = JsonConvert.DeserializeObject<List<T>>(data);
            return red;
        }

        public static Dictionary<T, TV> DeSerializeFromJson<T, TV>(string data)
        {
            if (String.IsNullOrEmpty(data))
                return new Dictionary<T, TV>();

            var result = JsonConvert.DeserializeObject<Dictionary<T, TV>>(data);

            return result;
        }

        /// <summary>
        /// Each outer value is read as a string first and then parsed as its own dictionary, so
        /// {"a":"{\"x\":1}"} becomes a → {x: 1}.
        /// </summary>
        public static Dictionary<T, Dictionary<TV, TX>> DeSerializeFromJson<T, TV, TX>(string data)
        {
            var result = new Dictionary<T, Dictionary<TV, TX>>();

            if (String.IsNullOrEmpty(data))
                return new Dictionary<T, Dictionary<TV, TX>>();

            var transform = JsonConvert.DeserializeObject<Dictionary<T, string>>(data);

            foreach (var item in transform)
            {
                result[item.Key] = JsonConvert.DeserializeObject<Dictionary<TV, TX>>(item.Value);
            }

            return result;
        }

        /// <summary>
        /// Null or empty input returns "" rather than "[]", and DeSerializeFromJson&lt;T&gt; reads
        /// "" back as an empty list.
        /// </summary>
        public static string SerializeToJson<T>(IList<T> data)
        {
            if (data == null || !data.Any())
                return string.Empty;

            return JsonConvert.SerializeObject(data);
        }

        /// <summary>
        /// Writes only the values that are Node, each in the form from ToJsonObject, into one
        /// array; the keys are not written.
        /// </summary>
        public static string SerializeToJson<T>(Dictionary<T, INode> data)
        {
            JArray jsonArray = new JArray();

            foreach (Node node in data.Values.OfType<Node>())
            {
                jsonArray.Add(node.ToJsonObject());
            }

            return ((JContainer)jsonArray).ToString();
        }

        public static string SerializeToJson<T, TV>(Dictionary<T, TV> data)
        {
            return JsonConvert.SerializeObject(data);
        }

        public static string SerializeToJson<T, TV, TX>(Dictionary<T, Dictionary<TV, TX>> data)
        {
            var transform = new Dictionary<string, string>();

            // The filter runs lazily while the loop adds entries, so when two keys give the same
            // ToString text, only the first is kept.
            foreach (var item in data.Where(item => !transform.ContainsKey(item.Key.ToString())))
            {
                transform[item.Key.ToString()] = JsonConvert.SerializeObject(item.Value);
            }

            var convert = JsonConvert.SerializeObject(transform);

            return convert;
        }
    }
}
