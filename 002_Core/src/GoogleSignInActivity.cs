/*
 * Signs a user in with Google for a social login picker node and turns the result into a stored
 * credential. OnCreate finds the picker by the ID passed in the launching intent. Only when the
 * provider is Google and both client tags are present does it build a sign-in client that asks for
 * a server auth code and email, and then start the sign-in screen. OnActivityResult sends the
 * returned code, with the picker's client ID and secret, to a server endpoint and parses the
 * access token and lifetime into JSON. That JSON is stored in the application's form values under
 * the picker's ID before ProcessAuthCreds fetches the picker's target URI and opens the next
 * screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Accounts;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Gms.Common;
using Android.Gms.Auth.Api;
using Android.Gms.Common.Apis;
using Android.Gms.Auth.Api.SignIn;

using static Core.Node.Internal;
using static Core.Node.FormControls;

using Xamarin.Auth;

using Android.Support.V4.Content;
using Newtonsoft.Json.Linq;
using System.Net;
using Newtonsoft.Json;
using Core;
using System.Text;


namespace Core
{
    [Activity  (Label = "GoogleSignInActivity")]
    public class GoogleSignInActivity : Core.Base_ActionBarActivity, ICoreActivity
    {

        public static string TAG = "ServerAuthCodeActivity";
        /// <summary>
        /// Request code passed to StartActivityForResult and checked in OnActivityResult; a result
        /// with any other code does nothing once it has passed the cancel check.
        /// </summary>
        public static int RC_GET_AUTH_CODE = 9003;
        private bool _activityCreated = false;
        /// <summary>
        /// Resolved once in OnCreate. Its tags supply the client ID and secret and its TargetUri
        /// the follow-up fetch. Later handlers index Tags directly and rely on OnCreate having
        /// checked that both keys exist.
        /// </summary>
        private SocialLoginPicker socialLoginPicker;
        private CoreApplication app;
        private TextView mAuthCodeTextView;

        /// <summary>
        /// Always null: this activity keeps no bitmap cache.
        /// </summary>
        public IDictionary<string, Android.Graphics.Bitmap> BitmapCache => null;

        public bool activityCreated { get => _activityCreated; set => _activityCreated = value; }
        public string activityRefTrackingID { get; set; }

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            app = (CoreApplication)Application;

            // The picker ID comes from the launching intent, and the node must already be in the
            // node store, because the cast result is used without a null check.
            socialLoginPicker = (SocialLoginPicker)app.NodeStore.NodeWithID(Intent.GetStringExtra("NodeSocialLoginPickerID"));

            if (socialLoginPicker.Provider == "Google" && socialLoginPicker.HasTags() && socialLoginPicker.Tags.ContainsKey("Google.ClientId") && socialLoginPicker.Tags.ContainsKey("Google.ClientSecret"))
            {
                string serverClientId = socialLoginPicker.Tags["Google.ClientId"];

                // RequestServerAuthCode makes the sign-in result carry a one-time code for this
                // server client ID, which the server can exchange for tokens; RequestEmail adds
                // the account email.
                GoogleSignInOptions gso = new GoogleSignInOptions.Builder(GoogleSignInOptions.DefaultSignIn)
                                        .RequestServerAuthCode(serverClientId)
                                        .RequestEmail()
                                        .Build();

                // EnableAutoManage ties the client's connect and disconnect to this activity's
                // start and stop.
                mGoogleApiClient = new GoogleApiClient.Builder(this)
                    .EnableAutoManage(this, this)
                    .AddApi(Auth.GOOGLE_SIGN_IN_API, gso)
                    .Build();

                // Starts sign-in at once; the outcome comes back through OnActivityResult with
                // RC_GET_AUTH_CODE.
                GetAuthCode();

            }
        }

        private void GetAuthCode()
        {
            Intent signInIntent = Auth.GoogleSignInApi.GetSignInIntent(mGoogleApiClient);
            StartActivityForResult(signInIntent, RC_GET_AUTH_CODE);
        }


        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // A cancelled result closes the activity before the request code is even looked at.
            if (resultCode == Android.App.Result.Canceled)
            {
                Finish();
                return;
            }

            if (requestCode == RC_GET_AUTH_CODE)
            {              
                GoogleSignInResult result = Auth.GoogleSignInApi.GetSignInResultFromIntent(data);
                if (result.IsSuccess)
                {
                    GoogleSignInAccount acct = result.SignInAccount;
                    var authcode = acct.ServerAuthCode;

                    WebClient webClient = new WebClient();
                    // The code, client ID and client secret are appended to the query as they are,
                    // followed by format=raw. The handler below expects a JSON body with
                    // access_token and expires_in.
                    Uri uri = new Uri(CoreApplication.HostOr("https://auth.example/") + "Clients/Sample/GoogleOAuth2Test" + "?authcode=" + authcode + "&clientid=" + socialLoginPicker.Tags["Google.ClientId"] + "&clientsecret=" + socialLoginPicker.Tags["Google.ClientSecret"] + "&format=raw");
                    // Runs when the download finishes. The Google session is signed out and
                    // disconnected first in every outcome, so the account is not kept past this
                    // exchange.
                    webClient.DownloadStringCompleted += (sender, e) =>
                    {
                        if (this.mGoogleApiClient.IsConnected)
                        {
                            Auth.GoogleSignInApi.SignOut(mGoogleApiClient);
                            this.mGoogleApiClient.Disconnect();
                        }

                        // On error or cancellation the activity closes; only an error produces a
                        // toast.
                        if (e.Error != null || e.Cancelled)
                        {
                            if (e.Error != null)
                            {
                                ShowToast(e.Error.Message);
                            }
                            Finish();
                            return;
                        }

                        // JObject.Parse throws if the body is not a JSON object.
                        var results = JObject.Parse(e.Result);

                        string googleToken = results["access_token"]?.ToString();
                        string googleExpiry = results["expires_in"]?.ToString();


                        // If either field is missing or empty, nothing more happens here.
                        if (!string.IsNullOrEmpty(googleToken) && !string.IsNullOrEmpty(googleExpiry))
                        {
                            var expirationDateTime = DateTime.UtcNow;
                            // expires_in counts seconds from now. A value of 3600 gives the
                            // current UTC time plus one hour, which the "u" format writes as
                            // yyyy-MM-dd HH:mm:ssZ.
                            expirationDateTime = expirationDateTime.AddSeconds(Double.Parse(googleExpiry));
                            string expiration = expirationDateTime.ToString("u");

                            GoogleAuthCredentials creds = new GoogleAuthCredentials
                            {
                                token = googleToken,
                                expiration = expiration
                            };

                            string googleAuthCreds = Newtonsoft.Json.JsonConvert.SerializeObject(creds);

                            // Keyed by the picker's ID in the app-wide form values; any earlier
                            // value for that key is replaced.
                            app.FormValues[socialLoginPicker.ID] = googleAuthCreds;

                            ProcessAuthCreds(googleAuthCreds);
                        }


                    };
                    // Starts the request without blocking; the handler above does the rest on
                    // completion.
                    webClient.DownloadStringAsync(uri);
                }

            }
            
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        protected override void OnStop()
        {
            base.OnStop();
        }

        public void ProcessAuthCreds(string json)
        {
            RunOnUiThread(() => {
                ShowProgress(app.Localisation.GetStringWithKey("ProcessingCredentials"));
            });

            // Branches on the first fetched node. A User means login succeeded, and anything else
            // is stored and opened as a new browser activity on the first node's ID. An empty
            // result takes neither branch.
            NodeFactory.FetchNodesWithPartUri(this, socialLoginPicker.TargetUri, async (IEnumerable<INode> nodes) => {
                if (nodes.Count() > 0)
                {
                    if (nodes.First() is User)
                    {
                        RunOnUiThread(() =>
                        {
                            Toast.MakeText(Android.App.Application.Context, app.Localisation.GetStringWithKey("YouHaveBeenLoggedIn"), ToastLength.Long).Show();
                        });
                        // Finish only marks the activity for closing; the code below still runs
                        // and uses this activity as context.
                        Finish();

                        // Only when ServerLaunchLogin is set does the code fetch brand content and
                        // rebuild navigation from its root. The flag is cleared on that path so
                        // the rebuild happens once.
                        if (app.ServerLaunchLogin)
                        {
                            IEnumerable<INode> listNodes = Communications.GetBrandContentNodes(this, app.PackageName, app);

                            // An error node is shown by its Name as a toast instead of navigating.
                            if (listNodes.First().Type != "Node.Internal.Error")
                            {
                                if (listNodes.First().HasTag("IsRootContent"))
                                {
                                    // Only a node tagged IsRootContent equal to "1" is saved as
                                    // BrandContent and added to the store; navigation below
                                    // happens either way.
                                    if (listNodes.First().Tags["IsRootContent"] == "1")
                                    {
                                        Settings.SaveSetting(Android.App.Application.Context, "BrandContent", listNodes.First().ID);
                                        app.BrandContent = listNodes.First().ID;
                                        await app.NodeStore.Add(listNodes, false, false, false, true);
                                    }
                                }

                                app.ServerLaunchLogin = false;

                                Dictionary<string, string> dictParams = new Dictionary<string, string>();
                                dictParams.Add("InitType", "Root");
                                dictParams.Add("Query", listNodes.First().ID);

                                // The root query resolves to a node ID, which opens a new browser
                                // activity marked as root. Every activity recorded in
                                // ServerLaunchLoginActivityTracker is then finished and the list
                                // cleared, so the new root replaces them.
                                NavigationProcessor.GetNodeIDForNavAction(dictParams, this, (string strNodeID) =>
                                {
                                    RunOnUiThread(() =>
                                    {
                                        Intent intent = new Intent();
                                        intent.SetClass(this, typeof(ABS_Browser_Activity));
                                        intent.AddFlags(ActivityFlags.NewTask);
                                        intent.PutExtra("NodeID", strNodeID);
                                        intent.PutExtra("IsRoot", true);
                                        this.StartActivity(intent);

                                        try
                                        {
                                            foreach (ICoreActivity trackedActivity in app.ServerLaunchLoginActivityTracker)
                                            {
                                                if (trackedActivity != null)
                                                {
                                                    trackedActivity.FinishActivity();
                                                }
                                            }
                                            app.ServerLaunchLoginActivityTracker.Clear();
                                        }
                                        catch
                                        {
                                        }
                                    });
                                });
                            }
                            else
                            {
                                RunOnUiThread(() =>
                                {
                                    Toast.MakeText(Android.App.Application.Context, listNodes.First().Name, ToastLength.Long).Show();
                                });
                            }
                        }
                    }
                    else
                    {
                        // Non-user results go into the node store before the browser activity is
                        // opened on them.
                        await app.NodeStore.Add(nodes, true, false, false, true);

                        RunOnUiThread(() =>
                        {
                            Intent intent = new Intent();
                            intent.SetClass(this, typeof(ABS_Browser_Activity));
                            intent.PutExtra("NodeID", nodes.FirstOrDefault().ID);
                            intent.AddFlags(ActivityFlags.NewTask);
                            this.StartActivity(intent);
                        });
                        Finish();
                    }
                }
            }, (Exception ex) => {
                // Any fetch failure hides the overlay, shows the exception message and closes the
                // activity.
                HideProgress();
                ShowToast(ex.Message);
                Finish();
            });
        }

        private void ShowCancelledAuthentication()
        {
            // Skips the dialog once the activity is finishing, so no window is shown for an
            // activity that is closing.
            if (!this.IsFinishing)
            {
                AlertDialog.Builder openAlertDialog;
                openAlertDialog = new AlertDialog.Builder(this);
                openAlertDialog.SetMessage(app.Localisation.GetStringWithKey("LoginCancelled"));
                openAlertDialog.SetPositiveButton(app.Localisation.GetStringWithKey("OK"), (o, e) => {
                        Finish();
                    });
                openAlertDialog.Create().Show();
            }
        }

        public void ShowDialog(string title, string msg, bool finish = true)
        {
            base.ShowDialog(title, msg, finish);
        }

        public void ShowToast(string msg)
        {
            // Posted to the UI thread so the download and fetch callbacks can call it.
            RunOnUiThread(() => {
                Toast.MakeText(this, msg, ToastLength.Long).Show();
            });
        }

        public void ShowProgress(String Message)
        {
            ShowProgress(Message, false);
        }

        /// <summary>
        /// Title is not passed on; every overload ends in the two-argument version.
        /// </summary>
        public void ShowProgress(String Message, string Title)
        {
            ShowProgress(Message, false);
        }

        public void ShowProgress(String Message, string Title, bool IsCancelable)
        {
            ShowProgress(Message, IsCancelable);
        }

        /// <summary>
        /// The overlay and text views are looked up by ID on each call, and if the layout lacks
        /// either one the call does nothing. An empty or null message leaves the text view's
        /// visibility as it was.
        /// </summary>
        public void ShowProgress(String Message, bool IsCancelable)
        {
            RunOnUiThread(() => {
                if (!this.IsFinishing)
                {
                    FrameLayout ProgressOverlay = (FrameLayout)this.FindViewById(Resource.Id.progress_overlay);
                    TextView ProgressText = (TextView)this.FindViewById(Resource.Id.tvProgressText);

                    if (ProgressOverlay != null && ProgressText != null)
                    {
                        if (Message != null && Message.Length > 0)
                        {
                            ProgressText.Text = Message;
                            ProgressText.Visibility = ViewStates.Visible;
                        }

                        ProgressOverlay.Visibility = ViewStates.Visible;
                    }
                }
            });
        }

        public void HideProgress()
        {
            // Hides both the text and the overlay, so a later ShowProgress with an empty message
            // shows the overlay without text.
            RunOnUiThread(() => {
                if (!this.IsFinishing)
                {
                    FrameLayout ProgressOverlay = (FrameLayout)this.FindViewById(Resource.Id.progress_overlay);
                    TextView ProgressText = (TextView)this.FindViewById(Resource.Id.tvProgressText);

                    if (ProgressOverlay != null && ProgressText != null)
                    {
                        ProgressText.Visibility = ViewStates.Gone;
                        ProgressOverlay.Visibility = ViewStates.Gone;
                    }
                }
            });
        }

        public void SessionReset()
        {

        }

        public void SessionResetVouchers()
        {

        }

        public void ShowBlockingDialog(string msg)
        {

        }

        public void HideBlockingDialog()
        {

        }

        public void ShowBlockWarningDialog(string msg)
        {

        }

        /// <summary>
        /// Lets code holding this activity as an ICoreActivity, such as the tracker loop above,
        /// close it.
        /// </summary>
        public void FinishActivity()
        {
            Finish();
        }

        public void RefreshView()
        {
        }

        /// <summary>
        /// Converts pixel sizes to dp by dividing by the resources' density: a display 1080 px wide
        /// at density 3.0 gives 360 dp.
        /// </summary>
        public void GetMetrics()
        {
            Display display = this.WindowManager.DefaultDisplay;
            Android.Util.DisplayMetrics outMetrics = new Android.Util.DisplayMetrics();
            display.GetMetrics(outMetrics);

            activityDensity = this.Resources.DisplayMetrics.Density;
            activityHeightDp = outMetrics.HeightPixels / activityDensity;
            activityWidthDp = outMetrics.WidthPixels / activityDensity;
            activityWidthPx = outMetrics.WidthPixels;
        }

        /// <summary>
        /// Explicit interface member that forwards to the Android resource string lookup.
        /// </summary>
        string ICoreActivity.GetString(int ResId) => base.GetString(ResId);

        /// <summary>
        /// Serialised by Json.NET into the credential string as {"token":...,"expiration":...},
        /// with property names exactly as declared.
        /// </summary>
        public class GoogleAuthCredentials
        {
            public string token { get; set; }
            public string expiration { get; set; }
        }

    }
}
