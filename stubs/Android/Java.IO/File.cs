// Stand-in for java.io: File (a path on the device's file system, here the real one), ISerializable
// and the I/O exceptions.
using System;
using System.IO;
using Android.Runtime;

namespace Java.IO
{
	/// <summary>
	/// Maps java.io.File onto the real file system through System.IO.
	/// </summary>
	public interface ISerializable : IJavaObject { }

	public class File : Java.Lang.Object, ISerializable
	{
		readonly string path;

		public File (string pathname) { path = Normalize (pathname ?? throw new Java.Lang.NullPointerException ()); }
		/// <summary>
		/// Unlike java.io.File, a null child gives the parent path instead of NullPointerException.
		/// An absolute child replaces the parent, as Path.Combine does, where Java would append it.
		/// </summary>
		public File (string parent, string child) : this (parent == null ? child : System.IO.Path.Combine (parent, child ?? "")) { }
		public File (File parent, string child) : this (parent?.path, child) { }

		static string Normalize (string p) => p.Length > 1 ? p.TrimEnd ('/') : p;
		public string AbsolutePath => System.IO.Path.GetFullPath (path.Length == 0 ? "." : path);
		public bool IsDirectory => Directory.Exists (path);
		public bool IsFile => System.IO.File.Exists (path);

		public bool Exists () => IsFile || IsDirectory;

		public bool Mkdirs ()
		{
			if (Exists ())
				return false;
			Directory.CreateDirectory (path);
			return true;
		}

		public bool CreateNewFile ()
		{
			if (Exists ())
				return false;
			try {
				using (new FileStream (path, FileMode.CreateNew)) { }
				return true;
			} catch (DirectoryNotFoundException e) {
				throw new IOException (e.Message);
			}
		}
		public static File CreateTempFile (string prefix, string suffix, File directory)
		{
			if (prefix == null || prefix.Length < 3)
				throw new Java.Lang.IllegalArgumentException ("Prefix string too short");
			string dir = directory?.path ?? System.IO.Path.GetTempPath ();
			if (!Directory.Exists (dir))
				throw new IOException ("No such file or directory");
			var rnd = new Random ();
			while (true) {
				var f = new File (dir, prefix + ((long) rnd.Next () * 1000 + rnd.Next (1000)).ToString () + (suffix ?? ".tmp"));
				if (f.CreateNewFile ())
					return f;
			}
		}

		public override bool Equals (object obj) => obj is File f && f.path == path;
		public override int GetHashCode () => path.GetHashCode ();
		public override string ToString () => path;
	}

	public class IOException : Java.Lang.Exception
	{
		public IOException (string message) : base (message) { }
	}

	public class FileNotFoundException : IOException
	{
		public FileNotFoundException (string message) : base (message) { }
	}
}
