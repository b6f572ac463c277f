// Stand-in for Android's SQLite classes (Android.Database.Sqlite): SQLiteOpenHelper, SQLiteDatabase and
// the cursors they return, over real SQLite (through SQLitePCL.raw). Database files live in the app's
// data folder (databases/<name>), as on Android; PRAGMA user_version holds the helper's version.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.Content;
using Android.Runtime;
using SQLitePCL;

namespace Android.Database.Sqlite
{
	public interface ICursorFactory : IJavaObject { }

	public class SQLiteException : SQLException
	{
		public SQLiteException (string message) : base (message) { }
	}

	public class SQLiteConstraintException : SQLiteException
	{
		public SQLiteConstraintException (string message) : base (message) { }
	}

	public enum Conflict
	{
		None = 0,
	}

	public sealed class SQLiteDatabase : Java.Lang.Object
	{
		public const int OpenReadonly = 1;
		public const int CreateIfNecessary = 0x10000000;

		static readonly object init = new object ();
		static bool initialized;

		internal static void EnsureProvider ()
		{
			lock (init) {
				if (initialized)
					return;
				raw.SetProvider (new SQLite3Provider_e_sqlite3 ());
				initialized = true;
			}
		}

		sqlite3 db;
		readonly object gate = new object ();
		int transactionDepth;
		bool transactionFailed, transactionSuccessful;

		SQLiteDatabase (string path, sqlite3 db)
		{
			Path = path;
			this.db = db;
		}

		public string Path { get; }
		public bool IsOpen => db != null;

		public static SQLiteDatabase OpenOrCreateDatabase (string path, ICursorFactory factory) => OpenDatabase (path, factory, CreateIfNecessary);

		public static SQLiteDatabase OpenDatabase (string path, ICursorFactory factory, int flags)
		{
			EnsureProvider ();
			if (path != ":memory:")
				Directory.CreateDirectory (System.IO.Path.GetDirectoryName (System.IO.Path.GetFullPath (path)));
			int f = raw.SQLITE_OPEN_FULLMUTEX | ((flags & OpenReadonly) != 0 ? raw.SQLITE_OPEN_READONLY : raw.SQLITE_OPEN_READWRITE);
			if ((flags & CreateIfNecessary) != 0)
				f |= raw.SQLITE_OPEN_CREATE;
			int rc = raw.sqlite3_open_v2 (path, out var handle, f, null);
			if (rc != raw.SQLITE_OK) {
				string msg = handle == null ? "unable to open database file" : raw.sqlite3_errmsg (handle).utf8_to_string ();
				handle?.Dispose ();
				throw new SQLiteException ("unknown error (code " + rc + "): Could not open database " + path + ": " + msg);
			}
			return new SQLiteDatabase (path, handle);
		}

		public int Version {
			get => (int) ScalarLong ("PRAGMA user_version");
			set => ExecSQL ("PRAGMA user_version = " + value);
		}

		sqlite3 Db => db ?? throw new Java.Lang.IllegalStateException ("attempt to re-open an already-closed object: SQLiteDatabase: " + Path);

		SQLiteException Error (int rc, string sql)
		{
			string msg = raw.sqlite3_errmsg (Db).utf8_to_string ();
			string text = msg + " (code " + rc + ")" + (sql == null ? "" : ": , while compiling: " + sql);
			return (rc & 0xff) == raw.SQLITE_CONSTRAINT ? new SQLiteConstraintException (text) : new SQLiteException (text);
		}

		static void Bind (sqlite3_stmt stmt, IReadOnlyList<object> args)
		{
			if (args == null)
				return;
			for (int i = 0; i < args.Count; i++) {
				object a = args[i] is Java.Lang.Object o && o.boxed != null ? o.boxed : args[i];
				int idx = i + 1;
				switch (a) {
				case null: raw.sqlite3_bind_null (stmt, idx); break;
				case string s: raw.sqlite3_bind_text (stmt, idx, s); break;
				case bool b: raw.sqlite3_bind_int64 (stmt, idx, b ? 1 : 0); break;
				case byte[] bytes: raw.sqlite3_bind_blob (stmt, idx, bytes); break;
				case double d: raw.sqlite3_bind_double (stmt, idx, d); break;
				case float f: raw.sqlite3_bind_double (stmt, idx, f); break;
				case decimal m: raw.sqlite3_bind_double (stmt, idx, (double) m); break;
				case sbyte _: case byte _: case short _: case ushort _: case int _: case uint _: case long _:
					raw.sqlite3_bind_int64 (stmt, idx, Convert.ToInt64 (a)); break;
				default: raw.sqlite3_bind_text (stmt, idx, a.ToString ()); break;
				}
			}
		}

		/// <summary>Runs each statement of the SQL; the rows of the last one that returns rows come back.</summary>
		MatrixCursor Run (string sql, IReadOnlyList<object> args, bool wantRows)
		{
			lock (gate) {
				MatrixCursor result = null;
				string rest = sql;
				bool first = true;
				while (!string.IsNullOrWhiteSpace (rest)) {
					int rc = raw.sqlite3_prepare_v3 (Db, rest, 0, out var stmt, out string tail);
					if (rc != raw.SQLITE_OK)
						throw Error (rc, sql);
					rest = tail;
					if (stmt == null)
						continue;
					using (stmt) {
						if (first)
							Bind (stmt, args);
						first = false;
						int cols = raw.sqlite3_column_count (stmt);
						MatrixCursor cursor = null;
						if (wantRows && cols > 0) {
							var names = new string[cols];
							for (int c = 0; c < cols; c++)
								names[c] = raw.sqlite3_column_name (stmt, c).utf8_to_string ();
							cursor = new MatrixCursor (names);
						}
						while (true) {
							rc = raw.sqlite3_step (stmt);
							if (rc == raw.SQLITE_DONE)
								break;
							if (rc != raw.SQLITE_ROW) {
								// Marking the whole transaction failed when a statement errors is
								// this stub's own rule. Android leaves the outcome to
								// SetTransactionSuccessful, so a caller that catches the error and
								// still marks success commits there but rolls back here.
								transactionFailed |= transactionDepth > 0;
								throw Error (rc, sql);
							}
							if (cursor != null) {
								var row = new object[cols];
								for (int c = 0; c < cols; c++) {
									switch (raw.sqlite3_column_type (stmt, c)) {
									case raw.SQLITE_INTEGER: row[c] = raw.sqlite3_column_int64 (stmt, c); break;
									case raw.SQLITE_FLOAT: row[c] = raw.sqlite3_column_double (stmt, c); break;
									case raw.SQLITE_TEXT: row[c] = raw.sqlite3_column_text (stmt, c).utf8_to_string (); break;
									case raw.SQLITE_BLOB: row[c] = raw.sqlite3_column_blob (stmt, c).ToArray (); break;
									default: row[c] = null; break;
									}
								}
								cursor.AddRow (row);
							}
						}
						if (cursor != null)
							result = cursor;
					}
				}
				return result;
			}
		}

		long ScalarLong (string sql)
		{
			var c = Run (sql, null, true);
			return c != null && c.MoveToFirst () ? c.GetLong (0) : 0;
		}

		public void ExecSQL (string sql) => Run (sql, null, false);

		/// <summary>
		/// Every row is read into a MatrixCursor before RawQuery returns. Android's SQLiteCursor
		/// instead fills its window from the statement as the cursor moves.
		/// </summary>
		public ICursor RawQuery (string sql, string[] selectionArgs)
			=> (ICursor) Run (sql, selectionArgs, true) ?? new MatrixCursor (new string[0]);

		public ICursor Query (string table, string[] columns, string selection, string[] selectionArgs, string groupBy, string having, string orderBy)
			=> Query (false, table, columns, selection, selectionArgs, groupBy, having, orderBy, null);

		public ICursor Query (bool distinct, string table, string[] columns, string selection, string[] selectionArgs, string groupBy, string having, string orderBy, string limit)
		{
			var sb = new StringBuilder ("SELECT ");
			if (distinct)
				sb.Append ("DISTINCT ");
			sb.Append (columns == null || columns.Length == 0 ? "*" : string.Join (", ", columns));
			sb.Append (" FROM ").Append (table);
			if (!string.IsNullOrEmpty (selection))
				sb.Append (" WHERE ").Append (selection);
			if (!string.IsNullOrEmpty (groupBy))
				sb.Append (" GROUP BY ").Append (groupBy);
			if (!string.IsNullOrEmpty (having))
				sb.Append (" HAVING ").Append (having);
			if (!string.IsNullOrEmpty (orderBy))
				sb.Append (" ORDER BY ").Append (orderBy);
			if (!string.IsNullOrEmpty (limit))
				sb.Append (" LIMIT ").Append (limit);
			return RawQuery (sb.ToString (), selectionArgs);
		}

		static readonly string[] conflictNames = { "", " OR ROLLBACK", " OR ABORT", " OR FAIL", " OR IGNORE", " OR REPLACE" };

		long DoInsert (string table, string nullColumnHack, ContentValues values, Conflict conflict)
		{
			var entries = values?.Entries.ToList () ?? new List<KeyValuePair<string, object>> ();
			var sb = new StringBuilder ("INSERT").Append (conflictNames[(int) conflict]).Append (" INTO ").Append (table).Append (" (");
			if (entries.Count == 0)
				sb.Append (nullColumnHack).Append (") VALUES (NULL)");
			else
				sb.Append (string.Join (",", entries.Select (e => e.Key))).Append (") VALUES (").Append (string.Join (",", entries.Select (_ => "?"))).Append (')');
			lock (gate) {
				Run (sb.ToString (), entries.Select (e => e.Value).ToList (), false);
				return raw.sqlite3_changes (Db) > 0 ? raw.sqlite3_last_insert_rowid (Db) : -1;
			}
		}

		public long Insert (string table, string nullColumnHack, ContentValues values)
		{
			try {
				return DoInsert (table, nullColumnHack, values, Conflict.None);
			} catch (SQLException e) {
				Console.Error.WriteLine ("SQLiteDatabase: Error inserting " + values + "\n" + e.Message);
				return -1;
			}
		}

		public int Update (string table, ContentValues values, string whereClause, string[] whereArgs)
			=> UpdateWithOnConflict (table, values, whereClause, whereArgs, Conflict.None);

		public int UpdateWithOnConflict (string table, ContentValues values, string whereClause, string[] whereArgs, Conflict conflictAlgorithm)
		{
			var entries = values?.Entries.ToList () ?? new List<KeyValuePair<string, object>> ();
			if (entries.Count == 0)
				throw new Java.Lang.IllegalArgumentException ("Empty values");
			var sql = "UPDATE" + conflictNames[(int) conflictAlgorithm] + " " + table + " SET " + string.Join (",", entries.Select (e => e.Key + "=?"))
				+ (string.IsNullOrEmpty (whereClause) ? "" : " WHERE " + whereClause);
			var args = entries.Select (e => e.Value).Concat (whereArgs ?? new string[0]).ToList ();
			lock (gate) {
				Run (sql, args, false);
				return raw.sqlite3_changes (Db);
			}
		}

		public int Delete (string table, string whereClause, string[] whereArgs)
		{
			var sql = "DELETE FROM " + table + (string.IsNullOrEmpty (whereClause) ? "" : " WHERE " + whereClause);
			lock (gate) {
				Run (sql, whereArgs, false);
				return raw.sqlite3_changes (Db);
			}
		}

		public void BeginTransaction ()
		{
			lock (gate) {
				if (transactionDepth++ == 0) {
					transactionFailed = false;
					Run ("BEGIN EXCLUSIVE", null, false);
				}
				transactionSuccessful = false;
			}
		}

		public void SetTransactionSuccessful ()
		{
			if (transactionDepth == 0)
				throw new Java.Lang.IllegalStateException ("no transaction pending");
			// A second call before EndTransaction is accepted here. Android throws
			// IllegalStateException when the current transaction is already marked successful.
			transactionSuccessful = true;
		}

		public void EndTransaction ()
		{
			lock (gate) {
				if (transactionDepth == 0)
					throw new Java.Lang.IllegalStateException ("no transaction pending");
				if (!transactionSuccessful)
					transactionFailed = true;
				transactionSuccessful = false;
				if (--transactionDepth == 0)
					Run (transactionFailed ? "ROLLBACK" : "COMMIT", null, false);
			}
		}

		public void Close ()
		{
			lock (gate) {
				if (db == null)
					return;
				raw.sqlite3_close_v2 (db);
				db.Dispose ();
				db = null;
			}
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing)
				Close ();
		}
	}

	public abstract class SQLiteOpenHelper : Java.Lang.Object
	{
		readonly Context context;
		readonly string name;
		readonly int version;
		SQLiteDatabase database;
		readonly object gate = new object ();

		protected SQLiteOpenHelper (Context context, string name, ICursorFactory factory, int version)
		{
			if (version < 1)
				throw new Java.Lang.IllegalArgumentException ("Version must be >= 1, was " + version);
			this.context = context;
			this.name = name;
			this.version = version;
		}

		public abstract void OnCreate (SQLiteDatabase db);
		public abstract void OnUpgrade (SQLiteDatabase db, int oldVersion, int newVersion);
		public virtual void OnDowngrade (SQLiteDatabase db, int oldVersion, int newVersion)
			=> throw new SQLiteException ("Can't downgrade database from version " + oldVersion + " to " + newVersion);
		public virtual void OnConfigure (SQLiteDatabase db) { }
		public virtual void OnOpen (SQLiteDatabase db) { }

		public SQLiteDatabase WritableDatabase => Get ();
		/// <summary>
		/// This opens the same read-write handle as WritableDatabase. Android falls back to a
		/// read-only open only when the writable open fails, and this stub has no such fallback.
		/// </summary>
		public SQLiteDatabase ReadableDatabase => Get ();

		SQLiteDatabase Get ()
		{
			lock (gate) {
				if (database != null && database.IsOpen)
					return database;
				string path = name == null ? ":memory:" : (context ?? Android.App.Application.Context).GetDatabasePath (name).AbsolutePath;
				var db = SQLiteDatabase.OpenOrCreateDatabase (path, null);
				try {
					OnConfigure (db);
					int current = db.Version;
					if (current != version) {
						db.BeginTransaction ();
						try {
							if (current == 0)
								OnCreate (db);
							else if (current > version)
								OnDowngrade (db, current, version);
							else
								OnUpgrade (db, current, version);
							db.Version = version;
							db.SetTransactionSuccessful ();
						} finally {
							db.EndTransaction ();
						}
					}
					OnOpen (db);
				} catch {
					db.Close ();
					throw;
				}
				return database = db;
			}
		}
	}
}
