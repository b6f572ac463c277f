// Stand-in for the parts of Android.Provider the app uses: Settings (system settings: the device's id,
// airplane mode, the location settings screen), MediaStore, DocumentsContract and ContactsContract
// (the names and types of the contacts provider's columns; the device supplies the provider itself).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Content.Res;

namespace Android.Provider
{
	public sealed class Settings : Java.Lang.Object
	{
		public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";

		static readonly object gate = new object ();
		static string androidId;

		// A 64-bit id made when the app's data is first laid down, as Android gives each app one.
		static string AndroidId ()
		{
			lock (gate) {
				if (androidId != null)
					return androidId;
				string file = Path.Combine (Android.App.ActivityThread.DataDirectory ?? Path.GetTempPath (), "android_id");
				string v = File.Exists (file) ? File.ReadAllText (file).Trim () : null;
				// A new random id is written whenever the file is missing or empty, so removing
				// the app's data gives a new id here, whereas Android keeps the same id for the
				// app across reinstalls.
				if (string.IsNullOrEmpty (v)) {
					var bytes = new byte[8];
					global::System.Security.Cryptography.RandomNumberGenerator.Fill (bytes);
					v = string.Concat (bytes.Select (b => b.ToString ("x2")));
					Directory.CreateDirectory (Path.GetDirectoryName (file));
					File.WriteAllText (file, v);
				}
				return androidId = v;
			}
		}

		public class SettingNotFoundException : Android.Util.AndroidException
		{
			public SettingNotFoundException (string msg) : base (msg) { }
		}

		public sealed class Secure : Java.Lang.Object
		{
			public const string AndroidId = "android_id";
			/// <summary>
			/// Only android_id has a value here; every other name gives null, though Android
			/// returns the stored value of its other secure settings.
			/// </summary>
			public static string GetString (ContentResolver resolver, string name) => name == AndroidId ? Settings.AndroidId () : null;
		}

		// The device is never in airplane mode; it has no other global setting.
		public sealed class Global : Java.Lang.Object
		{
			public const string AirplaneModeOn = "airplane_mode_on";
			public static int GetInt (ContentResolver cr, string name) => name == AirplaneModeOn ? 0 : throw new SettingNotFoundException (name);
		}
	}

	public sealed class MediaStore : Java.Lang.Object
	{
		public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
		public const string ExtraOutput = "output";

		public sealed class Images : Java.Lang.Object
		{
			public sealed class Media : Java.Lang.Object
			{
				public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse ("content://media/external/images/media");
			}
		}

		public sealed class Video : Java.Lang.Object
		{
			public sealed class Media : Java.Lang.Object
			{
				public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse ("content://media/external/video/media");
			}
		}

		public sealed class Audio : Java.Lang.Object
		{
			public sealed class Media : Java.Lang.Object
			{
				public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse ("content://media/external/audio/media");
			}
		}
	}

	public sealed class DocumentsContract : Java.Lang.Object
	{
		// content://<authority>/document/<id> or content://<authority>/tree/<id>/document/<id>
		public static bool IsDocumentUri (Context context, Android.Net.Uri uri)
		{
			// The context is ignored and only the path's shape is checked, while Android also
			// requires the authority to belong to a registered documents provider.
			if (uri == null || uri.Scheme != ContentResolver.SchemeContent)
				return false;
			var p = uri.PathSegments;
			return (p.Count == 2 && p[0] == "document") || (p.Count == 4 && p[0] == "tree" && p[2] == "document");
		}

		public static string GetDocumentId (Android.Net.Uri documentUri)
		{
			var p = documentUri.PathSegments;
			if (p.Count >= 2 && p[0] == "document")
				return p[1];
			if (p.Count >= 4 && p[0] == "tree" && p[2] == "document")
				return p[3];
			throw new Java.Lang.IllegalArgumentException ("Invalid URI: " + documentUri);
		}
	}

	public enum AddressDataKind
	{
	}

	public enum EmailDataKind
	{
	}

	public enum PhoneDataKind
	{
	}

	public sealed class ContactsContract : Java.Lang.Object
	{
		public const string Authority = "com.android.contacts";

		public sealed class Contacts : Java.Lang.Object
		{
			public static Android.Net.Uri ContentUri => Android.Net.Uri.Parse ("content://" + Authority + "/contacts");

			public static class InterfaceConsts
			{
				public const string Id = "_id";
				public const string DisplayName = "display_name";
			}
		}

		public sealed class Data : Java.Lang.Object
		{
			public static class InterfaceConsts
			{
				public const string Mimetype = "mimetype";
			}
		}

		public sealed class CommonDataKinds : Java.Lang.Object
		{
			/// <summary>
			/// The resources argument is ignored and the labels are fixed English text, while
			/// Android loads them from its localized resources; a custom type with an empty label
			/// gives the empty label here, where Android shows its "Custom" text.
			/// </summary>
			static string Label (string label, int type, Dictionary<int, string> names) =>
				type == 0 ? (label ?? "Custom") : names.TryGetValue (type, out var n) ? n : "Other";

			public sealed class StructuredPostal : Java.Lang.Object
			{
				public const string ContentItemType = "vnd.android.cursor.item/postal-address_v2";
				public static string GetTypeLabel (Resources res, AddressDataKind type, string label)
					=> Label (label, (int) type, new Dictionary<int, string> { [1] = "Home", [2] = "Work", [3] = "Other" });
			}

			public sealed class Email : Java.Lang.Object
			{
				public const string ContentItemType = "vnd.android.cursor.item/email_v2";
				public static string GetTypeLabel (Resources res, EmailDataKind type, string label)
					=> Label (label, (int) type, new Dictionary<int, string> { [1] = "Home", [2] = "Work", [3] = "Other", [4] = "Mobile" });
			}

			public sealed class Phone : Java.Lang.Object
			{
				public const string ContentItemType = "vnd.android.cursor.item/phone_v2";
				public static string GetTypeLabel (Resources res, PhoneDataKind type, string label)
					=> Label (label, (int) type, new Dictionary<int, string> {
						[1] = "Home", [2] = "Mobile", [3] = "Work", [4] = "Work Fax", [5] = "Home Fax", [6] = "Pager", [7] = "Other",
						[8] = "Callback", [9] = "Car", [10] = "Company Main", [11] = "ISDN", [12] = "Main", [13] = "Other Fax",
						[14] = "Radio", [15] = "Telex", [16] = "TTY TDD", [17] = "Work Mobile", [18] = "Work Pager", [19] = "Assistant", [20] = "MMS",
					});
			}

			public sealed class Website : Java.Lang.Object
			{
				public const string ContentItemType = "vnd.android.cursor.item/website";
			}
		}
	}
}

namespace Android.Content
{
	public class ContentUris : Java.Lang.Object
	{
		public static Android.Net.Uri WithAppendedId (Android.Net.Uri contentUri, long id) => contentUri.BuildUpon ().AppendEncodedPath (id.ToString ()).Build ();
	}
}
