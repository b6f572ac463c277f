// Stand-in for Android's cursors (Android.Database): ICursor, the rows a query returns, and
// MatrixCursor, a cursor over rows held in memory (what the SQLite classes and providers answer with).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Runtime;

namespace Android.Database
{
	public interface ICursor : IJavaObject
	{
		int Count { get; }
		int ColumnCount { get; }
		bool MoveToFirst ();
		bool MoveToNext ();
		int GetColumnIndex (string columnName);
		int GetColumnIndexOrThrow (string columnName);
		string GetColumnName (int columnIndex);
		string GetString (int columnIndex);
		int GetInt (int columnIndex);
		void Close ();
	}

	public class CursorIndexOutOfBoundsException : Java.Lang.IndexOutOfBoundsException
	{
		public CursorIndexOutOfBoundsException (string message) : base (message) { }
	}

	public class SQLException : Java.Lang.RuntimeException
	{
		public SQLException (string message) : base (message) { }
	}

	/// <summary>A cursor over rows held in memory.</summary>
	public class MatrixCursor : Java.Lang.Object, ICursor
	{
		readonly string[] columns;
		readonly List<object[]> rows = new List<object[]> ();
		int position = -1;
		bool closed;

		public MatrixCursor (string[] columnNames) { columns = columnNames ?? new string[0]; }

		public void AddRow (object[] columnValues)
		{
			if (columnValues == null || columnValues.Length != columns.Length)
				throw new Java.Lang.IllegalArgumentException ("columnNames.length = " + columns.Length + ", columnValues.length = " + (columnValues?.Length ?? 0));
			rows.Add (columnValues.Select (v => v is Java.Lang.Object o && o.boxed != null ? o.boxed : v).ToArray ());
		}

		public int Count => rows.Count;
		public int ColumnCount => columns.Length;

		public bool MoveToPosition (int p)
		{
			if (p >= rows.Count) {
				position = rows.Count;
				return false;
			}
			if (p < 0) {
				position = -1;
				return false;
			}
			position = p;
			return true;
		}
		public bool MoveToFirst () => MoveToPosition (0);
		public bool MoveToNext () => MoveToPosition (position + 1);

		public int GetColumnIndex (string columnName)
		{
			int dot = columnName?.LastIndexOf ('.') ?? -1;
			if (dot >= 0)
				columnName = columnName.Substring (dot + 1);
			for (int i = 0; i < columns.Length; i++)
				if (string.Equals (columns[i], columnName, StringComparison.OrdinalIgnoreCase))
					return i;
			return -1;
		}
		public int GetColumnIndexOrThrow (string columnName)
		{
			int i = GetColumnIndex (columnName);
			if (i < 0)
				throw new Java.Lang.IllegalArgumentException ("column '" + columnName + "' does not exist");
			return i;
		}
		public string GetColumnName (int columnIndex) => columns[columnIndex];

		object Value (int column)
		{
			if (closed)
				throw new Java.Lang.IllegalStateException ("Cannot perform this operation because the cursor is closed.");
			if (position < 0 || position >= rows.Count)
				throw new CursorIndexOutOfBoundsException ("Index " + position + " requested, with a size of " + rows.Count);
			if (column < 0 || column >= columns.Length)
				throw new CursorIndexOutOfBoundsException ("Requested column: " + column + ", # of columns: " + columns.Length);
			return rows[position][column];
		}

		static readonly CultureInfo inv = CultureInfo.InvariantCulture;

		/// <summary>
		/// A byte[] value comes back decoded as UTF-8 here, whereas Android's MatrixCursor returns
		/// the array's toString() text.
		/// </summary>
		public string GetString (int columnIndex) => Value (columnIndex) switch {
			null => null,
			byte[] b => System.Text.Encoding.UTF8.GetString (b),
			double d => d.ToString ("R", inv),
			float f => f.ToString ("R", inv),
			var v => Convert.ToString (v, inv),
		};
		/// <summary>
		/// A string that is not an integer falls back to a double parse and then to 0, and a bool
		/// gives 1 or 0. Android's MatrixCursor parses the value's text with Long.parseLong and
		/// throws on such values.
		/// </summary>
		long Integer (int columnIndex) => Value (columnIndex) switch {
			null => 0,
			string s => long.TryParse (s, NumberStyles.Integer, inv, out long l) ? l : double.TryParse (s, NumberStyles.Float, inv, out double d) ? (long) d : 0,
			bool b => b ? 1 : 0,
			double d => (long) d,
			float f => (long) f,
			var v => Convert.ToInt64 (v, inv),
		};
		public int GetInt (int columnIndex) => (int) Integer (columnIndex);
		public long GetLong (int columnIndex) => Integer (columnIndex);

		public void Close () => closed = true;
		protected override void Dispose (bool disposing) => Close ();
	}
}
