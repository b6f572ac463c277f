/*
 * Fetches images ahead of use. Each start command spawns a thread that walks the application's
 * shared ImagePrefetchUriHashSet under a lock and downloads any URI whose file is not yet in the
 * personal data folder. It then removes the processed URIs from the set and stops the service.
 * Files are named by the MD5 of the URI plus ".png", so a URI always maps to the same file and an
 * existing file counts as already fetched.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using System.IO;
using System.Threading;

namespace Core
{
    [Service]
    public class ImagePrefetchService : Service
    {

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // We want this service to continue running until it is explicitly stopped, so return sticky.
            Utilities.ConsoleLog("ImagePrefetchService started");
            // Downloading starts on its own thread, so this returns at once.
            GetImages();
            return StartCommandResult.Sticky;
        }

        public void GetImages()
        {
            Thread t = new Thread(new ThreadStart(() =>
                {
                    CoreApplication app = (CoreApplication)this.Application;
                    string ApplicationDataDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

                    // The set is held for the whole run, including the downloads, so any other
                    // code locking it waits until every image is handled.
                    lock (app.ImagePrefetchUriHashSet)
                    {
                        Utilities.ConsoleLog("ImagePrefetchService: app.ImagePrefetchUriHashSet start count:" + app.ImagePrefetchUriHashSet.Count);
                        // Removals are collected here and applied after the walk, so the set is
                        // not changed while it is being enumerated.
                        System.Collections.Generic.HashSet<string> uriDownloaded = new System.Collections.Generic.HashSet<string>();

                        app.ImagePrefetchUriHashSet.ForEach(uri =>
                            {
                                Utilities.ConsoleLog("ImagePrefetchService: getting image:" + uri);
                                string FilenameOnClient = Utilities.Security.GenerateMD5(uri) + ".png";
                                string Path = System.IO.Path.Combine(ApplicationDataDirectory, FilenameOnClient);
                                FileInfo file = new FileInfo(Path);

                                if (!file.Exists)
                                {
                                    try
                                    {
                                        var wc = new System.Net.WebClient();
                                        var bytes = wc.DownloadData(uri);
                                        System.IO.File.WriteAllBytes(Path, bytes);
                                        uriDownloaded.Add(uri);
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failed download is still marked as done, so it is
                                        // dropped from the set and not retried by later runs
                                        // unless the URI is added again.
                                        uriDownloaded.Add(uri);
                                    }
                                }
                                else
                                {
                                    // A file already on disk is treated as fetched, and its URI is
                                    // removed without a download.
                                    uriDownloaded.Add(uri);
                                }
                            });

                        uriDownloaded.ForEach(uri =>
                            {
                                app.ImagePrefetchUriHashSet.Remove(uri);
                            });
                    }  

                    Utilities.ConsoleLog("ImagePrefetchService: app.ImagePrefetchUriHashSet end count:" + app.ImagePrefetchUriHashSet.Count);
                    Utilities.ConsoleLog("ImagePrefetchService: complete");
                    // Called from the worker thread once the set has been processed.
                    base.StopSelf();

                }));

            t.Start();
        }

        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            Utilities.ConsoleLog("ImagePrefetchService stopped");
        }

    }
}
