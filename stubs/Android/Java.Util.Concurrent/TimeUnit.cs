// Stand-in for Mono.Android's Java.Util.Concurrent.TimeUnit (a Java enum). There is no Java VM here and
// 001 only passes a TimeUnit on to Java constructors, so the peer is empty; the enum
// constants and methods are left out.

namespace Java.Util.Concurrent
{
	public sealed partial class TimeUnit : global::Java.Lang.Object
	{
	}
}
