// Stand-in for the brand's content server: the HTTP side on 127.0.0.1 and the endpoint table.
// Start it in-process (new ContentServer(dataFolder, port).Start(); BaseAddress is what the app's
// TestServerAddress takes) or from the command line (Program.cs).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    /// <summary>An answer: status, content type and body.</summary>
    public class Reply
    {
        public int Status = 200;
        public string ContentType = "application/json; charset=utf-8";
        public byte[] Body;
        public string FilePath;

        public static Reply Nodes(IEnumerable<JObject> nodes)
        {
            return new Reply { Body = Encoding.UTF8.GetBytes(new JArray(nodes).ToString(Formatting.None)) };
        }

        public static Reply Nodes(params JObject[] nodes) => Nodes((IEnumerable<JObject>)nodes);

        public static Reply Error(string message) => Nodes(Server.Nodes.Error(message));

        public static Reply Raw(string text, int status = 200)
        {
            return new Reply { Status = status, ContentType = "text/plain; charset=utf-8", Body = Encoding.UTF8.GetBytes(text) };
        }

        public static Reply NotFound(string what)
        {
            var reply = Error(what);
            reply.Status = 404;
            return reply;
        }
    }

    public class ContentServer : IDisposable
    {
        /// <summary>The user the shipped data folder holds, with two tickets ready to use and one expired.</summary>
        public const string TestPhoneNumber = "447700900123";
        public const string TestPin = "1234";

        readonly Dictionary<string, Func<ServerRequest, Reply>> routes = new Dictionary<string, Func<ServerRequest, Reply>>(StringComparer.OrdinalIgnoreCase);
        HttpListener listener;
        Task loop;
        int requestedPort;

        public string DataFolder { get; }
        public int Port { get; private set; }
        /// <summary>"http://127.0.0.1:&lt;port&gt;/": the app appends its relative URLs to it.</summary>
        public string BaseAddress => "http://127.0.0.1:" + Port + "/";
        public DataStore Store { get; }
        public Dictionary<string, Brand> Brands { get; } = new Dictionary<string, Brand>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Where to write one line per request (null: nowhere).</summary>
        public TextWriter Log { get; set; }

        /// <param name="dataFolder">Holds the brands and what the server keeps (users, tickets...). When it has no
        /// brands yet, the data shipped with the server is copied into it; null makes a fresh temporary one.</param>
        /// <param name="port">The port on 127.0.0.1; 0 picks a free one.</param>
        public ContentServer(string dataFolder, int port = 0)
        {
            if (string.IsNullOrEmpty(dataFolder))
                dataFolder = Path.Combine(Path.GetTempPath(), "content-server-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            DataFolder = Path.GetFullPath(dataFolder);
            requestedPort = port;
            Store = new DataStore(DataFolder);

            routes["ping"] = DeviceEndpoints.Ping;
            routes["Galnora/Authentication/SanitisePhoneNumber"] = Accounts.SanitisePhoneNumber;
            routes["Galnora/Authentication/AuthenticateUser"] = Accounts.AuthenticateUser;
            routes["ep/galnora/register-user"] = Accounts.RegisterUser;
            routes["Galnora/Accounts/GetAccountEditor"] = Accounts.GetAccountEditor;
            routes["Galnora/ClientSupport/GetAuthenticationForm"] = Accounts.GetAuthenticationForm;
            routes["Clients/Sample/GoogleOAuth2Test"] = SocialLogin.GoogleToken;
            routes["Galnora/Authentication/GoogleSignIn"] = SocialLogin.GoogleSignIn;

            routes["Galnora/ClientSupport/GetBrandContent"] = ContentEndpoints.GetBrandContent;
            routes["Galnora/ClientSupport/GetNodesWithNode"] = ContentEndpoints.GetNodesWithNode;
            routes["ep/galnora/search-for-services"] = ContentEndpoints.SearchForServices;
            routes["ep/galnora/add-service-bookmark"] = ContentEndpoints.AddBookmark;
            routes["ep/galnora/remove-service-bookmark"] = ContentEndpoints.RemoveBookmark;
            routes["ep/galnora/get-wallet-addition-form"] = ContentEndpoints.GetWalletAdditionForm;
            routes["Galnora/ClientSupport/GetWidgetContent"] = ContentEndpoints.GetWidgetContent;
            routes["Galnora/ClientSupport/GetAvailableLanguages"] = ContentEndpoints.GetAvailableLanguages;
            routes["Galnora/ClientSupport/GetLocalisedResources"] = ContentEndpoints.GetLocalisedResources;
            // part URIs that the brand's content points at (part://Brand.Node?id=x -> Brand/Node?id=x)
            routes["Brand/Node"] = ContentEndpoints.NodeByID;
            routes["Brand/Search"] = ContentEndpoints.SearchPage;
            routes["Brand/Bookmarks"] = ContentEndpoints.BookmarksPage;
            routes["Brand/ChargePoints"] = ContentEndpoints.ChargePointsNear;
            routes["Brand/Scan"] = Tickets.ScanWithPicker;
            routes["Brand/Basket"] = Workflows.BasketPage;
            routes["Brand/Pay"] = Payments.Pay;
            routes["Brand/PaymentSetup"] = Payments.PaymentSetup;
            routes["Brand/ReportFault"] = FaultReports.ReportFault;

            routes["Workflows/HandleEventWithNode"] = Workflows.HandleEventWithNode;
            routes["Workflows/HandleEvent"] = Workflows.HandleEvent;

            routes["Galnora/ClientSupport/GetTickets"] = Tickets.GetTickets;
            routes["Galnora/ClientSupport/ActivateTicket"] = Tickets.ActivateTicket;
            routes["Galnora/ClientSupport/SetTicketTimeout"] = Tickets.SetTicketTimeout;
            routes["Galnora/ClientSupport/RequestVoucherUnlock"] = Tickets.RequestVoucherUnlock;
            routes["Galnora/ClientSupport/HandleScannedBarcode"] = Tickets.HandleScannedBarcode;

            routes["Galnora/ClientSupport/CheckIn"] = DeviceEndpoints.CheckIn;
            routes["Galnora/ClientSupport/UpdatePushToken"] = DeviceEndpoints.UpdatePushToken;
            routes["Galnora/ClientSupport/StoreDeviceIDFA"] = DeviceEndpoints.StoreDeviceIDFA;
            routes["Galnora/ClientSupport/GetRegionsForMonitoring"] = DeviceEndpoints.GetRegionsForMonitoring;
            routes["Galnora/ClientSupport/RegisterRegionEvent"] = DeviceEndpoints.RegisterRegionEvent;
            routes["Clients/Telnovia/AlertTriggered"] = DeviceEndpoints.AlertTriggered;
        }

        /// <summary>The data that ships with the server: Data/ beside its assembly.</summary>
        public static string ShippedDataFolder
        {
            get
            {
                var beside = Path.Combine(Path.GetDirectoryName(typeof(ContentServer).Assembly.Location) ?? AppContext.BaseDirectory, "Data");
                return Directory.Exists(beside) ? beside : Path.Combine(AppContext.BaseDirectory, "Data");
            }
        }

        public void Start()
        {
            if (listener != null) return;
            if (!Directory.Exists(Path.Combine(DataFolder, "brands")))
                CopyFolder(ShippedDataFolder, DataFolder);
            LoadBrands();

            for (int attempt = 0; ; attempt++)
            {
                // Started again (after Stop), it listens where it did before.
                Port = requestedPort != 0 ? requestedPort : attempt == 0 && Port != 0 ? Port : FreePort();
                var candidate = new HttpListener();
                candidate.Prefixes.Add(BaseAddress);
                try
                {
                    candidate.Start();
                    listener = candidate;
                    break;
                }
                catch (HttpListenerException) when (requestedPort == 0 && attempt < 5)
                {
                    candidate.Close();
                }
            }
            loop = Task.Run(Listen);
        }

        public void Stop()
        {
            var current = listener;
            listener = null;
            if (current == null) return;
            try { current.Stop(); current.Close(); } catch (ObjectDisposedException) { }
            try { loop?.Wait(2000); } catch (AggregateException) { }
        }

        public void Dispose() => Stop();

        void LoadBrands()
        {
            Brands.Clear();
            foreach (var folder in Directory.GetDirectories(Path.Combine(DataFolder, "brands")))
            {
                var brand = Brand.Load(folder);
                Brands[brand.Key] = brand;
            }
            if (Brands.Count == 0) throw new InvalidDataException("No brand in " + DataFolder);
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public static void CopyFolder(string from, string to)
        {
            if (!Directory.Exists(from)) throw new DirectoryNotFoundException("The server's data is missing: " + from);
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }

        async Task Listen()
        {
            var current = listener;
            while (current != null && current.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await current.GetContextAsync();
                }
                catch (Exception) when (listener == null || !current.IsListening)
                {
                    return;
                }
                catch (HttpListenerException)
                {
                    continue;
                }
                _ = Task.Run(() => Serve(context));
            }
        }

        void Serve(HttpListenerContext context)
        {
            Reply reply;
            ServerRequest request = null;
            try
            {
                request = ServerRequest.Read(this, context.Request);
                reply = Answer(request);
            }
            catch (Exception ex)
            {
                reply = Reply.Error("The server could not handle the request: " + ex.Message);
                reply.Status = 500;
                Log?.WriteLine("error: " + ex);
            }
            Log?.WriteLine(reply.Status + " " + (request?.ToString() ?? context.Request.Url.AbsolutePath));
            try
            {
                var response = context.Response;
                response.StatusCode = reply.Status;
                response.ContentType = reply.ContentType;
                var body = reply.FilePath != null ? File.ReadAllBytes(reply.FilePath) : reply.Body ?? new byte[0];
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
                response.Close();
            }
            catch (Exception ex) when (ex is HttpListenerException || ex is IOException || ex is ObjectDisposedException)
            {
            }
        }

        /// <summary>Works out the brand and the user, then runs the endpoint.</summary>
        public Reply Answer(ServerRequest request)
        {
            request.Brand = BrandFor(request);
            Accounts.ResolveUser(request);
            return Dispatch(request);
        }

        public Reply Dispatch(ServerRequest request)
        {
            if (routes.TryGetValue(request.Path, out var handler)) return handler(request);
            if (request.Path.StartsWith("media/", StringComparison.OrdinalIgnoreCase)) return Media(request);
            return Reply.NotFound("There is no endpoint " + request.Path);
        }

        /// <summary>
        /// Follows a part URI the way the app does (part://A.B.C?q -> A/B/C?q) and answers it
        /// within the same request.
        /// </summary>
        public Reply FollowPartUri(ServerRequest request, string uri)
        {
            var text = uri ?? string.Empty;
            if (text.StartsWith("part://", StringComparison.OrdinalIgnoreCase)) text = text.Substring(7);
            var question = text.IndexOf('?');
            var path = question < 0 ? text : text.Substring(0, question);
            var query = question < 0 ? new NameValueCollection() : HttpUtility.ParseQueryString(text.Substring(question + 1));
            return Dispatch(request.For(path, query));
        }

        Brand BrandFor(ServerRequest request)
        {
            var package = request.Package;
            if (!string.IsNullOrEmpty(package) && Brands.TryGetValue(package, out var brand)) return brand;
            // A single brand answers whatever package the app has.
            return Brands.Values.First();
        }

        Reply Media(ServerRequest request)
        {
            var name = Path.GetFileName(request.Path.Substring("media/".Length));
            var path = Path.Combine(request.Brand.MediaFolder, name);
            // Pictures are kept as base64 text beside the other data files.
            if (!File.Exists(path) && File.Exists(path + ".b64"))
                return new Reply { ContentType = "image/png", Body = Convert.FromBase64String(File.ReadAllText(path + ".b64").Trim()) };
            if (string.IsNullOrEmpty(name) || !File.Exists(path)) return Reply.NotFound("No such file " + name);
            string type;
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".png": type = "image/png"; break;
                case ".jpg": case ".jpeg": type = "image/jpeg"; break;
                case ".html": type = "text/html; charset=utf-8"; break;
                default: type = "application/octet-stream"; break;
            }
            return new Reply { ContentType = type, FilePath = path };
        }
    }
}
