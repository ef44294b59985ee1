// Stands in for Android.Hardware.Usb (Mono.Android): the simulated HART modem is the one USB device, plugged in until the host detaches it.
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Runtime.Simulation;

namespace Android.Hardware.Usb
{
    public class UsbDevice : Java.Lang.Object, IParcelable
    {
        private readonly string _deviceName;
        private readonly int _deviceId;
        private readonly int _vendorId;
        private readonly int _productId;

        internal UsbDevice(string deviceName, int deviceId, int vendorId, int productId)
        {
            _deviceName = deviceName;
            _deviceId = deviceId;
            _vendorId = vendorId;
            _productId = productId;
        }

        public virtual string DeviceName => _deviceName;

        public virtual int DeviceId => _deviceId;

        public virtual int VendorId => _vendorId;

        public virtual int ProductId => _productId;

        public override string ToString()
        {
            return "UsbDevice[" + _deviceName + ", vendor " + _vendorId + ", product " + _productId + "]";
        }
    }

    public class UsbDeviceConnection : Java.Lang.Object
    {
        internal UsbDeviceConnection(UsbDevice device)
        {
            Device = device;
        }

        internal UsbDevice Device { get; }
    }

    public class UsbManager : Java.Lang.Object
    {
        public const string ActionUsbDeviceAttached = "android.hardware.usb.action.USB_DEVICE_ATTACHED";
        public const string ActionUsbDeviceDetached = "android.hardware.usb.action.USB_DEVICE_DETACHED";
        public const string ExtraDevice = "device";

        /// <summary>
        /// The modem's USB ids: an FTDI-type USB serial bridge (0x0403 / 0x6001).
        /// </summary>
        internal const int ModemVendorId = 0x0403;
        internal const int ModemProductId = 0x6001;

        internal static readonly UsbManager Instance = new UsbManager();

        private UsbDevice _modem;
        private int _plugCount;

        private UsbManager()
        {
        }

        /// <summary>
        /// The attached devices by name: the modem while the instrument is loaded and attached.
        /// </summary>
        internal IDictionary<string, UsbDevice> DeviceList
        {
            get
            {
                var list = new Dictionary<string, UsbDevice>();
                UsbDevice modem = CurrentModem;
                if (modem != null)
                    list.Add(modem.DeviceName, modem);
                return list;
            }
        }

        /// <summary>
        /// The modem's UsbDevice while it is plugged in, else null. Each plug-in gives a new
        /// device (and device id), as Android does.
        /// </summary>
        internal UsbDevice CurrentModem
        {
            get
            {
                lock (this)
                {
                    SimulatedInstrument instrument = SimulatedInstrument.Current;
                    if (instrument == null || !instrument.Attached)
                    {
                        _modem = null;
                        return null;
                    }
                    if (_modem == null)
                    {
                        _plugCount++;
                        int address = 1 + _plugCount;
                        _modem = new UsbDevice("/dev/bus/usb/001/" + address.ToString("D3"), 1000 + address, ModemVendorId, ModemProductId);
                    }
                    return _modem;
                }
            }
        }

        internal bool IsAttached(UsbDevice device)
        {
            return device != null && device == CurrentModem;
        }

        internal bool HasPermission(UsbDevice device)
        {
            return true;
        }

        public virtual UsbDeviceConnection OpenDevice(UsbDevice device)
        {
            return IsAttached(device) ? new UsbDeviceConnection(device) : null;
        }

        /// <summary>
        /// Unplugs the modem: it leaves DeviceList, open ports fail, and the detach broadcast goes
        /// out with the device. Called through SimulatedInstrument.Detach.
        /// </summary>
        internal void Unplug()
        {
            UsbDevice gone;
            lock (this)
            {
                gone = _modem;
                _modem = null;
            }
            if (gone == null)
                return;
            var intent = new Intent(ActionUsbDeviceDetached);
            intent.PutExtra(ExtraDevice, gone);
            AppRuntime.SendBroadcast(intent);
        }

        /// <summary>
        /// Plugs the modem back in and broadcasts the attach. Called through SimulatedInstrument.Attach.
        /// </summary>
        internal void Plug()
        {
            UsbDevice device = CurrentModem;
            if (device == null)
                return;
            var intent = new Intent(ActionUsbDeviceAttached);
            intent.PutExtra(ExtraDevice, device);
            AppRuntime.SendBroadcast(intent);
        }
    }
}
