// Stand-in for the phone's contacts app and its provider (authority "com.android.contacts"): holds the
// contacts the user picks on the device, and answers the app's queries for a contact
// (content://com.android.contacts/contacts/<id>: _id, display_name) and for its details
// (.../contacts/<id>/data with a mimetype selection: _id, data1 = the value, data2 = the kind, data3 = the label).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Database;

namespace Device
{
	public sealed class Contacts : ContentProvider
	{
		public const string Authority = "com.android.contacts";
		const string PhoneType = "vnd.android.cursor.item/phone_v2";

		static readonly Contacts provider = new Contacts ();
		readonly List<(long id, string name, string number)> people = new List<(long, string, string)> ();

		/// <summary>Adds a contact to the phone; returns its uri (what the contacts app hands back when it is picked).</summary>
		public static Android.Net.Uri Add (string name, string number)
		{
			// The app's start clears the providers, so the phone's own one is registered when it is needed.
			ContentResolver.RegisterProvider (Authority, provider);
			long id;
			lock (provider.people) {
				id = provider.people.Count + 1;
				provider.people.Add ((id, name, number));
			}
			return Android.Net.Uri.Parse ("content://" + Authority + "/contacts/" + id);
		}

		public override bool OnCreate () => true;

		public override ICursor Query (Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			var segments = uri.PathSegments?.ToList () ?? new List<string> ();
			(long id, string name, string number) person = default;
			if (segments.Count >= 2 && long.TryParse (segments[1], out long id))
				lock (people)
					person = people.FirstOrDefault (p => p.id == id);
			if (person.name == null)
				return new MatrixCursor (projection ?? new[] { "_id" });

			if (segments.Count == 2) {
				var columns = projection ?? new[] { "_id", "display_name" };
				var cursor = new MatrixCursor (columns);
				cursor.AddRow (columns.Select (c => c == "_id" ? (object) person.id : c == "display_name" ? person.name : null).ToArray ());
				return cursor;
			}
			var detailColumns = projection ?? new[] { "_id", "data1", "data2", "data3" };
			var details = new MatrixCursor (detailColumns);
			var mimetype = selection == null ? null : Regex.Match (selection, "mimetype\\s*=\\s*'([^']*)'").Groups[1].Value;
			if (segments.Count == 3 && segments[2] == "data" && (string.IsNullOrEmpty (mimetype) || mimetype == PhoneType))
				// data2 = 2: a mobile number.
				details.AddRow (detailColumns.Select (c => c == "_id" ? (object) person.id : c == "data1" ? person.number : c == "data2" ? (object) 2 : c == "mimetype" ? PhoneType : null).ToArray ());
			return details;
		}

		public override string GetType (Android.Net.Uri uri) => "vnd.android.cursor.item/contact";
		public override Android.Net.Uri Insert (Android.Net.Uri uri, ContentValues values) => null;
		public override int Delete (Android.Net.Uri uri, string selection, string[] selectionArgs) => 0;
		public override int Update (Android.Net.Uri uri, ContentValues values, string selection, string[] selectionArgs) => 0;
	}
}
