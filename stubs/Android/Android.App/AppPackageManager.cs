// Stand-in for Android's PackageManager service as the device has it: this app (described by its AndroidManifest.xml)
// and the other apps the device installs beside it, the hardware the device has, and the activities the app can start.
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

		// The other apps on the device: uid -> package, and whether the app's maker signed it with the app's key.
		static readonly Dictionary<int, (string package, bool appsKey)> others = new Dictionary<int, (string, bool)> ();

		/// <summary>Installs another app on the device (its package only), signed with this app's key or another
		/// maker's. Returns its uid.</summary>
		public static int InstallOther (string packageName, bool signedWithAppsKey)
		{
			lock (others) {
				int uid = others.FirstOrDefault (o => o.Value.package == packageName).Key;
				if (uid == 0)
					uid = Process.MyUid () + 1 + others.Count;
				others[uid] = (packageName, signedWithAppsKey);
				return uid;
			}
		}

		static bool IsOther (string packageName, out bool appsKey)
		{
			lock (others) {
				var found = others.Values.FirstOrDefault (o => o.package == packageName);
				appsKey = found.appsKey;
				return found.package != null;
			}
		}

		void Require (string packageName)
		{
			if (packageName != ActivityThread.PackageName)
				throw new NameNotFoundException (packageName);
		}

		public override ApplicationInfo GetApplicationInfo (string packageName, PackageInfoFlags flags)
		{
			Require (packageName);
			return new ApplicationInfo {
				PackageName = packageName,
				NonLocalizedLabelFormatted = ActivityThread.ApplicationLabel == null ? null : new Java.Lang.String (ActivityThread.ApplicationLabel),
			};
		}

		public override PackageInfo GetPackageInfo (string packageName, PackageInfoFlags flags)
		{
			if (IsOther (packageName, out _))
				return new PackageInfo ();
			Require (packageName);
			return new PackageInfo { VersionCode = ActivityThread.VersionCode };
		}

		public override string GetNameForUid (int uid)
		{
			if (uid == Process.MyUid ())
				return ActivityThread.PackageName;
			lock (others)
				return others.TryGetValue (uid, out var other) ? other.package : null;
		}

		public override SignatureResult CheckSignatures (int uid1, int uid2)
			=> CheckSignatures (GetNameForUid (uid1), GetNameForUid (uid2));

		public override SignatureResult CheckSignatures (string pkg1, string pkg2)
		{
			string key1 = SignerOf (pkg1), key2 = SignerOf (pkg2);
			if (key1 == null || key2 == null)
				return SignatureResult.UnknownPackage;
			return key1 == key2 ? SignatureResult.Match : SignatureResult.NoMatch;
		}

		// Whose key signed the package: the app's, or (for another maker's app) its own.
		static string SignerOf (string packageName)
		{
			if (packageName == null)
				return null;
			if (packageName == ActivityThread.PackageName)
				return packageName;
			return IsOther (packageName, out bool appsKey) ? (appsKey ? ActivityThread.PackageName : packageName) : null;
		}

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
				list.Add (new ResolveInfo { ActivityInfo = new ActivityInfo { PackageName = ActivityThread.PackageName } });
			else if (intent.Action != null)
				// Another app of the device handles the request (the device answers it).
				list.Add (new ResolveInfo { ActivityInfo = new ActivityInfo { PackageName = "android" } });
			return list;
		}

		public override Java.Lang.ICharSequence GetApplicationLabelFormatted (ApplicationInfo info)
			=> info?.NonLocalizedLabelFormatted ?? new Java.Lang.String (info?.PackageName ?? "");
	}
}
