// Stand-in for java.io: File (a path on the device's file system, here the real one), ISerializable
// and the I/O exceptions.
using System;
using System.IO;
using System.Linq;
using Android.Runtime;

namespace Java.IO
{
	[Register ("java/io/Serializable", DoNotGenerateAcw = true)]
	public interface ISerializable : IJavaObject { }

	[Register ("java/io/File", DoNotGenerateAcw = true)]
	public class File : Java.Lang.Object, ISerializable
	{

		readonly string path;

		public File (string pathname) { path = Normalize (pathname ?? throw new Java.Lang.NullPointerException ()); }
		public File (string parent, string child) : this (parent == null ? child : System.IO.Path.Combine (parent, child ?? "")) { }
		public File (File parent, string child) : this (parent?.path, child) { }
		public File (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { path = ""; }

		static string Normalize (string p) => p.Length > 1 ? p.TrimEnd ('/') : p;

		public string Path => path;
		public string AbsolutePath => System.IO.Path.GetFullPath (path.Length == 0 ? "." : path);
		public string Name => System.IO.Path.GetFileName (path);
		public string Parent => System.IO.Path.GetDirectoryName (path) is string p && p.Length > 0 ? p : null;
		public bool IsAbsolute => path.StartsWith ("/");
		public bool IsDirectory => Directory.Exists (path);
		public bool IsFile => System.IO.File.Exists (path);

		public bool Exists () => IsFile || IsDirectory;
		public long Length () => IsFile ? new FileInfo (path).Length : 0;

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

		public bool Delete ()
		{
			if (IsFile) {
				System.IO.File.Delete (path);
				return true;
			}
			if (IsDirectory && !Directory.EnumerateFileSystemEntries (path).Any ()) {
				Directory.Delete (path);
				return true;
			}
			return false;
		}


		public string[] List () => IsDirectory ? Directory.GetFileSystemEntries (path).Select (System.IO.Path.GetFileName).ToArray () : null;

		public static File CreateTempFile (string prefix, string suffix) => CreateTempFile (prefix, suffix, null);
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

	[Register ("java/io/IOException", DoNotGenerateAcw = true)]
	public class IOException : Java.Lang.Exception
	{
		public IOException () { }
		public IOException (string message) : base (message) { }
		public IOException (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) { }
	}

	[Register ("java/io/FileNotFoundException", DoNotGenerateAcw = true)]
	public class FileNotFoundException : IOException
	{
		public FileNotFoundException () { }
		public FileNotFoundException (string message) : base (message) { }
	}
}
