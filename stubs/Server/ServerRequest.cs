// Stand-in for the brand's content server: one request as Communications.PerformRequest sends it.
// POST, form-urlencoded, deflated (Content-Encoding: deflate, raw RFC 1951); the "format" header
// asks for "flatjson" or "raw"; c3-* headers (userauth, capabilities, inregions, language...) and
// c3-* body fields (clienttime, deviceid, controlvals, bucketids, bucket-<id>, userlat/long).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Server
{
    public class ServerRequest
    {
        public ContentServer Server { get; private set; }
        public string Method { get; private set; }
        /// <summary>The endpoint, without the leading slash or the query, e.g. "Galnora/ClientSupport/CheckIn".</summary>
        public string Path { get; private set; }
        public NameValueCollection Query { get; private set; }
        public NameValueCollection Form { get; private set; }
        public NameValueCollection Headers { get; private set; }
        /// <summary>The app's form values (c3-controlvals), keyed by the control node's ID.</summary>
        public Dictionary<string, string> Controls { get; private set; }
        public Brand Brand { get; set; }
        /// <summary>The logged-in user, when c3-userauth holds a valid token.</summary>
        public UserRecord User { get; set; }
        public string AuthToken { get; set; }
        /// <summary>True when a c3-userauth header came but did not match a live token.</summary>
        public bool AuthRejected { get; set; }
        /// <summary>Why the token c3-userauth named was revoked, when it was (AuthTokenRecord.Revoked).</summary>
        public string AuthRevoked { get; set; }

        public string BaseAddress => Server.BaseAddress;

        public static ServerRequest Read(ContentServer server, HttpListenerRequest request)
        {
            var result = new ServerRequest
            {
                Server = server,
                Method = request.HttpMethod,
                Headers = request.Headers,
                Query = HttpUtility.ParseQueryString(request.Url.Query),
            };
            result.Path = NormalisePath(Uri.UnescapeDataString(request.Url.AbsolutePath));

            byte[] body;
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                body = memory.ToArray();
            }
            if (body.Length > 0 && (request.Headers["Content-Encoding"] ?? string.Empty).Equals("deflate", StringComparison.OrdinalIgnoreCase))
                body = Inflate(body);
            result.Form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));
            result.Controls = ParseControls(result.Form["c3-controlvals"]);
            return result;
        }

        /// <summary>
        /// The same request for another endpoint: a part URI (part://A.B.C?q) the server follows
        /// itself, with the URI's query added.
        /// </summary>
        public ServerRequest For(string path, NameValueCollection query)
        {
            var copy = (ServerRequest)MemberwiseClone();
            copy.Path = NormalisePath(path);
            copy.Query = new NameValueCollection(query);
            copy.queryFirst = true;
            return copy;
        }

        /// <summary>"/A/B/C" and, as AlertTriggered sends it, "A.B.C" both become "A/B/C".</summary>
        public static string NormalisePath(string path)
        {
            path = (path ?? string.Empty).Trim().TrimStart('/');
            if (path.IndexOf('/') < 0 && path.IndexOf('.') > 0) path = path.Replace('.', '/');
            return path;
        }

        /// <summary>Raw RFC 1951, as the app sends it.</summary>
        static byte[] Inflate(byte[] body)
        {
            using (var stream = new DeflateStream(new MemoryStream(body), CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                stream.CopyTo(output);
                return output.ToArray();
            }
        }

        static Dictionary<string, string> ParseControls(string text)
        {
            var controls = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(text)) return controls;
            var values = HttpUtility.ParseQueryString(text);
            foreach (string key in values.AllKeys)
                if (key != null) controls[key] = values[key];
            return controls;
        }

        bool queryFirst;

        /// <summary>A body field, else a query field, else ""; for a part URI followed within a request, its own query first.</summary>
        public string this[string name] => (queryFirst ? Query[name] ?? Form[name] : Form[name] ?? Query[name]) ?? string.Empty;

        public string Header(string name) => Headers?[name] ?? string.Empty;

        public string Control(string id) => id != null && Controls.TryGetValue(id, out var value) ? value ?? string.Empty : string.Empty;

        public string DeviceID => this["c3-deviceid"];

        public string Language => Header("c3-language");

        public string UserAgent => Header("User-Agent");

        /// <summary>
        /// The app's package, the brand key: the last item in the user agent's brackets
        /// ("Core/42 (Android; Pixel; Android 8.0; package.name)"), else a brand/AppBrand/Package field.
        /// </summary>
        public string Package
        {
            get
            {
                var match = Regex.Match(UserAgent, @"\(([^)]*)\)");
                if (match.Success)
                {
                    var last = match.Groups[1].Value.Split(';').Last().Trim();
                    if (last.Length > 0 && last.Contains(".") && !last.StartsWith("Android")) return last;
                }
                foreach (var name in new[] { "brand", "AppBrand", "Package" })
                    if (!string.IsNullOrEmpty(this[name])) return this[name];
                return string.Empty;
            }
        }

        public override string ToString()
        {
            return Method + " /" + Path + (User != null ? " [" + User.ID + "]" : string.Empty);
        }
    }
}
