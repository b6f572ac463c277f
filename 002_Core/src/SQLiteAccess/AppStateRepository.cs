/*
 * Reads and updates rows of the AppState table through its own DatabaseHelper. UpdateAuthToken
 * rewrites the name of row 1, the row DatabaseHelper seeds on creation.
 */
namespace Core.SQLiteAccess
{
    using Android.Content;
    using Android.Database;
    using System;

    public class AppStateRepository
    {
        private DatabaseHelper _helper;

        public AppStateRepository(Context context)
        {
            _helper = new DatabaseHelper(context);
        }

        public void GetItemByID(string id)
        {

            // A null id is bound as an empty string. Each matching row's first two columns are
            // written to the console, and nothing is returned.
            ICursor cursor = _helper.ReadableDatabase.Query("AppState", null, "_id = ?", new string[] { id ?? "" }, null, null, null);

            while (cursor.MoveToNext())
            {
                Console.WriteLine(cursor.GetString(0) + cursor.GetString(1));
                Console.WriteLine();
            }
        }

        public long UpdateAuthToken(string name)
        {
            ContentValues contentValues = new ContentValues();
            contentValues.Put("Name", name);

            // Returns the number of rows changed: 1 when the seeded row exists and 0 otherwise.
            return _helper.WritableDatabase.Update("AppState", contentValues, "_id = '1'", null);
        }
    }
}
