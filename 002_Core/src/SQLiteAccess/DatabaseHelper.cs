/*
 * Opens the app's SQLite database at version 1. On first creation it builds the wallet-item and
 * AppState tables and seeds AppState row 1. OnUpgrade is empty, so raising DATABASE_VERSION runs
 * no schema changes.
 */
using Android.Content;
using Android.Database.Sqlite;

namespace Core.SQLiteAccess
{
    public class DatabaseHelper : SQLiteOpenHelper
    {
        private const string DATABASE_NAME = "galnora";
        private const int DATABASE_VERSION = 1;

        public DatabaseHelper(Context context) : base(context, DATABASE_NAME, null, DATABASE_VERSION)
        { }

        /// <summary>
        /// Runs only when the database file does not yet exist, not on every open.
        /// </summary>
        public override void OnCreate(SQLiteDatabase db)
        {
            db.ExecSQL("CREATE TABLE IF NOT EXISTS SECUREWALLETITEMS (rowID INTEGER PRIMARY KEY ASC, Name TEXT, Type TEXT, JSON TEXT)");
        
            db.ExecSQL("CREATE TABLE IF NOT EXISTS [AppState] ([_id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL UNIQUE, [Name] TEXT NOT NULL UNIQUE)");

            // Seeds row 1 that AppStateRepository.UpdateAuthToken later rewrites. The WHERE guard
            // skips the insert if that exact row is already present.
            db.ExecSQL("INSERT INTO AppState (_id, Name) SELECT 1, 'no auth token' WHERE NOT EXISTS(SELECT 1 FROM AppState WHERE _id = 1 AND Name = 'no auth token')");
        }

        public override void OnUpgrade(SQLiteDatabase db, int oldVersion, int newVersion)
        {
        }
    }
}
