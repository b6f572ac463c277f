/*
 * Exposes the AppState table read-only to other apps through a content provider. Query allows a
 * caller only if this app has a fixed package name, the caller's package has a fixed prefix, and
 * both share the same signing certificate. An accepted URI is then matched to either all rows or
 * one row by numeric ID. GetType maps the same two URI forms to list and item MIME types, while
 * insert, update and delete always throw.
 */
using Android.App;
using Android.Content;
using Android.Database;
using Android.Content.PM;
using Android.Net;
using System;
using Core.SQLiteAccess;
using Android.OS;

namespace Core.SQLiteAccess
{
    [ContentProvider(new string[] { "net.galnora.zenlalor.AppStateProvider" }, Exported = true)]
    public class AppStateProvider : ContentProvider
    {
        public const string AUTHORITY = "net.galnora.zenlalor.AppStateProvider";
        public static class InterfaceConsts
        {
            public const string Id = "_id";
            public const string Name = "Name";
        }

        private static string BASE_PATH = "AppState";
        // Built from AUTHORITY and BASE_PATH, giving the URI of the whole table; append "/<id>"
        // for one row.
        public static readonly Android.Net.Uri CONTENT_URI = Android.Net.Uri.Parse("content://" + AUTHORITY + "/" + BASE_PATH);
        public const string APPSTATES_MIME_TYPE = "vnd.android.cursor.dir/vnd.net.galnora.zenlalor.AppState";
        public const string APPSTATE_MIME_TYPE = "vnd.android.cursor.item/vnd.net.galnora.zenlalor.AppState";

        // Created in OnCreate, which the system calls before any Query.
        private DatabaseHelper galnoraDB;

        private const int GET_ALL = 0;
        private const int GET_ONE = 1;

        public override bool OnCreate()
        {
            galnoraDB = new DatabaseHelper(this.Context);
            return true;
        }
        // Static initializers run in textual order, so BASE_PATH above is already set when this
        // runs; moving this field above BASE_PATH would register a null path.
        private static UriMatcher uriMatcher = BuildUriMatcher();

        private static UriMatcher BuildUriMatcher()
        {
            UriMatcher matcher = new UriMatcher(UriMatcher.NoMatch);
            matcher.AddURI(AUTHORITY, BASE_PATH, GET_ALL);
            // "#" matches a numeric segment only, so ".../AppState/1" maps to GET_ONE while
            // ".../AppState/abc" matches nothing.
            matcher.AddURI(AUTHORITY, BASE_PATH + "/#", GET_ONE);
            return matcher;
        }

        public override ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            // GetNameForUid can return null for an unknown caller, which the null check below
            // turns into the SecurityException.
            string packageName = Context.PackageManager.GetNameForUid(Binder.CallingUid);
            CoreApplication app = (CoreApplication)Android.App.Application.Context;

            // All three checks must pass: the host package name, the caller's package prefix, and
            // a signature match between the caller's UID and this process.
            if (app != null && Context.PackageName == "com.ixnotia.first.mtickets" && packageName != null && packageName.StartsWith("com.ixnotia.first")
                && Context.PackageManager.CheckSignatures(Binder.CallingUid, Process.MyUid()) == SignatureResult.Match)
            {
                switch (uriMatcher.Match(uri))
                {
                    case GET_ALL:
                        return GetFromDatabase();
                    case GET_ONE:
                        // For ".../AppState/1" the last segment is "1", which is bound as a
                        // parameter and not spliced into the SQL.
                        string id = uri.LastPathSegment;
                        return GetFromDatabase(id);
                    default:
                        throw new Java.Lang.IllegalArgumentException("Unknown Uri: " + uri);
                }
            } else
            {
                throw new Java.Lang.SecurityException("Unknown packagename");
            }
        }
       
        // The caller owns the returned cursor and must close it.
        private ICursor GetFromDatabase()
        {
            var cursor = galnoraDB.ReadableDatabase.RawQuery(
                            "SELECT _id, Name FROM AppState", null);
            return cursor;
        }

        private ICursor GetFromDatabase(string id)
        {
            var cursor = galnoraDB.ReadableDatabase.RawQuery(
                            "SELECT _id, Name FROM AppState WHERE _id = ?", new string[] { id });
            return cursor;
        }

        public override string GetType(Android.Net.Uri uri)
        {
            switch (uriMatcher.Match(uri))
            {
                case GET_ALL:
                    return APPSTATES_MIME_TYPE;
                case GET_ONE:
                    return APPSTATE_MIME_TYPE;
                default:
                    throw new Java.Lang.IllegalArgumentException("Unknown Uri: " + uri);

            }
        }

        public override int Delete(Android.Net.Uri uri, string selection, string[] selectionArgs)
        {
            throw new Java.Lang.UnsupportedOperationException();
        }

        public override Android.Net.Uri Insert(Android.Net.Uri uri, ContentValues values)
        {
            throw new Java.Lang.UnsupportedOperationException();
        }

        public override int Update(Android.Net.Uri uri, ContentValues values, string selection, string[] selectionArgs)
        {
            throw new Java.Lang.UnsupportedOperationException();
        }
    }
}
