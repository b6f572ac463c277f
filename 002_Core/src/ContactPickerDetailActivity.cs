using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Locations;
using Android.Gms.Common;
using Android.Support.V4.Content;
using Android.Content.PM;
using Android.Net;
using Android.Provider;
using Android.Support.V4.App;
using Android.Support.V7.Widget;

namespace Core
{
	[Activity(Label = "Contact Picker Detail", ScreenOrientation = ScreenOrientation.Portrait)]
	public class ContactPickerDetailActivity : Base_ActionBarActivity, ICoreActivity
	{
		public string nodeID;

		/// <summary>
		/// The detail fragment receives the contact through its arguments.
		/// </summary>
		string strTargetUri;

		public Android.Support.V7.Widget.Toolbar toolbar;

		public static ContactPickerDetailActivity.ActionBarShade actionBarShade;

		public CoreApplication app;

		public IDictionary<string, Android.Graphics.Bitmap> BitmapCache
		{
			get
			{
				return null;
			}
		}

		private bool _activityIsPaused = false;
		private bool _activityCreated = false;
		public bool activityCreated
		{
			get { return _activityCreated; }
			set { _activityCreated = value; }
		}


		public string activityRefTrackingID { get; set; }

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			app = (CoreApplication)Application;
			nodeID = Intent.GetStringExtra("NodeID");
			activityRefTrackingID = "ContactPickerDetailActivity";
			SetTheme(Resource.Style.AppThemeContactListSquare);

			GetMetrics();

            SetContentView(Resource.Layout.ContactDetail);

			Android.Net.Uri contactUri = Intent.Data;

			Android.Support.V4.App.FragmentManager fragmentManager = SupportFragmentManager;

			// Only create fragment on first creation or it will result in multiple overlays
			if (fragmentManager.FindFragmentById(Resource.Id.frame) == null)
			{
				// Create the detail fragment and add it to the activity
				// using a fragment transaction.
				var ft = SupportFragmentManager.BeginTransaction();
				// The fragment is created with the contact URI from the launching intent and the
				// form node id.
				ft.Add(Resource.Id.frame, ContactDetailFragment.newInstance(contactUri, nodeID), "TAG");
				ft.Commit();
			}

			// The application is given this screen as its current activity both here and again in
			// OnResume, so it still points here after returning from another screen.
			app.CurrentActivity = this;
			activityCreated = true;
		}

		static readonly int REQUEST_CONTACTS = 1;
		static string[] PERMISSIONS_CONTACT = { Android.Manifest.Permission.ReadContacts, Android.Manifest.Permission.WriteContacts };

		protected override void OnPause()
		{
			base.OnPause();
			// Hiding the progress mask on pause means it is not still showing when the screen
			// comes back.
			activityIsPaused = true;
			HideProgress();
		}

		protected override void OnResume()
		{
			base.OnResume();
            CoreApplication app = (CoreApplication)Application;
            app.CurrentActivity = this;

            activityIsPaused = false;
			// The idle counter is reset only when an idle timeout is configured.
			if (app.AppIdleTimeout != null)
				app.ResetAppIdleCount();
		}

		public void ShowDialog(string title, string msg, bool finish = true)
		{
			base.ShowDialog(title, msg, finish);
		}

		public void ShowToast(string msg)
		{
			// The toast is posted to the UI thread, so this may be called from any thread.
			RunOnUiThread(() => Toast.MakeText(this, msg, ToastLength.Long).Show());
		}

		public void ShowProgress(string Message)
		{
			ShowProgress(Message, false);
		}

		public void ShowProgress(string Message, string Title)
		{
			ShowProgress(Message, false);
		}

		public void ShowProgress(string Message, string Title, bool IsCancelable)
		{
			ShowProgress(Message, IsCancelable);
		}

		public void ShowProgress(string Message, bool IsCancelable)
		{
			RunOnUiThread(() =>
			{
				// Views are not touched once the activity is finishing.
				if (!IsFinishing)
				{
					var overlay = FindViewById<FrameLayout>(Resource.Id.progressMaskOverlay);
					var text = FindViewById<TextView>(Resource.Id.progressMaskText);
					if (overlay != null && text != null)
					{
						// A null or empty message shows the overlay without text and leaves the
						// text view's visibility as it was.
						if (Message != null && Message.Length > 0)
						{
							text.Text = Message;
							text.Visibility = ViewStates.Visible;
						}

						overlay.Visibility = ViewStates.Visible;
					}
				}
			});
		}

		public void HideProgress()
		{
			RunOnUiThread(() =>
			{
				if (!IsFinishing)
				{
					var overlay = FindViewById<FrameLayout>(Resource.Id.progressMaskOverlay);
					var text = FindViewById<TextView>(Resource.Id.progressMaskText);
					if (overlay != null && text != null)
					{
						// Both the text and the overlay are hidden, so a later call with no
						// message shows no stale text.
						text.Visibility = ViewStates.Gone;
						overlay.Visibility = ViewStates.Gone;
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

		public void FinishActivity()
		{
			Finish();
		}

		public void RefreshView()
		{
		}

		public void GetMetrics()
		{
			IWindowManager windowManager = WindowManager;

			Display display = windowManager.DefaultDisplay;
			Android.Util.DisplayMetrics outMetrics = new Android.Util.DisplayMetrics();
			display.GetMetrics(outMetrics);


			// Sizes in dp are pixels divided by density. For example, 1920 px high at density 3.0
			// gives 640 dp.
			activityDensity = Resources.DisplayMetrics.Density;

			activityHeightDp = (outMetrics.HeightPixels / activityDensity);
			activityWidthDp = (outMetrics.WidthPixels / activityDensity);
			activityWidthPx = outMetrics.WidthPixels;
		}

		public enum ActionBarShade
		{
			Dark = 0,
			Light = 1
		}

	}


	public class ContactDetailFragment : Android.Support.V4.App.Fragment, Android.Support.V4.App.LoaderManager.ILoaderCallbacks
	{

		// Loader IDs. The same IDs are used to reference the same asynchronous methods and their
		// results.

		// Id to identify the contact details query
		private const int contactDetailQueryID = 1;

		// Id to identify the contact address query
		private const int contactAddressQueryID = 2;

		// Id to identify the contact email addresses query
		private const int contactEmailAddressQueryID = 3;

		// Id to identify the contact phone numbers query
		private const int contactPhoneQueryID = 4;

		// Id to identify the contact website query
		private const int contactWebsiteQueryID = 5;

		CoreApplication app;
		ScrollView scrollView;
		ViewGroup detailView;

		CardView cardViewDetails;
		LinearLayout cardViewContent;

		// Used as an argument to the Fragment. A Fragment uses this to indicate which
		// contact it should display.
		public static string EXTRA_CONTACT_URI = "net.galnora.core.contactspicker.ui.EXTRA_CONTACT_URI";

		// The Fragment's contact URI
		private Android.Net.Uri mContactUri;

		// Projection used to retrieve the main contact columns
		private string[] contactDetailProjection = {
			ContactsContract.Contacts.InterfaceConsts.Id,
			ContactsContract.Contacts.InterfaceConsts.DisplayName
		};

		// Projection used to retrieve the postal address detail columns
		private string[] contactAddressProjection = {
			"_id",
			"data1",
			"data2",
			"data3"
		};

		// Selection Clause used to retrieve the postal address detail columns
		private string contactAddressSelection =
			ContactsContract.Data.InterfaceConsts.Mimetype + "='"
			+ ContactsContract.CommonDataKinds.StructuredPostal.ContentItemType
			+ "'";

		// Defines the Contacts Email projection
		private string[] contactEmailAddressProjection = {
			"_id",
			"data1",
			"data2",
			"data3"
		};

		private string contactEmailAddressSelection =
			ContactsContract.Data.InterfaceConsts.Mimetype + "='"
			+ ContactsContract.CommonDataKinds.Email.ContentItemType
			+ "'";

		// Defines the contact phone number projection
		private string[] contactPhoneProjection = {
			"_id",
			"data1",
			"data2",
			"data3"
		};



		// Defines the selection criteria for contact phone details
		private string contactPhoneSelection =
			ContactsContract.Data.InterfaceConsts.Mimetype + "='"
			+ ContactsContract.CommonDataKinds.Phone.ContentItemType
			+ "'";

		// Defines the contact website projection
		private string[] contactWebsiteProjection = {
			"_id",
			"data1",
			"data2",
			"data3"
		};

		// Defines the selection criteria for the contact website
		private string contactWebsiteSelection =
			ContactsContract.Data.InterfaceConsts.Mimetype + "='"
			+ ContactsContract.CommonDataKinds.Website.ContentItemType
			+ "'";


		// The index of the section for which details are currently being retrieved
		private int sectionCount = 0;


		// Inflates the layout and keeps the views the details are added to
		public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{

			app = (CoreApplication)Activity.Application;
			// nodeID is read from the arguments set by newInstance, since the form
			// control is looked up with it here.
			if (Arguments != null)
				nodeID = Arguments.GetString("NodeID", nodeID);
			nodeContactPicker = app.NodeStore.NodeWithID(nodeID) as Node.FormControls.ContactPicker;

			// Inflates the main layout and sets it as the display for this Fragment
			scrollView = (ScrollView)inflater.Inflate(Resource.Layout.ContactDetailLayout, container, false);

			detailView = (LinearLayout)scrollView.FindViewById(Resource.Id.detail_view);

			cardViewDetails = (CardView)scrollView.FindViewById(Resource.Id.details_card_root);
			cardViewContent = (LinearLayout)scrollView.FindViewById(Resource.Id.details_card_content);

			return scrollView;
		}

		public static ContactDetailFragment newInstance(Android.Net.Uri contactUri, string nodeID)
		{
			ContactDetailFragment fragment = new ContactDetailFragment();
			Bundle args = new Bundle();
			args.PutParcelable(EXTRA_CONTACT_URI, contactUri);
			// nodeID is set on the field and also placed in the argument bundle.
			fragment.nodeID = nodeID;
			args.PutString("NodeID", nodeID);
			fragment.Arguments = args;

			return fragment;
		}

		// Implement the OnActivityCreated() lifecycle callback
		public override void OnActivityCreated(Android.OS.Bundle savedInstanceState)
		{

			base.OnActivityCreated(savedInstanceState);

			// If an instance of the Fragment already exists, and the Uri doesn't
			// change, the Fragment reuses the View
			if (savedInstanceState == null)
			{

				// Sets the Fragment's contact Uri as the current contact
				SetContact(Arguments != null ? (Android.Net.Uri)Arguments.GetParcelable(EXTRA_CONTACT_URI) : null);

			}
			else
			{

				// Gets the contact's lookup Uri and sets it as the current contact
				Android.Net.Uri contactLookupUri = (Android.Net.Uri)savedInstanceState.GetParcelable(EXTRA_CONTACT_URI);
				SetContact(contactLookupUri);
			}

			// The background is set after SetContact on both paths, whether the fragment starts
			// fresh or restores saved state.
			scrollView.SetBackgroundColor(Android.Graphics.Color.ParseColor("#FAFAFA"));

		}

		/**
		 * Sets the current contact and restarts the loaders for the contact's
		 * main data and for each detail kind the form control allows. When a
		 * loader query is complete, the loader manager will call OnLoadFinished().
		 *
		 * @param contactLookupUri Uri for the selected contact
		 */
		public void SetContact(Android.Net.Uri contactLookupUri)
		{

			// Remember the Uri of the selected contact
			mContactUri = contactLookupUri;

			// The thumbnail URI is built only when a contact is present.
			if (mContactUri != null)
			{

				// Sets the contact thumbnail Uri
				Android.Net.Uri thumbPhotoUri = Android.Net.Uri.WithAppendedPath(
					contactLookupUri, // The contact Uri
					"photo" // The directory for thumbnails
			   );
			}

			// (Re)starts the query for the the contact's main data
			LoaderManager.RestartLoader(contactDetailQueryID, null, this);

			// Detail loaders start only for the kinds listed in the form control's Filters. The
			// main query always runs, so the title is set even when no detail kind is allowed.
			if (nodeContactPicker.Filters.Contains("address"))
			{
				LoaderManager.RestartLoader(contactAddressQueryID, null, this);
			}

			if (nodeContactPicker.Filters.Contains("email"))
			{
				LoaderManager.RestartLoader(contactEmailAddressQueryID, null, this);
			}

			if (nodeContactPicker.Filters.Contains("phone"))
			{
				LoaderManager.RestartLoader(contactPhoneQueryID, null, this);
			}

			if (nodeContactPicker.Filters.Contains("web"))
			{
				LoaderManager.RestartLoader(contactWebsiteQueryID, null, this);
			}
		}

		// Creates the cursor loader for the query identified by id
		public Android.Support.V4.Content.Loader OnCreateLoader(int id, Bundle args)
		{
			Android.Net.Uri dataUri;

			// These IDs must stay distinct, because the same id picks the query here and picks how
			// rows are rendered in OnLoadFinished.
			switch (id)
			{
				case contactDetailQueryID:
					return new Android.Support.V4.Content.CursorLoader(Activity, mContactUri, contactDetailProjection, null, null, null);

				case contactAddressQueryID:
					// Each detail kind queries the contact's "data" subdirectory, filtered by the
					// MIME type of that kind. This only works while mContactUri points at a single
					// contact.
					dataUri = Android.Net.Uri.WithAppendedPath(mContactUri, "data");
					return new Android.Support.V4.Content.CursorLoader(Activity, dataUri, contactAddressProjection, contactAddressSelection, null, null);

				case contactEmailAddressQueryID:
					dataUri = Android.Net.Uri.WithAppendedPath(mContactUri, "data");
					return new Android.Support.V4.Content.CursorLoader(Activity, dataUri, contactEmailAddressProjection, contactEmailAddressSelection, null, null);

				case contactPhoneQueryID:
					dataUri = Android.Net.Uri.WithAppendedPath(mContactUri, "data");
					return new Android.Support.V4.Content.CursorLoader(Activity, dataUri, contactPhoneProjection, contactPhoneSelection, null, null);

				case contactWebsiteQueryID:
					dataUri = Android.Net.Uri.WithAppendedPath(mContactUri, "data");
					return new Android.Support.V4.Content.CursorLoader(Activity, dataUri, contactWebsiteProjection, contactWebsiteSelection, null, null);

				default:
					// An unknown id gets no loader.
					return null;
			}
		}

		// Renders the rows of a finished query into the details card
		public void OnLoadFinished(Android.Support.V4.Content.Loader loader, Java.Lang.Object data)
		{
			// The cursor is cast before the null-contact check, so data must not be null here.
			Android.Database.ICursor cursor = data.JavaCast<Android.Database.ICursor>();

			// Without a contact there is nothing to show
			if (mContactUri == null)
				return;

			// Values already shown for this query, so each one appears once
			List<string> shownValues = new List<string>();
			int pos;

			switch (loader.Id)
			{
				case contactDetailQueryID:
					if (cursor.MoveToFirst())
					{
						// Column 1 is DisplayName, the second entry in contactDetailProjection.
						string displayName = cursor.GetString(1);
						Activity.Title = displayName;
					}
					break;

				case contactAddressQueryID:
					if (cursor.Count > 0)
					{
						sectionCount++;
						CreateSectionDivider(sectionCount);
						sectionCount++;
					}

					// pos counts every cursor row, including skipped duplicates. pos 1 is
					// therefore always the query's first row, even when later rows repeat it.
					pos = 1;
					if (cursor.MoveToFirst())
					{
						do
						{
							// Column 1 is "data1", which holds the address, email, number or URL
							// for each of these kinds. "data2" is the numeric type and "data3" is
							// the custom label.
							string address = cursor.GetString(1);
							// The address section advances sectionCount twice, once before its
							// divider and once after. The next non-empty section's divider is then
							// drawn with a count of at least 3 rather than 2.
							AddressDataKind addressType = (AddressDataKind)cursor.GetInt(cursor.GetColumnIndex("data2"));
							string addressLabel = cursor.GetString(cursor.GetColumnIndex("data3"));
							// GetTypeLabel turns the numeric type into a localized name and falls
							// back to the custom label for a custom type.
							string addressTypeLabel = ContactsContract.CommonDataKinds.StructuredPostal.GetTypeLabel(Resources, addressType, addressLabel);

							if (!shownValues.Contains(address))
							{
								RenderDetails(pos, contactAddressQueryID, address, addressLabel, addressTypeLabel);
								shownValues.Add(address);
							}
							pos++;
						} while (cursor.MoveToNext());
					}
					break;

				case contactEmailAddressQueryID:
					if (cursor.Count > 0)
					{
						sectionCount++;
						CreateSectionDivider(sectionCount);
					}

					pos = 1;
					if (cursor.MoveToFirst())
					{
						do
						{
							string email = cursor.GetString(1);
							EmailDataKind emailType = (EmailDataKind)cursor.GetInt(cursor.GetColumnIndex("data2"));
							string emailLabel = cursor.GetString(cursor.GetColumnIndex("data3"));
							string emailTypeLabel = ContactsContract.CommonDataKinds.Email.GetTypeLabel(Resources, emailType, emailLabel);

							if (!shownValues.Contains(email))
							{
								RenderDetails(pos, contactEmailAddressQueryID, email, emailLabel, emailTypeLabel);
								shownValues.Add(email);
							}
							pos++;
						} while (cursor.MoveToNext());
					}
					break;

				case contactPhoneQueryID:
					if (cursor.Count > 0)
					{
						sectionCount++;
						CreateSectionDivider(sectionCount);
					}

					pos = 1;
					if (cursor.MoveToFirst())
					{
						do
						{
							string phone = cursor.GetString(1);
							PhoneDataKind phoneType = (PhoneDataKind)cursor.GetInt(cursor.GetColumnIndex("data2"));
							string phoneLabel = cursor.GetString(cursor.GetColumnIndex("data3"));
							string phoneTypeLabel = ContactsContract.CommonDataKinds.Phone.GetTypeLabel(Resources, phoneType, phoneLabel);

							if (!shownValues.Contains(phone))
							{
								RenderDetails(pos, contactPhoneQueryID, phone, phoneLabel, phoneTypeLabel);
								shownValues.Add(phone);
							}
							pos++;
						} while (cursor.MoveToNext());
					}
					break;

				case contactWebsiteQueryID:
					if (cursor.Count > 0)
					{
						sectionCount++;
						CreateSectionDivider(sectionCount);
					}

					pos = 1;
					if (cursor.MoveToFirst())
					{
						do
						{
							string website = cursor.GetString(1);

							if (!shownValues.Contains(website))
							{
								// Websites carry no type or label columns here, so the saved label
								// is always empty.
								RenderDetails(pos, contactWebsiteQueryID, website, "", "");
								shownValues.Add(website);
							}
							pos++;
						} while (cursor.MoveToNext());
					}
					break;
			}
		}

		public void RenderDetails(int pos, int queryType, string detail, string customLabel, string typeLabel)
		{
			LinearLayout lV = CreateItemView(pos, queryType, detail, typeLabel, customLabel);
			cardViewContent.AddView(lV);
		}

		public LinearLayout CreateItemView(int pos, int queryType, string value, string typeLabel, string customLabel)
		{
			// Addresses, websites and any other query keep "object" as the saved type. Only the
			// phone and email cases below override it.
			string selectedType = "object";

			LayoutInflater inflater = LayoutInflater.From(Context);

			LinearLayout itemView = (LinearLayout)inflater.Inflate(Resource.Layout.ContactDetailItem, null, false);

			TextView tvItemValue = ( TextView) itemView.FindViewById(Resource.Id.tv_item_value);
			tvItemValue.Text = value;

			TextView tvItemInfo = ( TextView) itemView.FindViewById(Resource.Id.tv_item_info);
			tvItemInfo.Text = typeLabel;

			ImageView imgSelect = (ImageView)itemView.FindViewById(Resource.Id.img_select);
			switch (queryType)
			{
				case contactPhoneQueryID:
					// Only the first row of the phone and email lists shows the check mark. Other
					// rows hide the icon but keep its space, since Invisible still takes part in
					// layout.
					if ( pos == 1 )
						imgSelect.SetImageResource( Resource.Drawable.contact_picker_item_check );
					else
						imgSelect.Visibility = ViewStates.Invisible;
					selectedType = "phone";
					break;

				case contactEmailAddressQueryID:
					if ( pos == 1 )
						imgSelect.SetImageResource( Resource.Drawable.contact_picker_item_check );
					else
						imgSelect.Visibility = ViewStates.Invisible;
					selectedType = "email";

					break;
				default:
					break;

			}


			// Tapping the item stores it as the form value and closes the picker
			RelativeLayout rl = (RelativeLayout)itemView.FindViewById(Resource.Id.relativelayout1);
			rl.Click += new EventHandler((object sender, EventArgs args) =>
			{
				string strCustomLabel = string.Empty;

				// The type label wins over the custom label. The custom label is used only when
				// the type label is null, and an empty string is saved when both are null.
				if (typeLabel != null)
					strCustomLabel = typeLabel;
				else if (customLabel != null)
					strCustomLabel = customLabel;

				// The JSON uses single-quoted strings, which is why EscapeJsonString also escapes
				// single quotes. Type and label are lowercased, but the value keeps its case.
				string strJSON = "{'type': '" + EscapeJsonString(selectedType.ToLower()) + "', 'label': '" + EscapeJsonString(strCustomLabel.ToLower()) + "','value': '" + EscapeJsonString(value) + "'}";
				// The answer is keyed by the form node id passed to newInstance. The flag set next
				// tells the rest of the app the picker is closing with an answer.
				app.FormValues[nodeID] = strJSON;
				app.closingContactPicker = true;
				Activity.Finish();
			});

			return itemView;

		}

		// Escapes a value for use inside a quoted JSON string
		private static string EscapeJsonString(string s)
		{
			// A null value yields an empty string, so the JSON field is empty rather than missing.
			if (s == null)
				return string.Empty;

			StringBuilder sb = new StringBuilder(s.Length);
			foreach (char c in s)
			{
				switch (c)
				{
					case '\\': sb.Append("\\\\"); break;
					case '\'': sb.Append("\\'"); break;
					case '"': sb.Append("\\\""); break;
					default:
						if (c < ' ')
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						else
							sb.Append(c);
						break;
				}
			}
			return sb.ToString();
		}

		public Node.FormControls.ContactPicker nodeContactPicker;
		string nodeID;

		public void CreateSectionDivider(int count)
		{

			// Count 1 means this is the first non-empty section to load, so nothing sits above it
			// and it gets no divider. Every later section gets one, whatever order the loaders
			// finish in.
			if (count == 1)
				return;

			LayoutInflater inflater = LayoutInflater.From(Context);

			LinearLayout sectionView = (LinearLayout)inflater.Inflate(Resource.Layout.ContactDetailSectionLayout, null, false);

			cardViewContent.AddView(sectionView);
		}

		// Invoked when the system is detaching the UI loader from this
		// Fragment. Since Fragment keeps the Loader objects, this method isn't
		// automatically called when the loaders are running.
		public void OnLoaderReset(Android.Support.V4.Content.Loader p0)
		{
			// The rows already added to the card are left in place when a loader resets.
			return;
		}
	}
}
