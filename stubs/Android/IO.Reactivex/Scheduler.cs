// Stand-in for the public RxJava 2 binding (io.reactivex). There is no Java VM with RxJava here, so this peer
// only carries the binding's shape: the (IntPtr, JniHandleOwnership) constructor subclasses
// chain to and the abstract methods 001 overrides. Nothing calls back from Java, so the binding's
// n_*/Get*Handler callback plumbing is left out.
// io.reactivex.Scheduler: 001 only passes schedulers on to Java constructors.

namespace IO.Reactivex
{
	public abstract partial class Scheduler : global::Java.Lang.Object
	{
	}
}
