/*
 * Login tab fragment: it fills its labels from localisation and its phone and PIN fields from
 * saved settings, then checks the input when the login button is tapped. If the device is
 * connected, it runs a chain of callbacks: sanitise the phone number, log in, look up the root
 * node, and start the browser activity as root while finishing the host. Each failure callback
 * re-enables the button, restores its text, hides the progress and toasts the error. The host must
 * be the login activity, since OnAttach casts to it, and views are found through that activity
 * rather than through the inflated view.
 */
using System;
using System.Linq;
using Android.OS;
using Android.App;
using Android.Widget;
using Android.Views;
using Android.Content;
using Android.Graphics.Drawables;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Core
{
	public class CoreLoginFragment : Android.Support.V4.App.Fragment
	{
		/// <summary>
		/// Set in OnActivityCreated and read again inside the login success callback, so the click
		/// handlers depend on OnActivityCreated having run first.
		/// </summary>
		CoreApplication app;
		/// <summary>
		/// Assigned by the cast in OnAttach; a host of any other type throws InvalidCastException
		/// there.
		/// </summary>
		internal ABS_Login_Activity activity;

		public string tabTag;
		/// <summary>
		/// Creates the fragment and stores the given tab tag in a public field; nothing else is set
		/// up until the fragment is attached.
		/// </summary>
		public static CoreLoginFragment newInstance (string _tabTag) 
		{  
			CoreLoginFragment f=new CoreLoginFragment();
			f.tabTag=_tabTag;
			return f;
		} 

		public override void OnAttach (Activity _activity)
		{
			base.OnAttach (_activity); 
			activity = (ABS_Login_Activity)_activity;
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle bundle)
		{
			// attachToRoot is false because the fragment manager adds the returned view to the
			// container itself.
			var v = inflater.Inflate (Resource.Layout.fragment_login, container, false);
			return v;
		}

		public override void OnActivityCreated (Bundle p0)
		{
			base.OnActivityCreated (p0);

			app = (CoreApplication)this.activity.Application;
			LinearLayout rootView = this.activity.FindViewById<LinearLayout> (Resource.Id.fragment_login_root_layout);
			Button buttonLogin = this.activity.FindViewById<Button> (Resource.Id.fragment_login_button_login);
			Button buttonForgot = this.activity.FindViewById<Button> (Resource.Id.fragment_login_button_forgot);
			EditText textLoginPhone = this.activity.FindViewById<EditText> (Resource.Id.fragment_login_edit_phone);
			EditText textLoginPIN = this.activity.FindViewById<EditText> (Resource.Id.fragment_login_edit_pin);

			TextView labelLoginPhone = this.activity.FindViewById<TextView> (Resource.Id.fragment_login_text_phone);
			labelLoginPhone.Text = app.Localisation.GetStringWithKey ("PhoneNumber");
			TextView labelLoginPIN = this.activity.FindViewById<TextView> (Resource.Id.fragment_login_text_pin);
			labelLoginPIN.Text = app.Localisation.GetStringWithKey ("PasswordSlashPin");
			buttonLogin.Text = app.Localisation.GetStringWithKey ("Login");
			buttonForgot.Text = app.Localisation.GetStringWithKey ("ForgotPassword");

			// Prefilled from the "PhoneNumber" and "PIN" settings.
			textLoginPhone.Text = Settings.GetSetting (this.activity, "PhoneNumber");
			textLoginPIN.Text = Settings.GetSetting (this.activity, "PIN");

			buttonLogin.Click += (a, b) => {

				// Digits only, with optional whitespace at either end: " 0712345 " passes, but
				// "+44 712" fails on the '+' and the inner space.
				Regex phoneRegex = new Regex (@"^\s*\d+\s*$");
				bool phoneGood = phoneRegex.IsMatch (textLoginPhone.Text);

				// Not anchored, so any four consecutive word characters anywhere will match:
				// "ab12" passes, "x-abcd" passes on "abcd", and "ab1" fails.
				Regex passRegex = new Regex (@"\w{4}");
				bool passGood = passRegex.IsMatch (textLoginPIN.Text);

				// Invalid input resets the button and progress and shows the EmptyLoginFields
				// toast; no network call is made.
				if (!phoneGood || !passGood) {
					activity.RunOnUiThread (delegate {
						activity.HideProgress ();
						buttonLogin.Enabled = true;
						buttonLogin.Text = app.Localisation.GetStringWithKey ("Login");
						Toast.MakeText (activity, app.Localisation.GetStringWithKey ("EmptyLoginFields"), ToastLength.Short).Show ();
					});
				} else if (Utilities.DeviceIsConnected (activity) == Utilities.DeviceConnectionStatus.Connected) {

					//disable login button
					buttonLogin.Enabled = false;
					// Disabled before the network chain starts so a second tap cannot begin
					// another login; the success, login-error and sanitise-error callbacks each
					// re-enable it.
					buttonLogin.Text = app.Localisation.GetStringWithKey ("LoggingIn") + "...";

					activity.ShowProgress (app.Localisation.GetStringWithKey ("PleaseWait") + "...", app.Localisation.GetStringWithKey ("LoggingIn"));

					// Login receives the sanitised number, not the typed text; the PIN is sent
					// exactly as typed.
					Communications.SanitisePhoneNumber (activity, textLoginPhone.Text, (strSanitised) => {
						Communications.Login (activity, strSanitised, textLoginPIN.Text, () => {

							// UI changes are posted with RunOnUiThread so they run on the UI
							// thread, whichever thread the callback arrives on.
							activity.RunOnUiThread (delegate {
								//enable login button
								buttonLogin.Enabled = true;
								buttonLogin.Text = app.Localisation.GetStringWithKey ("Login");

								string contentRoot = string.Empty;
								// get root node ID from app settings and load it
								app = (CoreApplication)this.activity.Application;
								// Under the core package name the root comes from the saved
								// "ContentRoot" setting; any other package name uses the
								// application's BrandContent.
								if (app.PackageName == "net.galnora.core") {
									contentRoot = Settings.GetSetting (activity, "ContentRoot");
								} else {
									contentRoot = app.BrandContent;
								}
								// The "Root" init type and the chosen root query are resolved into
								// a node ID, which is passed to the browser as "NodeID".
								Dictionary<String, String> initData = new Dictionary<String, String> {
									{ "InitType", "Root" },
									{ "Query", contentRoot }
								};
								NavigationProcessor.GetNodeIDForNavAction (initData, activity, (strNodeID) => {

									activity.RunOnUiThread (delegate{
										Intent intent = new Intent ();
										intent.SetClass (activity, typeof(ABS_Browser_Activity));
										// The browser is started as a new task and flagged as the
										// root view through "IsRoot".
										intent.AddFlags (ActivityFlags.NewTask);
										intent.PutExtra ("NodeID", strNodeID);
										intent.PutExtra ("IsRoot", true);
										StartActivity (intent);

										// Finishing the host removes the login screen, so going
										// back from the browser does not return to it.
										activity.Finish ();
										activity.HideProgress ();
									});
								});
							});

						}, (strLoginError) => {
							// Login rejected: the server's message is shown as it is, and the
							// button becomes usable for another try.
							activity.RunOnUiThread (delegate {
								activity.HideProgress ();
								//enable login button
								buttonLogin.Enabled = true;
								buttonLogin.Text = app.Localisation.GetStringWithKey ("Login");
								Toast.MakeText (activity, strLoginError, ToastLength.Short).Show ();
							});
						});

					}, (strSanitiseError) => {
						activity.RunOnUiThread (delegate {
							activity.HideProgress ();
							//enable login button
							buttonLogin.Enabled = true;
							buttonLogin.Text = app.Localisation.GetStringWithKey ("Login");
							Toast.MakeText (activity, strSanitiseError, ToastLength.Short).Show ();
						});
					});

				} else if (Utilities.DeviceIsConnected (activity) == Utilities.DeviceConnectionStatus.Connecting) {
					// While the network is still connecting, only a toast is shown; the button and
					// progress are left untouched.
					Toast.MakeText (activity, app.Localisation.GetStringWithKey ("NetworkConnecting"), ToastLength.Short).Show ();
				} else {
					Toast.MakeText (activity, app.Localisation.GetStringWithKey ("NetworkNotConnected"), ToastLength.Short).Show ();
				}
			};
			// Removes the button's background so it draws as plain text.
			buttonForgot.SetBackgroundDrawable (null);
			buttonForgot.Click += (a, b) => {
				// Opens the password-reset page in whatever handles ActionView, with the package
				// name passed as the brand query value.
				Intent intent1 = new Intent(Intent.ActionView,Android.Net.Uri.Parse("http://portal.example/reset?brand="+app.PackageName));
				StartActivity(intent1);
			};
		}

		/// <summary>
		/// These lifecycle overrides only call the base implementation.
		/// </summary>
		public override void OnCreateContextMenu (IContextMenu menu, View view, IContextMenuContextMenuInfo menuInfo)
		{
			base.OnCreateContextMenu (menu, view, menuInfo);
		}

		public override void OnPause ()
		{
			base.OnPause ();
		}

		public override void OnResume ()
		{
			base.OnResume ();
		}

		public override void OnDestroy ()
		{
			base.OnDestroy ();
		}
	}
}
