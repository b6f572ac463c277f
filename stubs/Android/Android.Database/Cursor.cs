// Stand-in for Android's cursors (Android.Database): ICursor, the rows a query returns, and
// MatrixCursor, a cursor over rows held in memory (what the SQLite classes and providers answer with).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Runtime;

namespace Android.Database
{
	public enum FieldType
	{
		Null = 0,
		Integer = 1,
		Float = 2,
		String = 3,
		Blob = 4,
	}

	[Register ("android/database/Cursor", DoNotGenerateAcw = true)]
	public interface ICursor : IJavaObject
	{
		int Count { get; }
		int Position { get; }
		int ColumnCount { get; }
		bool IsClosed { get; }
		bool IsFirst { get; }
		bool IsLast { get; }
		bool IsBeforeFirst { get; }
		bool IsAfterLast { get; }
		bool Move (int offset);
		bool MoveToPosition (int position);
		bool MoveToFirst ();
		bool MoveToLast ();
		bool MoveToNext ();
		bool MoveToPrevious ();
		int GetColumnIndex (string columnName);
		int GetColumnIndexOrThrow (string columnName);
		string GetColumnName (int columnIndex);
		string[] GetColumnNames ();
		byte[] GetBlob (int columnIndex);
		string GetString (int columnIndex);
		short GetShort (int columnIndex);
		int GetInt (int columnIndex);
		long GetLong (int columnIndex);
		float GetFloat (int columnIndex);
		double GetDouble (int columnIndex);
		FieldType GetType (int columnIndex);
		bool IsNull (int columnIndex);
		void Close ();
	}

	public class CursorIndexOutOfBoundsException : Java.Lang.IndexOutOfBoundsException
	{
		public CursorIndexOutOfBoundsException (string message) : base (message) { }
	}

	public class SQLException : Java.Lang.RuntimeException
	{
		public SQLException () { }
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
		public MatrixCursor (string[] columnNames, int initialCapacity) : this (columnNames) { }

		public void AddRow (object[] columnValues)
		{
			if (columnValues == null || columnValues.Length != columns.Length)
				throw new Java.Lang.IllegalArgumentException ("columnNames.length = " + columns.Length + ", columnValues.length = " + (columnValues?.Length ?? 0));
			rows.Add (columnValues.Select (v => v is Java.Lang.Object o && o.boxed != null ? o.boxed : v).ToArray ());
		}
		public void AddRow (IEnumerable<object> columnValues) => AddRow (columnValues.ToArray ());

		public int Count => rows.Count;
		public int Position => position;
		public int ColumnCount => columns.Length;
		public bool IsClosed => closed;
		public bool IsFirst => position == 0 && rows.Count > 0;
		public bool IsLast => rows.Count > 0 && position == rows.Count - 1;
		public bool IsBeforeFirst => rows.Count == 0 || position == -1;
		public bool IsAfterLast => rows.Count == 0 || position == rows.Count;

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
		public bool Move (int offset) => MoveToPosition (position + offset);
		public bool MoveToFirst () => MoveToPosition (0);
		public bool MoveToLast () => MoveToPosition (rows.Count - 1);
		public bool MoveToNext () => MoveToPosition (position + 1);
		public bool MoveToPrevious () => MoveToPosition (position - 1);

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
		public string[] GetColumnNames () => (string[]) columns.Clone ();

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

		public string GetString (int columnIndex) => Value (columnIndex) switch {
			null => null,
			byte[] b => System.Text.Encoding.UTF8.GetString (b),
			double d => d.ToString ("R", inv),
			float f => f.ToString ("R", inv),
			var v => Convert.ToString (v, inv),
		};
		public byte[] GetBlob (int columnIndex) => Value (columnIndex) switch {
			null => null,
			byte[] b => b,
			var v => System.Text.Encoding.UTF8.GetBytes (Convert.ToString (v, inv)),
		};
		long Integer (int columnIndex) => Value (columnIndex) switch {
			null => 0,
			string s => long.TryParse (s, NumberStyles.Integer, inv, out long l) ? l : double.TryParse (s, NumberStyles.Float, inv, out double d) ? (long) d : 0,
			bool b => b ? 1 : 0,
			double d => (long) d,
			float f => (long) f,
			var v => Convert.ToInt64 (v, inv),
		};
		double Real (int columnIndex) => Value (columnIndex) switch {
			null => 0,
			string s => double.TryParse (s, NumberStyles.Float, inv, out double d) ? d : 0,
			bool b => b ? 1 : 0,
			var v => Convert.ToDouble (v, inv),
		};
		public short GetShort (int columnIndex) => (short) Integer (columnIndex);
		public int GetInt (int columnIndex) => (int) Integer (columnIndex);
		public long GetLong (int columnIndex) => Integer (columnIndex);
		public float GetFloat (int columnIndex) => (float) Real (columnIndex);
		public double GetDouble (int columnIndex) => Real (columnIndex);
		public bool IsNull (int columnIndex) => Value (columnIndex) == null;
		public FieldType GetType (int columnIndex) => Value (columnIndex) switch {
			null => FieldType.Null,
			byte[] _ => FieldType.Blob,
			string _ => FieldType.String,
			double _ => FieldType.Float,
			float _ => FieldType.Float,
			_ => FieldType.Integer,
		};

		public void Close () => closed = true;
		protected override void Dispose (bool disposing) => Close ();
	}
}
