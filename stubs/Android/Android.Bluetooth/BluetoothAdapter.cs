// Stand-in for Android's BluetoothAdapter: the device's Bluetooth radio, which the device may switch on or
// off (off unless it says otherwise) or take away (no adapter).

namespace Android.Bluetooth
{
	public sealed class BluetoothAdapter : Java.Lang.Object
	{
		static BluetoothAdapter adapter = new BluetoothAdapter ();

		BluetoothAdapter () { }

		/// <summary>The device's adapter, or null when the device has no Bluetooth.</summary>
		public static BluetoothAdapter DefaultAdapter => adapter;

		public bool IsEnabled { get; private set; }
	}
}
