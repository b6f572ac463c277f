/*
 * SQLite table row holding a named, typed JSON payload, keyed by an auto-incremented row ID.
 */
using System;
using Newtonsoft.Json;
using SQLite;

namespace Core
{
    public class SecureWalletItem
    {
        [PrimaryKey, AutoIncrement]
        public long rowID { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string JSON { get; set; }
    }
}
