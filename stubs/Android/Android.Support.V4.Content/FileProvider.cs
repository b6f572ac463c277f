// Stand-in for the Android Support library's FileProvider (v4): hands out a Uri for a file of the app
// that another app (here: the device) can write or read. With no other process, the Uri names the
// file itself, so whoever is given it opens the file directly.
using System;
using System.IO;
using Android.Content;
using Android.Database;

namespace Android.Support.V4.Content
{
	public class FileProvider : ContentProvider
	{
		public FileProvider () { }

		public static Android.Net.Uri GetUriForFile (Context context, string authority, Java.IO.File file)
		{
			if (file == null)
				throw new ArgumentNullException (nameof (file));
			return Android.Net.Uri.FromFile (file);
		}

		public override bool OnCreate () => true;
		public override ICursor Query (Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => null;
		public override string GetType (Android.Net.Uri uri) => null;
		public override Android.Net.Uri Insert (Android.Net.Uri uri, ContentValues values) => throw new NotSupportedException ("No external inserts");
		public override int Delete (Android.Net.Uri uri, string selection, string[] selectionArgs) => 0;
		public override int Update (Android.Net.Uri uri, ContentValues values, string selection, string[] selectionArgs) => throw new NotSupportedException ("No external updates");
		public override Stream OpenInputStream (Android.Net.Uri uri) => File.OpenRead (uri.Path);
	}
}
