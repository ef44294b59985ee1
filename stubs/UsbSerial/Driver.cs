// Stands in for Hoho.Android.UsbSerial.Driver (UsbSerialForAndroid): one driver with one port on the simulated HART modem.
using System.Collections.Generic;
using Android.Hardware.Usb;
using Android.OS;
using Android.Runtime.Simulation;

namespace Hoho.Android.UsbSerial.Driver
{
    /// <summary>
    /// Only One exists in this stub; the library's enum also has 1.5 and 2 stop bits.
    /// </summary>
    public enum StopBits
    {
        One = 1
    }

    /// <summary>
    /// Only Odd exists in this stub; the library also defines None, Even, Mark and Space.
    /// </summary>
    public enum Parity
    {
        Odd = 1
    }

    public interface IUsbSerialDriver
    {
        UsbDevice Device { get; }

        List<UsbSerialPort> Ports { get; }
    }

    public abstract class UsbSerialPort
    {
        public IUsbSerialDriver Driver => GetDriver();

        internal abstract int PortNumber { get; }

        public abstract IUsbSerialDriver GetDriver();

        public abstract void Open(UsbDeviceConnection connection);

        public abstract void Close();

        public abstract void SetParameters(int baudRate, int dataBits, StopBits stopBits, Parity parity);

        public abstract void SetDTR(bool value);

        public abstract void SetRTS(bool value);

        public abstract int Read(byte[] dest, int timeoutMillis);

        public abstract int Write(byte[] src, int timeoutMillis);
    }

    public class UsbSerialProber
    {
        private static readonly UsbSerialProber _default = new UsbSerialProber();

        private UsbSerialProber()
        {
        }

        public static UsbSerialProber GetDefaultProber()
        {
            return _default;
        }

        /// <summary>
        /// A driver for each serial device the manager lists: the simulated modem while attached.
        /// </summary>
        internal IList<IUsbSerialDriver> FindAllDrivers(UsbManager manager)
        {
            var drivers = new List<IUsbSerialDriver>();
            foreach (UsbDevice device in manager.DeviceList.Values)
            {
                if (device.VendorId == UsbManager.ModemVendorId && device.ProductId == UsbManager.ModemProductId)
                    drivers.Add(new ModemSerialDriver(device));
            }
            return drivers;
        }
    }

    /// <summary>
    /// What the code passes between screens to find the chosen port again.
    /// </summary>
    public sealed class UsbDeviceInfo : Java.Lang.Object, IParcelable
    {
        public UsbDeviceInfo(UsbSerialPort port)
        {
            UsbDevice device = port.Driver.Device;
            VendorId = device.VendorId;
            DeviceId = device.DeviceId;
            PortNumber = port.PortNumber;
        }

        public int VendorId { get; set; }

        public int DeviceId { get; set; }

        public int PortNumber { get; set; }
    }

    internal sealed class ModemSerialDriver : IUsbSerialDriver
    {
        public ModemSerialDriver(UsbDevice device)
        {
            Device = device;
            Ports = new List<UsbSerialPort> { new ModemSerialPort(this, 0) };
        }

        public UsbDevice Device { get; }

        public List<UsbSerialPort> Ports { get; }

        public override string ToString()
        {
            return "ModemSerialDriver[" + Device.DeviceName + "]";
        }
    }

    /// <summary>
    /// The modem's serial port. I/O reaches SimulatedInstrument.Current; every failure (not open,
    /// closed, modem unplugged) is a Java.IO.IOException. A read timeout of 0 waits until data
    /// comes, as upstream.
    /// </summary>
    internal sealed class ModemSerialPort : UsbSerialPort
    {
        private readonly ModemSerialDriver _driver;
        private readonly int _portNumber;
        private ModemLink _link;
        private bool _open;

        public ModemSerialPort(ModemSerialDriver driver, int portNumber)
        {
            _driver = driver;
            _portNumber = portNumber;
        }

        internal override int PortNumber => _portNumber;

        public override IUsbSerialDriver GetDriver()
        {
            return _driver;
        }

        public override void Open(UsbDeviceConnection connection)
        {
            if (connection == null)
                throw new Java.IO.IOException("No connection to open the port on");
            lock (this)
            {
                if (_open)
                    throw new Java.IO.IOException("Already open");
                if (connection.Device != _driver.Device || !UsbManager.Instance.IsAttached(_driver.Device))
                    throw new Java.IO.IOException("Device not attached");
                _link = ModemLink.Open();
                _open = true;
            }
        }

        public override void Close()
        {
            lock (this)
            {
                if (!_open)
                    throw new Java.IO.IOException("Already closed");
                _open = false;
                _link = null;
            }
        }

        /// <summary>
        /// This stub checks the settings but never applies them, where the library sends them to
        /// the device as its line settings.
        /// </summary>
        public override void SetParameters(int baudRate, int dataBits, StopBits stopBits, Parity parity)
        {
            if (baudRate <= 0)
                throw new Java.IO.IOException("Invalid baud rate: " + baudRate);
            if (dataBits < 5 || dataBits > 8)
                throw new Java.IO.IOException("Invalid data bits: " + dataBits);
            Link();
        }

        /// <summary>
        /// This stub ignores the value and only checks that the port is open and attached, where
        /// the library sets the DTR line.
        /// </summary>
        public override void SetDTR(bool value)
        {
            Link();
        }

        public override void SetRTS(bool value)
        {
            Link();
        }

        public override int Read(byte[] dest, int timeoutMillis)
        {
            if (dest.Length == 0)
                throw new Java.IO.IOException("Read buffer too small");
            int left = timeoutMillis;
            while (true)
            {
                int slice = timeoutMillis <= 0 || left > ModemLink.PollMillis ? ModemLink.PollMillis : left;
                int n = Link().Read(dest, 0, dest.Length, slice, IsUsable);
                if (n > 0)
                    return n;
                // A close or an unplug during the wait ends the read here.
                Link();
                if (timeoutMillis > 0)
                {
                    left -= slice;
                    if (left <= 0)
                        return 0;
                }
            }
        }

        /// <summary>
        /// This stub ignores the timeout and always returns the full length, while the library
        /// bounds the transfer by the timeout.
        /// </summary>
        public override int Write(byte[] src, int timeoutMillis)
        {
            Link().Write(src, 0, src.Length);
            return src.Length;
        }

        private bool IsUsable()
        {
            lock (this)
            {
                return _open && UsbManager.Instance.IsAttached(_driver.Device);
            }
        }

        /// <summary>
        /// The link while the port is open and the modem plugged in; else Java.IO.IOException.
        /// </summary>
        private ModemLink Link()
        {
            lock (this)
            {
                if (!_open)
                    throw new Java.IO.IOException("Connection closed");
                if (!UsbManager.Instance.IsAttached(_driver.Device))
                    throw new Java.IO.IOException("USB device detached");
                return _link;
            }
        }

        public override string ToString()
        {
            return "ModemSerialPort[" + _driver.Device.DeviceName + ", port " + _portNumber + "]";
        }
    }
}
