// Stand-in for the brand's content server: the command line.
//   Server [--port N] [--data FOLDER] [--quiet]
// --port 0 (the default) picks a free port; --data defaults to ./server-data, filled from the
// data shipped with the server the first time. Runs until Ctrl+C or SIGTERM.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            string data = "server-data";
            bool quiet = false;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port" when i + 1 < args.Length && int.TryParse(args[i + 1], out port):
                        i++;
                        break;
                    case "--data" when i + 1 < args.Length:
                        data = args[++i];
                        break;
                    case "--quiet":
                        quiet = true;
                        break;
                    default:
                        Console.Error.WriteLine("usage: Server [--port N] [--data FOLDER] [--quiet]");
                        return 2;
                }
            }

            using (var server = new ContentServer(data, port))
            {
                if (!quiet) server.Log = TextWriter.Synchronized(Console.Out);
                server.Start();
                Console.WriteLine("Content server for " + string.Join(", ", server.Brands.Keys) + " listening on " + server.BaseAddress);
                Console.WriteLine("Data folder: " + server.DataFolder);
                Console.WriteLine("Test user: phone " + ContentServer.TestPhoneNumber + ", PIN " + ContentServer.TestPin);

                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stop.Set(); }))
                    stop.Wait();
                Console.WriteLine("Stopping");
            }
            return 0;
        }
    }
}
