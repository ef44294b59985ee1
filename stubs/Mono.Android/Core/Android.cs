// Stands in for Mono.Android's Android.Manifest and Android.Resource.
namespace Android
{
    public sealed class Manifest : Java.Lang.Object
    {
        public sealed class Permission : Java.Lang.Object
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string BluetoothConnect = "android.permission.BLUETOOTH_CONNECT";
            public const string BluetoothScan = "android.permission.BLUETOOTH_SCAN";
        }
    }

    /// <summary>
    /// Empty here, unlike Mono.Android's Android.Resource, which holds the framework's resource
    /// ids.
    /// </summary>
    public sealed class Resource : Java.Lang.Object
    {
    }
}
