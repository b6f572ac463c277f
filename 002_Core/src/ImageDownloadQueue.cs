/*
 * Downloads images into an on-disk cache through a task factory whose scheduler is built with a
 * concurrency level of four, and returns the cached path when the file already exists. Queue
 * hashes the URL into a file name. If that file is missing and the device is connected, it records
 * the URL in a job list guarded by a static lock and starts a task. The task decodes the bytes,
 * writes a PNG to a temp file and moves it into place. It then removes the URL from the list and
 * broadcasts the URL and cache path.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Collections.Generic;

using Android.App;
using Android.Gms.Identity.Intents;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Content;
using Android.Content.PM;

namespace Core
{
    public class ImageDownloadQueue
    {
        /// <summary>
        /// URLs with a download queued or running, read and changed only under syncQueue, so the
        /// same URL is not queued twice while one is pending.
        /// </summary>
        List<String> listJobs;

        LimitedConcurrencyLevelTaskScheduler scheduler;
        TaskFactory taskFactory;

        CoreApplication parentApp;

        string appCachePath;

        public ImageDownloadQueue(CoreApplication _parentApp)
        {
            this.listJobs = new List<string>();
            this.scheduler = new LimitedConcurrencyLevelTaskScheduler(4);
            this.taskFactory = new TaskFactory(scheduler);
            this.parentApp = _parentApp;

            this.appCachePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
        
        }


        /// <summary>
        /// Returns a path only on a cache hit. It returns null when a download is started, when one
        /// is already pending, or when the device is offline, so callers learn of new files only
        /// through the broadcast.
        /// </summary>
        internal string Queue(ABS_Browser_Activity _activity, string URL)
        {
            string strCacheFile = GenerateCachedFilePath(URL, appCachePath);
            if (File.Exists(strCacheFile))
            {
                return strCacheFile;
            }
            else if (Utilities.DeviceIsConnected(_activity) == Utilities.DeviceConnectionStatus.Connected)
            {
                lock (syncQueue)
                {
                    if (listJobs.Contains(URL))
                    {
                        Utilities.ConsoleLog(URL + " already in image download queue");
                        return null;
                    }
                    else
                    {
                        listJobs.Add(URL);
                        Utilities.ConsoleLog("Added " + URL + " to image download queue");
                    }
                }

                this.taskFactory.StartNew(() =>
                {
                    DownloadImage(URL, strCacheFile, appCachePath);
                    lock (syncQueue)
                    {
                        listJobs.Remove(URL);
                    }
                    Intent broadcast = new Intent("net.galnora.chargeyourcar.ImageDownloaded");
                    broadcast.PutExtra("URL", URL);
                    broadcast.PutExtra("CachedFile", strCacheFile);
                    parentApp.SendBroadcast(broadcast);
                });
            }

            return null;
        }

        string GenerateCachedFilePath(string URL, string CachePath)
        {
            // Hashing the URL gives a fixed-length name, and the same URL always maps to the same
            // cache file.
            string strCacheFileName = Utilities.Security.GenerateMD5(URL) + ".png";
            return Path.Combine(CachePath, strCacheFileName);


        }

        void DownloadImage(string URL, string CacheFile, string CachePath)
        {
            try
            {
                byte[] image = Communications.DownloadFile(URL);

                // The file may have appeared since Queue checked for it. An existing file is kept
                // and the downloaded bytes are dropped.
                if (!File.Exists(CacheFile))
                {
                    Bitmap bitmap = BitmapFactory.DecodeByteArray(image, 0, image.Length);
                    if (bitmap == null)
                    {
                        Utilities.ConsoleLog("Error decoding image '" + URL + "'");
                        return;
                    }

                    if (!Directory.Exists(CachePath))
                        Directory.CreateDirectory(CachePath);

                    // The PNG is written to a temp file and moved only after compression succeeds,
                    // so the cache path never holds a partial file that Queue would return as a
                    // hit.
                    string tempFile = CacheFile + ".tmp";
                    bool compressed;
                    using (var stream = new FileStream(tempFile, FileMode.Create))
                    {
                        compressed = bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
                        stream.Flush();
                        stream.Close();

                    }
                    if (compressed)
                        File.Move(tempFile, CacheFile);
                    else
                        File.Delete(tempFile);
                }

            }
            catch (Exception e)
            {
                // Errors are logged and swallowed. The calling task still removes the URL from
                // listJobs and sends the broadcast.
                Utilities.ConsoleLog("Error downloading image '" + URL + "': " + e.Message);
            }
        }

        /// <summary>
        /// Static, so one lock is shared by every instance even though each instance has its own
        /// listJobs.
        /// </summary>
        static object syncQueue = new object();

    }


}
