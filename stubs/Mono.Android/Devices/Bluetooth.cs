// Stands in for Android.Bluetooth (Mono.Android): one adapter, always on, whose only device is the simulated HART modem.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Runtime.Simulation;
using Java.Util;

namespace Android.Bluetooth
{
    public enum Bond
    {
        Bonded = 12
    }

    public sealed class BluetoothManager : Java.Lang.Object
    {
        internal static readonly BluetoothManager Instance = new BluetoothManager();

        private BluetoothManager()
        {
        }

        public BluetoothAdapter Adapter => BluetoothAdapter.DefaultAdapter;
    }

    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionDiscoveryFinished = "android.bluetooth.adapter.action.DISCOVERY_FINISHED";
        public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";

        private static readonly BluetoothAdapter _default = new BluetoothAdapter();
        private bool _discovering;

        private BluetoothAdapter()
        {
        }

        public static BluetoothAdapter DefaultAdapter => _default;

        public bool IsEnabled => true;

        public bool IsDiscovering
        {
            get { lock (this) { return _discovering; } }
        }

        /// <summary>
        /// The paired devices: the simulated modem.
        /// </summary>
        public ICollection<BluetoothDevice> BondedDevices => new List<BluetoothDevice> { BluetoothDevice.Modem };

        /// <summary>
        /// Finds the modem at once: ActionFound for it, then ActionDiscoveryFinished, both
        /// broadcast on the UI thread in that order.
        /// </summary>
        public bool StartDiscovery()
        {
            lock (this)
            {
                _discovering = true;
            }
            var found = new Intent(BluetoothDevice.ActionFound);
            found.PutExtra(BluetoothDevice.ExtraDevice, BluetoothDevice.Modem);
            AppRuntime.SendBroadcast(found);
            AppRuntime.Post(FinishDiscovery);
            return true;
        }

        public bool CancelDiscovery()
        {
            // Discovery ends by itself right after it starts; the finished broadcast is already on
            // its way.
            return true;
        }

        private void FinishDiscovery()
        {
            lock (this)
            {
                if (!_discovering)
                    return;
                _discovering = false;
            }
            AppRuntime.SendBroadcast(new Intent(ActionDiscoveryFinished));
        }

        public BluetoothDevice GetRemoteDevice(string address)
        {
            // Throws System.ArgumentException, unlike Android, whose IllegalArgumentException
            // reaches .NET code as Java.Lang.IllegalArgumentException, so a catch for that type
            // misses it here; lowercase hex is rejected as on Android.
            if (!BluetoothDevice.IsValidAddress(address))
                throw new ArgumentException(address + " is not a valid Bluetooth address");
            if (string.Equals(address, BluetoothDevice.ModemAddress, StringComparison.OrdinalIgnoreCase))
                return BluetoothDevice.Modem;
            return new BluetoothDevice(address.ToUpperInvariant(), null, (Bond)10);
        }
    }

    public sealed class BluetoothDevice : Java.Lang.Object, IParcelable
    {
        public const string ActionFound = "android.bluetooth.device.action.FOUND";
        public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";

        internal const string ModemName = "HART Modem SIM";
        internal const string ModemAddress = "00:1B:35:4A:7E:21";
        internal static readonly BluetoothDevice Modem = new BluetoothDevice(ModemAddress, ModemName, Bond.Bonded);

        private readonly string _address;
        private readonly string _name;
        private readonly Bond _bondState;

        internal BluetoothDevice(string address, string name, Bond bondState)
        {
            _address = address;
            _name = name;
            _bondState = bondState;
        }

        public string Address => _address;

        public string Name => _name;

        public Bond BondState => _bondState;

        public BluetoothSocket CreateInsecureRfcommSocketToServiceRecord(UUID uuid)
        {
            // The uuid is ignored, unlike Android, which uses it to look up the service record on
            // Connect; any UUID reaches the modem here.
            return new BluetoothSocket(this);
        }

        public override string ToString()
        {
            return _address;
        }

        internal static bool IsValidAddress(string address)
        {
            if (address == null || address.Length != 17)
                return false;
            for (int i = 0; i < address.Length; i++)
            {
                char c = address[i];
                if (i % 3 == 2)
                {
                    if (c != ':')
                        return false;
                }
                else if (!Uri.IsHexDigit(c) || char.IsLower(c))
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// RFCOMM socket. Only the modem's address connects; its streams reach the simulated
    /// instrument. Close ends blocked reads with Java.IO.IOException.
    /// </summary>
    public sealed class BluetoothSocket : Java.Lang.Object
    {
        private readonly BluetoothDevice _device;
        private readonly SocketStream _input;
        private readonly SocketStream _output;
        private bool _connected;
        private bool _closed;
        private ModemLink _link;

        internal BluetoothSocket(BluetoothDevice device)
        {
            _device = device;
            _input = new SocketStream(this, true);
            _output = new SocketStream(this, false);
        }

        public Stream InputStream => _input;

        public Stream OutputStream => _output;

        public void Connect()
        {
            lock (this)
            {
                if (_closed)
                    throw new Java.IO.IOException("socket closed");
                if (_connected)
                    throw new Java.IO.IOException("already connected");
            }
            if (!string.Equals(_device.Address, BluetoothDevice.ModemAddress, StringComparison.OrdinalIgnoreCase)
                || SimulatedInstrument.Current == null)
                throw new Java.IO.IOException("read failed, socket might closed or timeout, read ret: -1");
            lock (this)
            {
                if (_closed)
                    throw new Java.IO.IOException("socket closed");
                _link = ModemLink.Open();
                _connected = true;
            }
        }

        /// <summary>
        /// Close wakes no reader here, unlike Android, where it interrupts a pending read at once;
        /// a Read waiting in the modem link sees the close within about ModemLink.PollMillis, and
        /// then Link() throws.
        /// </summary>
        public void Close()
        {
            lock (this)
            {
                _closed = true;
                _connected = false;
            }
        }

        private bool IsConnected()
        {
            lock (this)
            {
                return _connected;
            }
        }

        /// <summary>
        /// The link while connected; throws Java.IO.IOException once closed or before Connect.
        /// </summary>
        internal ModemLink Link()
        {
            lock (this)
            {
                if (!_connected)
                    throw new Java.IO.IOException(_closed ? "socket closed" : "socket not connected");
                return _link;
            }
        }

        private sealed class SocketStream : Stream
        {
            private readonly BluetoothSocket _socket;
            private readonly bool _isInput;

            public SocketStream(BluetoothSocket socket, bool isInput)
            {
                _socket = socket;
                _isInput = isInput;
            }

            public override bool CanRead => _isInput;
            public override bool CanSeek => false;
            public override bool CanWrite => !_isInput;
            public override long Length => throw new NotSupportedException();

            public override long Position
            {
                get => throw new NotSupportedException();
                set => throw new NotSupportedException();
            }

            /// <summary>
            /// Blocks until answer bytes arrive; throws Java.IO.IOException once the socket is closed.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count)
            {
                if (!_isInput)
                    throw new NotSupportedException();
                if (count == 0)
                    return 0;
                while (true)
                {
                    int n = _socket.Link().Read(buffer, offset, count, ModemLink.PollMillis, _socket.IsConnected);
                    if (n > 0)
                        return n;
                }
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                if (_isInput)
                    throw new NotSupportedException();
                _socket.Link().Write(buffer, offset, count);
            }

            public override void Flush()
            {
            }

            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

            public override void SetLength(long value) => throw new NotSupportedException();
        }
    }
}
