// Stand-in for Mono.Android's Java.Util.Concurrent.ICallable (java.util.concurrent.Callable). There is no
// Java VM here; 001 only passes a Callable on to a Java constructor (FlowableGenerate's state supplier),
// so the interface is empty.
using Android.Runtime;

namespace Java.Util.Concurrent
{
	public partial interface ICallable : IJavaObject
	{
	}
}
