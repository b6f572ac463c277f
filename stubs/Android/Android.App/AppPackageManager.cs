// Stand-in for Android's PackageManager service as the device has it: one app installed (this one, described by its
// AndroidManifest.xml), the hardware the device has, and the activities the app can start.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
	sealed class AppPackageManager : PackageManager
	{
		static readonly HashSet<string> features = new HashSet<string> {
			FeatureCamera, FeatureCameraFront, FeatureCameraAny, FeatureLocation, FeatureLocationGps, FeatureLocationNetwork,
			FeatureWifi, FeatureTouchscreen,
		};

		/// <summary>Adds or removes a hardware feature of the device (e.g. PackageManager.FeatureNfc).</summary>
		public static void SetFeature (string name, bool present)
		{
			lock (features) {
				if (present)
					features.Add (name);
				else
					features.Remove (name);
			}
		}

		static readonly long installed = Java.Lang.JavaSystem.CurrentTimeMillis ();

		void Require (string packageName)
		{
			if (packageName != ActivityThread.PackageName)
				throw new NameNotFoundException (packageName);
		}

		public override ApplicationInfo GetApplicationInfo (string packageName, PackageInfoFlags flags)
		{
			Require (packageName);
			var meta = new Bundle ();
			foreach (var kv in ActivityThread.MetaData)
				meta.PutString (kv.Key, kv.Value);
			return new ApplicationInfo {
				PackageName = packageName,
				Name = Application.Current?.GetType ().FullName,
				ClassName = Application.Current?.GetType ().FullName,
				DataDir = ActivityThread.DataDirectory,
				SourceDir = System.IO.Path.Combine (ActivityThread.AppDirectory, "base.apk"),
				Uid = Process.MyUid (),
				TargetSdkVersion = (int) Build.VERSION.SdkInt,
				NonLocalizedLabelFormatted = ActivityThread.ApplicationLabel == null ? null : new Java.Lang.String (ActivityThread.ApplicationLabel),
				MetaData = (flags & PackageInfoFlags.MetaData) != 0 ? meta : null,
				Flags = ApplicationInfoFlags.Installed | ApplicationInfoFlags.HasCode | ApplicationInfoFlags.AllowBackup,
			};
		}

		public override PackageInfo GetPackageInfo (string packageName, PackageInfoFlags flags)
		{
			Require (packageName);
			return new PackageInfo {
				PackageName = packageName,
				VersionName = ActivityThread.VersionName,
				VersionCode = ActivityThread.VersionCode,
				FirstInstallTime = installed,
				LastUpdateTime = installed,
				ApplicationInfo = GetApplicationInfo (packageName, flags),
				RequestedPermissions = ActivityThread.ManifestPermissions.ToList (),
				Signatures = new List<Signature> { new Signature (System.Text.Encoding.UTF8.GetBytes (packageName)) },
			};
		}

		public override string GetNameForUid (int uid) => uid == Process.MyUid () ? ActivityThread.PackageName : null;

		public override SignatureResult CheckSignatures (int uid1, int uid2)
		{
			if (GetNameForUid (uid1) == null || GetNameForUid (uid2) == null)
				return SignatureResult.UnknownPackage;
			return SignatureResult.Match;
		}

		public override SignatureResult CheckSignatures (string pkg1, string pkg2)
			=> pkg1 == ActivityThread.PackageName && pkg2 == ActivityThread.PackageName ? SignatureResult.Match : SignatureResult.UnknownPackage;

		public override bool HasSystemFeature (string name)
		{
			lock (features)
				return features.Contains (name);
		}

		/// <summary>The app was sideloaded onto the stand-in device, not installed from a store.</summary>
		public override string GetInstallerPackageName (string packageName)
		{
			Require (packageName);
			return null;
		}

		public override IList<ResolveInfo> QueryIntentActivities (Intent intent, PackageInfoFlags flags)
		{
			var list = new List<ResolveInfo> ();
			var type = intent.ComponentType ?? (intent.Component != null ? ActivityThread.FindType (intent.Component.ClassName, typeof (Activity)) : null);
			if (type != null)
				list.Add (new ResolveInfo { ActivityInfo = new ActivityInfo { Name = type.FullName, PackageName = ActivityThread.PackageName }, IsDefault = true });
			else if (intent.Action != null)
				// Another app of the device handles the request (the device answers it).
				list.Add (new ResolveInfo { ActivityInfo = new ActivityInfo { Name = intent.Action, PackageName = "android" }, IsDefault = true });
			return list;
		}

		public override ResolveInfo ResolveActivity (Intent intent, PackageInfoFlags flags) => QueryIntentActivities (intent, flags).FirstOrDefault ();

		public override Java.Lang.ICharSequence GetApplicationLabelFormatted (ApplicationInfo info)
			=> info?.NonLocalizedLabelFormatted ?? new Java.Lang.String (info?.PackageName ?? "");

		public override Intent GetLaunchIntentForPackage (string packageName)
		{
			if (packageName != ActivityThread.PackageName)
				return null;
			var i = new Intent (Intent.ActionMain);
			i.AddCategory (Intent.CategoryLauncher);
			i.SetPackage (packageName);
			return i;
		}

		public override Permission CheckPermission (string permName, string pkgName) => ActivityThread.CheckPermission (permName);
	}
}
