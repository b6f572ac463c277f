/*
 * Decides whether the device appears rooted by combining five checks: build tags containing
 * test-keys, a Superuser APK file, su found by running which, an installed SuperSU package, and a
 * su file in common directories. Because || short-circuits, isDeviceRooted returns true at the
 * first check that succeeds. So a match on build tags skips the file lookups and the process
 * launch.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Content.PM;

namespace Core
{
    public class Root
    {
        public bool isDeviceRooted(Context context)
        {
            // Each check runs on a fresh Root; Root has no fields, so this gives the same result
            // as calling them on this.
            return new Root().checkRootMethod1() || new Root().checkRootMethod2() || 
                new Root().checkRootMethod3() || new Root().checkRootMethod4(context) || 
                    new Root().checkRootMethod5();
        }

        public bool checkRootMethod1()
        {
            var value = Android.OS.Build.Tags;
            // A null tag string counts as not rooted.
            return value != null && value.Contains("test-keys");
        }

        public bool checkRootMethod2()
        {
            try
            {   
                return System.IO.File.Exists("/system/app/Superuser.apk");
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool checkRootMethod3()
        {
            // `which su` prints where su is: no line (or no which at all) means no su.
            return new ExecShell().executeCommand(ExecShell.SHELL_CMD.check_su_binary)?.Count > 0;
        }

        private bool checkRootMethod4(Context context)
        {
            // GetPackageInfo throws when the package is absent, and isPackageInstalled turns that
            // into false.
            return isPackageInstalled("eu.chainfire.supersu", context);
        }

        private bool checkRootMethod5()
        {
            return findBinary("su");
        }

        public bool findBinary(String binaryName)
        {
            var found = false;
            if (!found)
            {
                var places = new string[] { 
                    "/sbin/", "/system/bin/", "/system/xbin/",
                    "/data/local/xbin/", "/data/local/bin/",
                    "/system/sd/xbin/", "/system/bin/failsafe/", "/data/local/"};
                foreach (var where in places)
                {
                    // Each directory ends in a slash, so plain concatenation gives a full path
                    // such as /system/xbin/su.
                    if (System.IO.File.Exists(where + binaryName))
                    {
                        found = true;
                        break;
                    }
                }
            }
            return found;
        }
        

        private bool isPackageInstalled(String packagename, Context context)
        {
            PackageManager pm = context.PackageManager;
            try
            {
                pm.GetPackageInfo(packagename, PackageInfoFlags.Activities);
                return true;
            }
            catch
            {
                return false;
            }
        }

    }
}
