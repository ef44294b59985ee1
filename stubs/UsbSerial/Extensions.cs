// Stands in for Hoho.Android.UsbSerial.Extensions (UsbSerialForAndroid): the asynchronous driver search.
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Hardware.Usb;
using Hoho.Android.UsbSerial.Driver;

namespace Hoho.Android.UsbSerial.Extensions
{
    public static class AsyncExtensions
    {
        public static Task<IList<IUsbSerialDriver>> FindAllDriversAsync(this UsbSerialProber prober, UsbManager manager)
        {
            // This stub searches on the calling thread, where the library runs the search as a
            // background task.
            return Task.FromResult(prober.FindAllDrivers(manager));
        }
    }
}
