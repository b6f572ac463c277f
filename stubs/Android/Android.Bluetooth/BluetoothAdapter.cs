// Stand-in for Android's BluetoothAdapter: the device's Bluetooth radio, always present
// and off.

namespace Android.Bluetooth
{
	public sealed class BluetoothAdapter : Java.Lang.Object
	{
		static BluetoothAdapter adapter = new BluetoothAdapter ();

		BluetoothAdapter () { }

		/// <summary>The device's adapter.</summary>
		public static BluetoothAdapter DefaultAdapter => adapter;

		public bool IsEnabled { get; private set; }
	}
}
