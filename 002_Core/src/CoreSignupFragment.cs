/*
 * Signup tab fragment: it labels its four fields from localisation, and when confirm is tapped on
 * a connected device it validates phone, PIN, name and email together. Valid input runs sanitise,
 * register, then login with the same sanitised number and PIN; it then welcomes the user by the
 * saved UserName, resolves the content root node, and starts the browser activity as root while
 * finishing the host. A failure at any step restores the button and progress and toasts the
 * message. Invalid input instead lists every failed field in one dialog. Connectivity is checked
 * before validation, so an offline user gets the network toast even when the fields are empty.
 */
using System;
using System.Linq;
using Android.OS;
using Android.App;
using Android.Widget;
using Android.Views;
using Android.Content;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Core
{
	public class CoreSignupFragment : Android.Support.V4.App.Fragment
	{
		/// <summary>
		/// Assigned by the cast in OnAttach; a host that is not the login activity throws there.
		/// </summary>
		internal ABS_Login_Activity activity;

		public string tabTag;
		public static CoreSignupFragment newInstance (string _tabTag) 
		{  
			CoreSignupFragment f=new CoreSignupFragment();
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
			var v = inflater.Inflate (Resource.Layout.fragment_signup, container, false);
			return v;
		}

		public override void OnActivityCreated (Bundle p0)
		{
			base.OnActivityCreated (p0);
			// Local to this method and captured by the click handler and all of its nested
			// callbacks.
			CoreApplication app = (CoreApplication)this.activity.Application;


			Button buttonSignupConfirm = this.activity.FindViewById<Button> (Resource.Id.fragment_signup_button_confirm);
			EditText textSignupPhone = this.activity.FindViewById<EditText> (Resource.Id.fragment_signup_text_phone);
			EditText textSignupPIN = this.activity.FindViewById<EditText> (Resource.Id.fragment_signup_text_pin);
			EditText textSignupName = this.activity.FindViewById<EditText> (Resource.Id.fragment_signup_text_name);
			EditText textSignupEmail = this.activity.FindViewById<EditText> (Resource.Id.fragment_signup_text_email);

			TextView labelPhone = this.activity.FindViewById<TextView> (Resource.Id.fragment_signup_text_title_phone);
			TextView labelPIN = this.activity.FindViewById<TextView> (Resource.Id.fragment_signup_text_title_pin);
			TextView labelName = this.activity.FindViewById<TextView> (Resource.Id.fragment_signup_text_title_name);
			TextView labelEmail = this.activity.FindViewById<TextView> (Resource.Id.fragment_signup_text_title_email);

			labelPhone.Text = app.Localisation.GetStringWithKey ("PhoneNumber");
			labelPIN.Text = app.Localisation.GetStringWithKey ("PasswordSlashPin");
			labelName.Text = app.Localisation.GetStringWithKey ("Name");
			labelEmail.Text = app.Localisation.GetStringWithKey ("Email");

			buttonSignupConfirm.Text = app.Localisation.GetStringWithKey ("Signup");

			buttonSignupConfirm.Click += (a, b) => {
				// Connectivity is checked first, so no field is validated unless the device
				// reports Connected.
				if (Utilities.DeviceIsConnected (activity) == Utilities.DeviceConnectionStatus.Connected) {

					//VALIDATE

					bool phoneGood = false;
					// All four flags stay false until their check runs; they decide both whether
					// to proceed and which lines the error dialog lists.
					bool passGood = false;
					bool nameGood = false;
					bool emailGood = false;

					//check phone/email/etc
					Regex regPhone = new Regex (@"^\s*\d+\s*$");
					// Same rule as on the login tab: digits with optional whitespace at either end
					// only.
					phoneGood = regPhone.IsMatch (textSignupPhone.Text);

					Regex regPass = new Regex (@"\w{4}");
					// Not anchored: any four consecutive word characters anywhere pass, e.g.
					// "ab12" or "x-abcd", while "ab1" fails.
					passGood = regPass.IsMatch (textSignupPIN.Text);

					// Any non-empty text is accepted, including whitespace only such as " ".
					nameGood = !(string.IsNullOrEmpty (textSignupName.Text));

					Regex regEmail = new Regex (@"^[a-zA-Z0-9._-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,4}$");
					emailGood = regEmail.IsMatch (textSignupEmail.Text);

					if (phoneGood && passGood && nameGood && emailGood) {

						//disable signup button
						buttonSignupConfirm.Enabled = false;
						// Disabled for the whole chain so it cannot be tapped twice; each success
						// or error callback below re-enables it.
						buttonSignupConfirm.Text = app.Localisation.GetStringWithKey ("SigningUp") + "...";

						activity.ShowProgress (app.Localisation.GetStringWithKey ("PleaseWait") + "...", app.Localisation.GetStringWithKey ("SigningUp"));

						Communications.SanitisePhoneNumber (activity, textSignupPhone.Text, (strSanitised) => {

							// Registration gets the sanitised number, while PIN, name and email
							// are sent as typed; the login that follows reuses the same sanitised
							// number and PIN.
							Communications.Register (activity, strSanitised, textSignupPIN.Text, textSignupName.Text, textSignupEmail.Text, () => {
								//LOGIN
								Communications.Login (activity, strSanitised, textSignupPIN.Text, () => {
									// UI work is posted with RunOnUiThread so it runs on the UI
									// thread, whatever thread the login callback used.
									activity.RunOnUiThread (delegate {
										//enable signup button
										buttonSignupConfirm.Enabled = true;
										buttonSignupConfirm.Text = app.Localisation.GetStringWithKey ("Signup");

										// welcome the user to the app
										Toast.MakeText (activity, app.Localisation.GetStringWithKey ("Welcome") + " " + Settings.GetSetting (activity, "UserName") + "!", ToastLength.Long).Show ();

										// Under the core package name the root comes from the
										// saved "ContentRoot" setting; otherwise the application's
										// BrandContent is used. Unlike the login tab, the captured
										// app is not read again here.
										string contentRoot = string.Empty;
										// get root node ID from app settings and load it
										if (app.PackageName == "net.galnora.core") {
											contentRoot = Settings.GetSetting (activity, "ContentRoot");
										} else {
											contentRoot = app.BrandContent;
										}
										Dictionary<String, String> initData = new Dictionary<String, String> {
											{ "InitType", "Root" },
											{ "Query", contentRoot }
										};
										// The root query is resolved to a node ID, which is passed
										// to the browser as "NodeID" with "IsRoot" set.
										NavigationProcessor.GetNodeIDForNavAction (initData, activity, (strNodeID) => {

											activity.RunOnUiThread (delegate{
												Intent intent = new Intent ();
												intent.SetClass (activity, typeof(ABS_Browser_Activity));
												// The browser starts as a new task, and finishing
												// the host afterwards keeps back navigation from
												// returning to signup.
												intent.AddFlags (ActivityFlags.NewTask);
												intent.PutExtra ("NodeID", strNodeID);
												intent.PutExtra ("IsRoot", true);
												StartActivity (intent);

												activity.Finish ();
												activity.HideProgress ();
											});
										});
									});

								}, (strError) => {

									// Login failed after registration succeeded: the button and
									// progress are reset and only the error message is shown.
									activity.RunOnUiThread (delegate {
										activity.HideProgress ();
										//enable signup button
										buttonSignupConfirm.Enabled = true;
										buttonSignupConfirm.Text = app.Localisation.GetStringWithKey ("Signup");
										Toast.MakeText (activity, strError, ToastLength.Short).Show ();
									});
								});
							}, (strRegisterError) => {

								// Registration rejected: the message is toasted as it is and the
								// form stays filled so it can be edited and resubmitted.
								activity.RunOnUiThread (delegate {
									activity.HideProgress ();
									//enable signup button
									buttonSignupConfirm.Enabled = true;
									buttonSignupConfirm.Text = app.Localisation.GetStringWithKey ("Signup");
									Toast.MakeText (activity, strRegisterError, ToastLength.Short).Show ();
								});
							});

						}, (strSanitiseError) => {

							// Phone number sanitising failed before any registration call was
							// made.
							activity.RunOnUiThread (delegate {
								activity.HideProgress ();
								//enable signup button
								buttonSignupConfirm.Enabled = true;
								buttonSignupConfirm.Text = app.Localisation.GetStringWithKey ("Signup");
								Toast.MakeText (activity, strSanitiseError, ToastLength.Short).Show ();
							});
						});
					} else {

						//show alertDialog and say please give all the pre-req info
						Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder (activity);

						// The message starts with a heading and adds one "\n - " line per failed
						// check, in phone, PIN, name, email order; an empty name with a bad email
						// gives two lines.
						string strInformationText = app.Localisation.GetStringWithKey ("PleaseProvideTheFollowing");


						if (!phoneGood)
							strInformationText += "\n - "+app.Localisation.GetStringWithKey ("AValidPhoneNo");
						if (!passGood)
							strInformationText += "\n - "+app.Localisation.GetStringWithKey ("A4CharPasswordPIN");
						if (!nameGood)
							strInformationText += "\n - "+app.Localisation.GetStringWithKey ("YourName");
						if (!emailGood)
							strInformationText += "\n - "+app.Localisation.GetStringWithKey ("AValidEmailAddress");

						dialog.SetMessage (strInformationText);
						dialog.SetTitle (app.Localisation.GetStringWithKey ("Sorry"));
						// The OK handler casts the sender to AlertDialog to dismiss it.
						dialog.SetNeutralButton (app.Localisation.GetStringWithKey ("OK"), (sender, e) => {
							Android.App.AlertDialog dlg = (Android.App.AlertDialog)sender;
							dlg.Dismiss ();
						});
						dialog.Show ();
					}
				} else if (Utilities.DeviceIsConnected (activity) == Utilities.DeviceConnectionStatus.Connecting) {
					// Still connecting: only a toast is shown and nothing is validated.
					Toast.MakeText (activity, app.Localisation.GetStringWithKey ("NetworkConnecting"), ToastLength.Short).Show ();
				} else {
					Toast.MakeText (activity, app.Localisation.GetStringWithKey ("NetworkNotConnected"), ToastLength.Short).Show ();
				}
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
