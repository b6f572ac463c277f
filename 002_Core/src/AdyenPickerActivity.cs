/*
 * Hosts the Adyen payment data entry fragment for one form node and drives a single payment
 * request through the Adyen SDK callbacks. OnCreate finds the node from the intent's
 * "NodeAdyenPickerID" extra, copies its API key, setup URI and target URI, builds the listener and
 * shows the fragment. When onPaymentRequested is called, any earlier request is cancelled and a
 * new PaymentRequest starts with that listener. The listener stores the token in app.FormValues,
 * fetches payment data from a URL derived from the setup URI and hands it back to the SDK. A
 * processed result goes to verifyPaymentOnServer, which fetches nodes from the target URI and
 * opens the first one; both callbacks compare against the shared paymentRequest field.
 */
using Android.Widget;
using Android.OS;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Runtime;
using System;
using System.Linq;
using System.Text;
using Android.Graphics;
using Android.Locations;
using Android.Content.PM;
using Android.Support.V7.App;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using Java.Util.Zip;
using Android.Media;
using ZXing;
using ZXing.Common;
using ZXing.Mobile;
using ZXing.QrCode;
using Android.Net;
using Java.Net;
using Com.Adyen.Core;
using Com.Adyen.Core.Exceptions;
using Org.Json;
using Com.Adyen.Core.Models;
using Com.Adyen.Core.Services;
using Com.Adyen.Core.Interfaces;
using Android.Util;
using Org.Apache.Http.Util;

namespace Core
{
    public class AdyenPickerActivity : Base_ActionBarActivity, PaymentDataEntryFragment.PaymentRequestListener
    {
        public CoreApplication app;
        private const string TAG = "AdyenPickerActivity";
        private Node.FormControls.AdyenPicker nodeAdyenPicker;
        string strNodeAdyenPickerID;
        string strApiKey;
        string strSetupUri;
        string strTargetUri;
        PaymentSetupRequest paymentSetupRequest;
        /// <summary>
        /// The request now in flight. It is replaced on each onPaymentRequested and compared by
        /// reference in both listener callbacks.
        /// </summary>
        PaymentRequest paymentRequest;
        PaymentRequestListener paymentRequestListener;
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            app = (CoreApplication)this.Application;

            strNodeAdyenPickerID = this.Intent.GetStringExtra("NodeAdyenPickerID");
            nodeAdyenPicker = (Node.FormControls.AdyenPicker)NodeStore.NodeWithID(strNodeAdyenPickerID);
            // The key and URIs are only copied when the lookup finds a node; otherwise they keep
            // their default null.
            if (nodeAdyenPicker != null)
            {
                strApiKey = nodeAdyenPicker.APIKey;
                strSetupUri = nodeAdyenPicker.SetupUri;
                strTargetUri = nodeAdyenPicker.TargetUri;
            }
            // The SDK calls these delegates through the Java-bound PaymentRequestListener adapter
            // defined below, once this listener is passed to a PaymentRequest.
            paymentRequestListener = new PaymentRequestListener
            {
                PaymentDataRequested = (request, token, paymentDataCallback) =>
                {
                    // Reference comparison: a callback for a request that has since been replaced
                    // or cancelled is dropped here.
                    if (paymentRequest != request)
                    {
                        Log.Debug(TAG, "onPaymentDataRequested(): This is not the payment request that we created.");
                        return;
                    }

                    // The token is kept under the node's ID until verifyPaymentOnServer overwrites
                    // it with the payment payload.
                    app.FormValues[nodeAdyenPicker.ID] = token;
                    string url;
                    if (strSetupUri.Contains("?"))
                    {
                        string[] arrSplitQuestionMark = strSetupUri.Split('?');
                        string host = arrSplitQuestionMark[0];
                        // Drops the first seven characters of the part before '?' and turns dots
                        // into slashes. For example "0123456a.b?k=v" gives host "0123456a.b", then
                        // "a/b", then url "a/b?k=v".
                        string slugFixed = host.Substring(7, host.Length - 7).Replace('.', '/');
                        url = slugFixed + "?" + arrSplitQuestionMark[1];
                    }
                    else
                    {
                        url = strSetupUri.Substring(7, strSetupUri.Length - 7).Replace('.', '/');
                    }
                    // "format=raw" is added as a further query parameter (the first when there is none).
                    Communications.PerformRequestAsync(this, url + (url.Contains("?") ? "&" : "?") + "format=raw", null, payment =>
                     {
                         // The response string is encoded as ASCII bytes for the SDK; .NET's ASCII
                         // encoder turns any non-ASCII character into '?'.
                         var data = Encoding.ASCII.GetBytes(payment);

                         paymentDataCallback.CompletionWithPaymentData(data);
                     }, ex =>
                     {
                         // A failed fetch cancels the current request rather than returning data
                         // to the SDK.
                         paymentRequest.Cancel();
                     });
                },
                PaymentResult = (request, paymentResult) =>
                {
                    if (paymentRequest != request)
                    {
                        Log.Debug(TAG, "onPaymentResult(): This is not the payment request that we created.");
                    }
                    else
                    {
                        // Only a processed result is verified. Any other result shows a toast and
                        // closes the activity.
                        if (paymentResult.IsProcessed)
                        {
                            verifyPaymentOnServer(paymentResult.Payment.Payload);
                            return;
                        }

                        // Toast and Finish are posted to the UI thread because this callback runs
                        // outside the activity's own UI code.
                        RunOnUiThread(() =>
                        {
                            Toast.MakeText(this, "An error occurred processing the payment", ToastLength.Short).Show();
                            this.Finish();
                        });
                    }
                }
            };

            // The fragment replaces the whole content root. CommitAllowingStateLoss lets the
            // commit go ahead even if the activity state has already been saved.
            RunOnUiThread(() =>
            {
                PaymentDataEntryFragment fragment = new PaymentDataEntryFragment();
                SupportFragmentManager.BeginTransaction()
                    .Replace(Android.Resource.Id.Content, fragment)
                    .CommitAllowingStateLoss();
            });
        }

        /// <summary>
        /// The payload replaces the token in app.FormValues under the same node ID, and then the
        /// target URI fetch runs. On success the first returned node opens and this activity
        /// finishes; on failure a toast is shown and this activity finishes.
        /// </summary>
        public void verifyPaymentOnServer(string paymentPayload)
        {
            // Shown as not cancelable; HideProgress clears it on success, on failure, or when the
            // activity pauses.
            ShowProgress(app.Localisation.GetStringWithKey("PleaseWait"), false);

            string encodedValue = paymentPayload;
            app.FormValues[nodeAdyenPicker.ID] = encodedValue;

            NodeFactory.FetchNodesWithPartUri(this, strTargetUri, async nodes =>
            {
                // With an empty node list neither branch runs, so the progress view stays and the
                // activity stays open.
                if (nodes.Count() > 0)
                {
                    // Awaited so the fetched nodes are in the store before the browser activity
                    // starts with the first node's ID.
                    await app.NodeStore.Add(nodes, true);

                    RunOnUiThread(() =>
                    {
                        Intent intent = new Intent();
                        intent.SetClass(this, typeof(Core.ABS_Browser_Activity));
                        intent.PutExtra("NodeID", nodes.FirstOrDefault().ID);
                        intent.AddFlags(ActivityFlags.NewTask);
                        StartActivity(intent);
                        HideProgress();
                        Finish();
                    });
                }
            }, ex =>
            {
                RunOnUiThread(() =>
                {
                    Toast.MakeText(this, "An error occurred when Core Engine tried to process the payment with Adyen", ToastLength.Short).Show();
                    HideProgress();
                    Finish();
                });
            });
        }

        bool activityIsActive = false;
        /// <summary>
        /// Hiding progress on pause means a progress view shown before pausing is gone when the
        /// activity comes back.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            activityIsPaused = true;
            HideProgress();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Each call cancels the previous request before starting a new one, so at most one request
        /// is left running from this activity.
        /// </summary>
        public void onPaymentRequested(PaymentSetupRequest paymentSetupRequest)
        {
            this.paymentSetupRequest = paymentSetupRequest;

            // Cancel any existing payment request
            if (paymentRequest != null)
            {
                paymentRequest.Cancel();
            }

            paymentRequest = new PaymentRequest(this, paymentRequestListener);
            paymentRequest.Start();
        }

        /// <summary>
        /// Posted to the UI thread and skipped while finishing. If either view is missing from the
        /// layout nothing changes, and a null or empty message leaves the message text as it was.
        /// </summary>
        public void ShowProgress(string Message, bool IsCancelable)
        {
            RunOnUiThread(() =>
            {
                if (IsFinishing)
                    return;

                FrameLayout layoutProgressView = (FrameLayout)this.FindViewById(Resource.Id.layoutProgressView);
                TextView progressMsg = (TextView)this.FindViewById(Resource.Id.progressMessage);
                if (layoutProgressView != null && progressMsg != null)
                {
                    if (Message != null && Message.Length > 0)
                    {
                        progressMsg.Text = Message;
                        progressMsg.Visibility = ViewStates.Visible;
                    }
                    layoutProgressView.Visibility = ViewStates.Visible;
                }
            });
        }

        public void HideProgress()
        {
            RunOnUiThread(() =>
            {
                if (IsFinishing)
                    return;

                FrameLayout layoutProgressView = (FrameLayout)this.FindViewById(Resource.Id.layoutProgressView);
                TextView progressMsg = (TextView)this.FindViewById(Resource.Id.progressMessage);
                if (layoutProgressView != null && progressMsg != null)
                {
                    progressMsg.Visibility = ViewStates.Gone;
                    layoutProgressView.Visibility = ViewStates.Gone;
                }
            });
        }

        /// <summary>
        /// Adapts the Java callback interface to two C# delegates. An unset delegate makes that
        /// callback a no-op.
        /// </summary>
        public class HttpResponseCallback : Java.Lang.Object, Com.Adyen.Core.Interfaces.IHttpResponseCallback
        {
            public Action<byte[]> Success;
            public Action<Java.Lang.Throwable> Failure;

            public void OnFailure(Java.Lang.Throwable p0)
            {
                Failure?.Invoke(p0);
            }

            public void OnSuccess(byte[] p0)
            {
                Success?.Invoke(p0);
            }
        }

        /// <summary>
        /// Forwards the SDK's Java callbacks to the delegates assigned in OnCreate. An unset
        /// delegate is skipped through the null-conditional invoke.
        /// </summary>
        public class PaymentRequestListener : Java.Lang.Object, Com.Adyen.Core.Interfaces.IPaymentRequestListener
        {
            public Action<PaymentRequest, string, IPaymentDataCallback> PaymentDataRequested;

            public Action<PaymentRequest, PaymentRequestResult> PaymentResult;

            public void OnPaymentDataRequested(PaymentRequest p0, string p1, IPaymentDataCallback p2)
            {
                PaymentDataRequested?.Invoke(p0, p1, p2);
            }

            public void OnPaymentResult(PaymentRequest p0, PaymentRequestResult p1)
            {
                PaymentResult?.Invoke(p0, p1);
            }
        }

    }
}
