// Stand-in for Mono.Android's Java.Util.Concurrent.TimeUnit (a Java enum). There is no Java VM here and
// 001 only passes a TimeUnit on to Java constructors, so the peer carries just the JNI class name and the
// wrapping constructor; the enum constants and methods are left out.
using System;
using Android.Runtime;

namespace Java.Util.Concurrent
{
	public sealed partial class TimeUnit : global::Java.Lang.Object
	{
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get { return JNIEnv.FindClass ("java/util/concurrent/TimeUnit", ref java_class_handle); }
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (TimeUnit); }
		}
	}
}
