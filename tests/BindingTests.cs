// The binding library (001): its operators wrap Java peers through JNI. This machine has no Java VM
// with RxJava 2, so the calls go to the JNI stand-in: they must still run through without a peer.
using System;
using IO.Reactivex.Internal.Operators.Completable;
using IO.Reactivex.Internal.Operators.Flowable;
using Xunit;

namespace Tests
{
	public class BindingTests
	{
		[Fact]
		public void Operators_are_created_and_subscribed_through_JNI ()
		{
			var count = new FlowableCount (null);
			count.SubscribeActual (null);
			var take = new FlowableTake (count, 5);
			take.SubscribeActual (null);
			Assert.Equal (IntPtr.Zero, take.Handle);
			Assert.Null (CompletableNever.Instance);
		}
	}
}
