// Stands in for Hoho.Android.UsbSerial.Util (UsbSerialForAndroid): the USB permission request, always granted here.
using System.Threading.Tasks;
using Android.Content;
using Android.Hardware.Usb;

namespace Hoho.Android.UsbSerial.Util
{
    public static class UsbManagerExtensions
    {
        public static Task<bool> RequestPermissionAsync(this UsbManager manager, UsbDevice device, Context context)
        {
            return Task.FromResult(manager.HasPermission(device));
        }
    }
}
