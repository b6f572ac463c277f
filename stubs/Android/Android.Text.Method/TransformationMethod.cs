// Stand-in for Android.Text.Method: how a text view shows its text (a password field shows dots).
using Android.Runtime;

namespace Android.Text.Method
{
	public interface ITransformationMethod : IJavaObject { }

	public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
	{
		PasswordTransformationMethod () { }
		public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod ();
	}
}
