// Stand-in for java.util.concurrent.atomic.AtomicInteger as the app uses it: a counter that threads
// update atomically (the app numbers its notifications with it).
using System.Threading;

namespace Java.Util.Concurrent.Atomic
{
	public partial class AtomicInteger
	{
		int value;

		public AtomicInteger (int initialValue) { value = initialValue; }

		public int IncrementAndGet () => Interlocked.Increment (ref value);
	}
}
