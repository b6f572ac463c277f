/*
 * Stores, lists and deletes rows of the SECUREWALLETITEMS table, each holding a name, a type and a
 * JSON text. Listing filters by type, deletion matches an ID inside the JSON or clears the table,
 * and each call opens the database through this repository's own helper.
 */
using Android.Content;
using Android.Database;
using System.Collections.Generic;

namespace Core.SQLiteAccess
{
    public class SecureWalletItemRepository
    {
        private DatabaseHelper _helper;

        public SecureWalletItemRepository(Context context)
        {
            _helper = new DatabaseHelper(context);
        }
        /// <summary>
        /// A null type is bound as an empty string. No match gives an empty list, not null.
        /// </summary>
        public IList<SecureWalletItem> GetAllWalletItems(string _itemType)
        {
            ICursor cursor = _helper.ReadableDatabase.Query("SECUREWALLETITEMS", null, "Type = ?", new string[] { _itemType ?? "" }, null, null, null);
            IList<SecureWalletItem> walletItems = new List<SecureWalletItem>();

            while (cursor.MoveToNext())
            {
                walletItems.Add(mapSecureWalletItem(cursor));
            }

            return walletItems;
        }
        /// <summary>
        /// Returns the new row ID, or -1 when SQLite rejects the insert.
        /// </summary>
        public long AddWalletItem(string _name, string _type, string _json)
        {
            ContentValues contentValues = new ContentValues();
            contentValues.Put("Name", _name);
            contentValues.Put("Type", _type);
            contentValues.Put("JSON", _json);

            return _helper.WritableDatabase.Insert("SECUREWALLETITEMS", null, contentValues);
        }

        /// <summary>
        /// Example: an _ID of "Ab_1" becomes the pattern %"ab\_1"%, which matches JSON containing
        /// "ab_1" or "AB_1" but not "abx1".
        /// </summary>
        public long DeleteWalletItem(string _ID)
        {
            // This matches the ID as a whole JSON string value, with LIKE's wildcards escaped;
            // SQLite LIKE ignores ASCII case. Every row whose JSON holds that value is removed,
            // and the count of deleted rows is returned.
            return _helper.WritableDatabase.Delete("SECUREWALLETITEMS", "JSON LIKE ? ESCAPE '\\'",
                    new string[] { "%\"" + _ID.ToLower().Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_") + "\"%" });
        }
        public long DeleteAllWalletItems()
        {
            return _helper.WritableDatabase.Delete("SECUREWALLETITEMS", null, null);
        }

        /// <summary>
        /// Columns are read by position, which depends on the table order rowID, Name, Type, JSON
        /// that a null projection returns.
        /// </summary>
        private SecureWalletItem mapSecureWalletItem(ICursor cursor)
        {
            return new SecureWalletItem()
            {
                Name = cursor.GetString(1),
                Type = cursor.GetString(2),
                JSON = cursor.GetString(3)
            };
        }
    }
}
