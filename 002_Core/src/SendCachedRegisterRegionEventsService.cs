/*
 * Sends cached region events to the server. Each start command runs
 * ProcessCachedRegisteredRegionEvents on the thread pool. That method posts the entries of the
 * application's CachedRegisterRegionEvents, in the dictionary's enumeration order, to the
 * RegisterRegionEvent endpoint through Communications.PerformRequest. Entries the server answers
 * with "OK" are removed, and the first empty or different reply stops the batch. Whatever remains
 * is then saved through Settings before the service stops itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Core;
using Newtonsoft.Json;

namespace Core
{
    [Service]
    public class SendCachedRegisterRegionEventsService : Service
    {

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // We want this service to continue running until it is explicitly stopped, so return sticky.
            Utilities.ConsoleLog("SendCachedRegisterRegionEventsService started");
            // This runs on a background thread and does network requests there while holding the lock.
            System.Threading.Tasks.Task.Run(() => ProcessCachedRegisteredRegionEvents());
            return StartCommandResult.Sticky;
        }

        public void ProcessCachedRegisteredRegionEvents()
        {
            CoreApplication app = (CoreApplication)this.Application;

            // The lock is held through all the network requests, so other code locking the cache
            // waits until the whole batch is sent.
            lock (app.CachedRegisterRegionEvents)
            {
                Utilities.ConsoleLog("SendCachedRegisterRegionEventsService: app.CachedRegisterRegionEvents start count:" + app.CachedRegisterRegionEvents.Count);

                // Keys are removed after the loop because a dictionary cannot be changed while it
                // is being enumerated.
                List<string> IDsToRemove = new List<string>();
                bool exitBecauseConnectionFailed = false;
                foreach (var kv in app.CachedRegisterRegionEvents)
                {
                   
                    // A failure ends the batch at the next entry. For example, with A, B and C
                    // cached, if A returns "OK" and B returns nothing, C is not sent: only A is
                    // removed, and B and C wait for the next run.
                    if (exitBecauseConnectionFailed)
                    {
                        break;
                    }

                    // Each cached value is a JSON object of string fields, which is sent as the
                    // request's post data.
                    Dictionary<string, string> post_data = JsonConvert.DeserializeObject<Dictionary<string, string>>(kv.Value);
                    string actionURL = string.Format("Galnora/ClientSupport/RegisterRegionEvent");
                    string response = Communications.PerformRequest(app, actionURL, post_data);

                    if (!string.IsNullOrEmpty(response))
                    {
                        IEnumerable<INode> o;
                        o = NodeFactory.FromJson(response);

                        // The response must parse to at least one node, and success requires the
                        // first node to be named "OK".
                        if (o.First().Name == "OK")
                        {
                            // Commit this later - if we commit it now and lose connectivity we lose it

                            IDsToRemove.Add(kv.Key);
                        }
                        else
                        {
                            exitBecauseConnectionFailed = true;
                        }
                    }
                    else
                    {
                        exitBecauseConnectionFailed = true;
                    }
                }

                IDsToRemove.ForEach(id =>
                    {
                        app.CachedRegisterRegionEvents.Remove(id);
                    });

                // The remaining cache is written out on another task, which may run after the lock
                // is released.
                System.Threading.Tasks.Task.Run(() => Settings.SerializeCachedRegisteredRegionEvents(app, app.CachedRegisterRegionEvents));
            }

            Utilities.ConsoleLog("SendCachedRegisterRegionEventsService: app.CachedRegisterRegionEvents end count:" + app.CachedRegisterRegionEvents.Count);
            Utilities.ConsoleLog("SendCachedRegisterRegionEventsService: complete");
            // Stops the service once the batch has been processed.
            base.StopSelf();
        }

        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            Utilities.ConsoleLog("SendCachedRegisterRegionEventsService stopped");
        }
    }
}
