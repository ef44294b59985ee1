// Stands in for Android.Net.Wifi (Mono.Android): the connection info reports the fixed MAC address 02:00:00:00:00:00, as Android does for apps.
namespace Android.Net.Wifi
{
    public class WifiInfo : Java.Lang.Object
    {
        internal WifiInfo()
        {
        }

        public virtual string MacAddress => "02:00:00:00:00:00";
    }

    public class WifiManager : Java.Lang.Object
    {
        internal static readonly WifiManager Instance = new WifiManager();

        private WifiManager()
        {
        }

        public virtual WifiInfo ConnectionInfo => new WifiInfo();
    }
}
