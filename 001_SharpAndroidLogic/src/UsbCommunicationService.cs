/*
 * Runs a serial link over a USB-to-serial port in two stages. Connect opens the device on the
 * calling thread and starts a ConnectThread, which opens the port, applies the line settings,
 * raises DTR and then calls Connected. Connected starts a ConnectedThread that reads in a loop and
 * raises DataReceived for each chunk. Writes reach the live ConnectedThread only while State is
 * CONNECTED. The Synchronized methods lock the instance, the same monitor the workers take with
 * lock(_communicationService), so State and both thread fields change together.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Android.Hardware.Usb;
using Android.Util;
using Hoho.Android.UsbSerial.Driver;
using Java.IO;

namespace SharpAndroidLogic
{
    public class UsbCommunicationService : ICommunicationService
    {
        private const string TAG = "-- USB SERVICE --";
        private const bool Debug = true;

        private UsbSerialPort _usbSerialPort;

        private ConnectThread _connectThread;
        private ConnectedThread _connectedThread;
        public int ReadWaitMilliseconds { get; private set; }
        /// <summary>
        /// Sizes the single buffer each ConnectedThread allocates at start and reuses for every
        /// read.
        /// </summary>
        public int BufferSize { get; private set; } = 256;
        public int WriteWaitMilliseconds { get; private set; }

        /// <summary>
        /// These four line settings are applied by ConnectThread through SetParameters after the
        /// port opens.
        /// </summary>
        public int BaudRate { get; private set; } = 1200;
        public int DataBits { get; private set; } = 8;
        public StopBits StopBits { get; private set; } = StopBits.One;
        public Parity Parity { get; private set; } = Parity.Odd;

        public UsbManager SerialUsbManager { get; private set; }
        public ConnectionState State { get; private set; }
        /// <summary>
        /// Empty until a connection succeeds, and again after a failure or loss, since those paths
        /// clear _usbSerialPort.
        /// </summary>
        public string ModemIdentification { get { return _usbSerialPort == null ? "" : _usbSerialPort.Driver.Device.DeviceName; } }

        public event Action ConnectionFailed;
        public event Action ConnectionLost;
        public event Action ConnectionSuccess;

        public event Action<byte[]> DataSent;
        public event Action<byte[]> DataReceived;

        public event Action<ConnectionState> SetState;

        public UsbCommunicationService(UsbManager usbManager)
        {
            State = ConnectionState.STATE_NONE;

            SerialUsbManager = usbManager;
        }

        public UsbCommunicationService(UsbManager usbManager, int readWait, int bufferSize, int baudRate, int dataBits, StopBits stopBits, Parity parity)
            : this(usbManager)
        {
            ReadWaitMilliseconds = readWait;
            BufferSize = bufferSize;
            BaudRate = baudRate;
            DataBits = dataBits;
            StopBits = stopBits;
            Parity = parity;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Connect(object connectionObject)
        {
            Log.Debug(TAG, "Trying connection to: " + connectionObject);

            // Any object that isn't a UsbSerialPort becomes null here. The ConnectThread
            // constructor then throws NullReferenceException at GetDriver, which its IOException
            // handler doesn't catch, so the exception leaves Connect.
            var serial = connectionObject as UsbSerialPort;

            if (State == ConnectionState.STATE_CONNECTING)
            {
                if (_connectThread != null)
                {
                    _connectThread.Cancel();
                    _connectThread = null;
                }
            }

            // An existing connection is torn down first; with the field already null, its reader
            // reports no ConnectionLost when its port closes.
            if (_connectedThread != null)
            {
                _connectedThread.Cancel();
                _connectedThread = null;
            }

            // The ConnectThread constructor opens the USB device on this thread, inside this lock;
            // only the port setup runs on the new thread.
            _connectThread = new ConnectThread(serial, this);
            _connectThread.Start();

            // The state is set after the thread starts, but under this lock, so ConnectThread's
            // failure report comes after it.
            OnSetState(ConnectionState.STATE_CONNECTING);
        }

        /// <summary>
        /// Called by ConnectThread.Run on its own thread. Any attempt still in _connectThread here
        /// is not the caller but one started by a later Connect, and cancelling it closes its port.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Connected(UsbSerialPort serialPort)
        {
            Log.Debug(TAG, "Connected to " + serialPort);

            if (_connectThread != null)
            {
                _connectThread.Cancel();
                _connectThread = null;
            }

            if (_connectedThread != null)
            {
                _connectedThread.Cancel();
                _connectedThread = null;
            }

            // The reader starts before the state turns CONNECTED, and OnDataReceived takes no
            // lock, so DataReceived can fire before ConnectionSuccess.
            _connectedThread = new ConnectedThread(serialPort, this);
            _connectedThread.Start();

            // ConnectionSuccess handlers run while State is still CONNECTING, so a Write from
            // inside one returns without sending.
            OnConnectionSuccess(serialPort);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Clear()
        {
            Log.Debug(TAG, "CLEAR called");

            if (_connectThread != null)
            {
                _connectThread.Cancel();
                _connectThread = null;
            }

            if (_connectedThread != null)
            {
                _connectedThread.Cancel();
                _connectedThread = null;
            }
            OnSetState(ConnectionState.STATE_NONE);
        }

        /// <summary>
        /// Only the thread reference is taken under the lock, so a slow write doesn't hold up state
        /// changes. State becomes CONNECTED only after Connected has set _connectedThread under the
        /// same lock, so the reference read here is set. Outside CONNECTED the bytes are dropped
        /// silently; an IOException from the port reaches the caller.
        /// </summary>
        public void Write(byte[] @out)
        {
            ConnectedThread connectedThread;

            lock (this)
            {
                if (State != ConnectionState.STATE_CONNECTED)
                    return;
                connectedThread = _connectedThread;
            }

            connectedThread.Write(@out);
        }

        /// <summary>
        /// Raises RTS before a write, with the same CONNECTED check as Write; port errors are
        /// swallowed in ConnectedThread.
        /// </summary>
        public void PrepareToWrite()
        {
            ConnectedThread connectedThread;

            lock (this)
            {
                if (State != ConnectionState.STATE_CONNECTED)
                    return;
                connectedThread = _connectedThread;
            }

            connectedThread.PrepareToWrite();
        }

        public void FinishWrite()
        {
            ConnectedThread connectedThread;

            lock (this)
            {
                if (State != ConnectionState.STATE_CONNECTED)
                    return;
                connectedThread = _connectedThread;
            }

            connectedThread.FinishWrite();
        }

        /// <summary>
        /// SetState handlers run while this lock is held, so one that waits on another thread
        /// needing the service lock would deadlock.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnSetState(ConnectionState state)
        {
            Log.Debug(TAG, "setState() " + State + " -> " + state);
            State = state;
            SetState?.Invoke(state);
        }

        #region OnConnections

        /// <summary>
        /// Reached only from ConnectThread.Run under the service lock; ConnectionFailed fires
        /// before the state drops to STATE_NONE.
        /// </summary>
        private void OnConnectionFailed()
        {
            _usbSerialPort = null;

            ConnectionFailed?.Invoke();

            OnSetState(ConnectionState.STATE_NONE);
        }        

        /// <summary>
        /// Leaves _connectedThread set; Write still returns, because the state is now STATE_NONE.
        /// </summary>
        public void OnConnectionLost()
        {
            _usbSerialPort = null;

            ConnectionLost?.Invoke();

            OnSetState(ConnectionState.STATE_NONE);
        }

        public void OnConnectionSuccess(UsbSerialPort port)
        {
            _usbSerialPort = port;

            ConnectionSuccess?.Invoke();

            OnSetState(ConnectionState.STATE_CONNECTED);
        }

        /// <summary>
        /// Copies the first length bytes into a new array, since the reader reuses its buffer: a
        /// 5-byte reply in the 256-byte buffer reaches handlers as a 5-byte array.
        /// </summary>
        public void OnDataReceived(int length, byte[] data)
        {
            DataReceived?.Invoke(data.Take(length).ToArray());
        }

        #endregion

        /// <summary>
        /// One connection attempt. The constructor opens the USB device through the service's
        /// UsbManager, and Run, on its own thread, opens the serial port and either hands it to
        /// Connected or reports failure.
        /// </summary>
        protected class ConnectThread
        {
            private readonly UsbSerialPort _serialPort;

            private readonly UsbCommunicationService _communicationService;
            private readonly UsbDeviceConnection _connection;
            public ConnectThread(UsbSerialPort serialPort, UsbCommunicationService usbCommunicationService)
            {
                _serialPort = serialPort;
                _communicationService = usbCommunicationService;

                // A failed open leaves _connection null, and Run reports the failure.
                try
                {
                    var usbManager = _communicationService.SerialUsbManager;

                    _connection = usbManager.OpenDevice(_serialPort.GetDriver().Device);

                    if (_connection == null)
                        throw new IOException("Failed to open device");
                }
                catch (IOException e)
                {
                    Log.Error(TAG, "Create() ConnectThread failed: " + e);
                }
            }

            public void Start()
            {
                var thread = new Thread(Run) { Name = "ConnectThread" };
                thread.Start();
            }

            private void Run()
            {
                Log.Info(TAG, "BEGIN mConnectThread");

                try
                {
                    // The port is opened with the connection from the constructor, then
                    // configured, then DTR is raised; any exception in these steps takes the
                    // failure path.
                    _serialPort.Open(_connection);
                    _serialPort.SetParameters(_communicationService.BaudRate, _communicationService.DataBits, _communicationService.StopBits, _communicationService.Parity);
                        _serialPort.SetDTR(true);
                }
                catch (Exception e)
                {
                    Log.Error(TAG, "Unable to Connect() to serial port on ConnectThread: " + e);

                    try
                    {
                        _serialPort.Close();
                    }
                    catch (IOException e2)
                    {
                        Log.Error(TAG, "Unable to close() port on ConnectThread: " + e2);
                    }

                    // An attempt that Connect or Clear has replaced or cancelled reports nothing.
                    // Otherwise failure is reported before Clear; Clear then sets NONE again and
                    // cancels this thread, closing the port a second time.
                    lock (_communicationService)
                    {
                        if (_communicationService._connectThread == this)
                        {
                            // The service lock is reentrant, so the Synchronized OnSetState and
                            // Clear calls proceed on this thread.
                            _communicationService.OnConnectionFailed();
                            _communicationService.Clear();
                        }
                    }

                    return;
                }

                // Locked on the service, so Connect and Clear are excluded, and a newer attempt
                // stays in the field.
                lock (_communicationService)
                {
                    if (_communicationService._connectThread == this)
                        _communicationService._connectThread = null;
                }

                _communicationService.Connected(_serialPort);
            }

            /// <summary>
            /// Only IOException is caught, so other exceptions from Close reach Cancel's caller,
            /// such as Connect or Clear.
            /// </summary>
            public void Cancel()
            {
                try
                {
                    _serialPort.Close();
                }
                catch (IOException e)
                {
                    Log.Error(TAG, "Close() of open port failed on ConnectThread: " + e);
                }
            }
        }

        /// <summary>
        /// Owns the open port after a successful attempt. Run reads until an exception ends the
        /// loop, while Write, PrepareToWrite and FinishWrite act on the same port from callers'
        /// threads.
        /// </summary>
        private class ConnectedThread
        {
            private readonly UsbSerialPort _serialPort;

            private readonly UsbCommunicationService _communicationService;

            public ConnectedThread(UsbSerialPort serialPort, UsbCommunicationService communicationService)
            {
                Log.Debug(TAG, "Create ConnectedThread: ");

                _serialPort = serialPort;
                _communicationService = communicationService;
            }

            public void Start()
            {
                var thread = new Thread(Run) { Name = "ConnectedThread" };
                thread.Start();
            }

            private void Run()
            {
                Log.Info(TAG, "BEGIN mConnectedThread");

                var buffer = new byte[_communicationService.BufferSize];

                while (true)
                {
                    try
                    {
                        // A read that returns 0 raises nothing, and the loop reads again.
                        var size = _serialPort.Read(buffer, _communicationService.ReadWaitMilliseconds);
                        if (size > 0)
                        {
                            Log.Debug("Incoming message", "Buffer received: " + BitConverter.ToString(buffer.Take(size).ToArray()));
                            // DataReceived handlers run on this thread inside the try, so an
                            // exception from one also ends the loop and is handled like a lost
                            // port.
                            _communicationService.OnDataReceived(size, buffer);
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Error(TAG, "Disconnected from ConnectedThread: " + e);
                        // A port that Connect, Connected or Clear has already closed reports
                        // nothing.
                        lock (_communicationService)
                        {
                            if (_communicationService._connectedThread == this)
                                _communicationService.OnConnectionLost();
                        }
                        break;
                    }
                }
            }

            /// <summary>
            /// DataSent fires only after the port write returns. An IOException is logged and
            /// rethrown to the service's Write caller; other exceptions pass through unlogged.
            /// </summary>
            public void Write(byte[] buffer)
            {
                try
                {
                    Log.Debug("Outgoing message", "Buffer sent: " + BitConverter.ToString(buffer));
                    _serialPort.Write(buffer, _communicationService.WriteWaitMilliseconds);
                    _communicationService.DataSent?.Invoke(buffer);
                }
                catch(IOException e)
                {
                    Log.Error(TAG, "Exception during USB write: "+ e);

                    throw;
                }
            }

            public void PrepareToWrite()
            {
                try
                {
                    _serialPort.SetRTS(true);
                }
                catch (Exception e) { }
            }

            public void FinishWrite()
            {
                try
                {
                    _serialPort.SetRTS(false);
                }
                catch (Exception e) { }
            }

            /// <summary>
            /// Closing the port is how Connect, Connected and Clear stop the reader; Run's catch
            /// then finds this thread no longer current and stays quiet.
            /// </summary>
            public void Cancel()
            {
                try
                {
                    _serialPort.Close();
                }
                catch (IOException e)
                {
                    Log.Error(TAG, "Close() of connect socket failed on ConnectedThread: " + e);
                }
            }
        }
    }
}
