// Stand-in for Mono.Android's Android.Resource (the framework's resource ids the app and the stand-in
// name: android:id/content, android:id/home, the simple list item layouts...) and Android.Manifest
// (the permission names).

namespace Android
{
	public sealed partial class Resource
	{
		public sealed partial class Id
		{
			/// <summary>
			/// Fixed framework resource ids and permission names, kept as compile-time constants
			/// like the ones Mono.Android binds.
			/// </summary>
			public const int Message = 0x0102000b;
			public const int Progress = 0x0102000d;
			public const int Content = 0x01020002;
			public const int Text1 = 0x01020014;
			public const int Text2 = 0x01020015;
			public const int Title = 0x01020016;
			public const int Button1 = 0x01020019;
			public const int Button2 = 0x0102001a;
			public const int Button3 = 0x0102001b;
			public const int Custom = 0x0102002b;
			public const int Home = 0x0102002c;
		}

		public sealed partial class Layout
		{
			public const int SimpleListItem1 = 0x01090003;
			public const int SimpleListItem2 = 0x01090004;
		}

		public sealed partial class Drawable
		{
			public const int DialogHoloLightFrame = 0x010800b3;
		}
	}

	public sealed partial class Manifest
	{
		public sealed partial class Permission
		{
			public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
			public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
			public const string Camera = "android.permission.CAMERA";
			public const string ReadContacts = "android.permission.READ_CONTACTS";
			public const string WriteContacts = "android.permission.WRITE_CONTACTS";
			public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
			public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
			public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
			public const string ReadSms = "android.permission.READ_SMS";
			public const string ReceiveSms = "android.permission.RECEIVE_SMS";
		}
	}
}
