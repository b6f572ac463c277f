// Stand-in for Android's PackageManager and what it describes (PackageInfo, ApplicationInfo,
// ResolveInfo...) and the enums of Android.Content.PM. The device has this app (and any others it installs beside it); what the
// manager says about it comes from the app's AndroidManifest.xml.
using System;
using System.Collections.Generic;

namespace Android.Content.PM
{
	/// <summary>
	/// Only Portrait (1) and Unspecified (-1) of Android's orientation values exist in this stub;
	/// Landscape (0) and the rest have no name here.
	/// </summary>
	public enum Permission { Denied = -1, Granted = 0 }

	public enum SignatureResult
	{
		Match = 0,
		NoMatch = -3,
		UnknownPackage = -4,
	}

	public enum ScreenOrientation
	{
		Unspecified = -1,
		Portrait = 1,
	}

	[Flags]
	public enum ConfigChanges
	{
		/// <summary>
		/// The bits keep Android's values, but this stub defines only these three of Android's
		/// config-change flags.
		/// </summary>
		KeyboardHidden = 32,
		Orientation = 128,
		ScreenSize = 1024,
	}

	[Flags]
	public enum PackageInfoFlags
	{
		Activities = 1,
		MetaData = 128,
		MatchDefaultOnly = 65536,
	}

	public abstract class PackageManager : Java.Lang.Object
	{
		public const string FeatureCamera = "android.hardware.camera";
		public const string FeatureCameraFront = "android.hardware.camera.front";
		public const string FeatureCameraAny = "android.hardware.camera.any";
		public const string FeatureNfc = "android.hardware.nfc";
		public const string FeatureLocation = "android.hardware.location";
		public const string FeatureLocationGps = "android.hardware.location.gps";
		public const string FeatureLocationNetwork = "android.hardware.location.network";
		public const string FeatureWifi = "android.hardware.wifi";
		public const string FeatureTouchscreen = "android.hardware.touchscreen";

		protected PackageManager () { }

		public abstract PackageInfo GetPackageInfo (string packageName, PackageInfoFlags flags);
		public abstract ApplicationInfo GetApplicationInfo (string packageName, PackageInfoFlags flags);
		public abstract string GetNameForUid (int uid);
		public abstract SignatureResult CheckSignatures (int uid1, int uid2);
		public abstract SignatureResult CheckSignatures (string pkg1, string pkg2);
		public abstract bool HasSystemFeature (string name);
		public abstract string GetInstallerPackageName (string packageName);
		public abstract IList<ResolveInfo> QueryIntentActivities (Intent intent, PackageInfoFlags flags);
		public abstract Java.Lang.ICharSequence GetApplicationLabelFormatted (ApplicationInfo info);
		public string GetApplicationLabel (ApplicationInfo info) => GetApplicationLabelFormatted (info)?.ToString ();

		public class NameNotFoundException : Android.Util.AndroidException
		{
			public NameNotFoundException (string name) : base (name) { }
		}
	}

	public class PackageItemInfo : Java.Lang.Object
	{
		public string PackageName { get; set; }
		public Java.Lang.ICharSequence NonLocalizedLabelFormatted { get; set; }
	}

	public class ApplicationInfo : PackageItemInfo
	{
	}

	public class ComponentInfo : PackageItemInfo
	{
	}

	public class ActivityInfo : ComponentInfo
	{
	}

	public class ResolveInfo : Java.Lang.Object
	{
		public ActivityInfo ActivityInfo { get; set; }
	}

	public class PackageInfo : Java.Lang.Object
	{
		public int VersionCode { get; set; }
	}
}

namespace Android.Util
{
	public class AndroidException : Java.Lang.Exception
	{
		public AndroidException () { }
		public AndroidException (string message) : base (message) { }
	}
}
