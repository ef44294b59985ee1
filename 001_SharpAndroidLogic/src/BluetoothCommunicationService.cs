/*
 * Runs one Bluetooth RFCOMM serial link and reports its progress through events and the State
 * property. Connect starts a ConnectThread that opens the socket on a background thread; on
 * success it calls Connected, which starts a ConnectedThread that reads in a loop and raises
 * DataReceived, while Write sends through that same thread's stream. The Synchronized methods lock
 * this instance, the same monitor the inner threads take with lock(_service), so the thread
 * fields, State and the outcome callbacks change under one lock. Each thread compares itself with
 * the current field before reporting, so replaced or cancelled attempts stay silent.
 */
using System;
using System.Linq;
using System.Threading;
using System.Runtime.CompilerServices;
using Android.Bluetooth;
using Android.Util;
using Java.Util;

namespace SharpAndroidLogic
{
    public class BluetoothCommunicationService : ICommunicationService
    {
        // --- Fields ---
        private const string TAG = " -- BLUETOOTH SERVICE --";
        private const bool Debug = true;
        /// <summary>
        /// The UUID the remote service record is looked up by when the RFCOMM socket is created.
        /// </summary>
        private static readonly UUID UUID_SPPBLUETOOTH = UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");

        /// <summary>
        /// Set only by OnConnectionSuccess and cleared by OnConnectionFailed and OnConnectionLost;
        /// ModemIdentification reads it.
        /// </summary>
        private BluetoothDevice _connectedDevice;
        private readonly BluetoothAdapter _adapter;
        /// <summary>
        /// Each field holds at most one live thread; a replaced thread is cancelled first, and the
        /// inner threads check these fields to tell whether they are still current.
        /// </summary>
        private ConnectThread _connectThread;
        private ConnectedThread _connectedThread;

        // --- ICommunicationService EVENTS ---
        public event Action ConnectionFailed;
        public event Action ConnectionLost;
        public event Action<ConnectionState> SetState;
        public event Action ConnectionSuccess;
        public event Action<byte[]> DataReceived;
        public event Action<byte[]> DataSent;

        // --- ICommunicationService PROPERTIES ---
        public ConnectionState State { get; private set; }
        
        /// <summary>
        /// Empty string while no device is connected.
        /// </summary>
        public string ModemIdentification => _connectedDevice != null ? _connectedDevice.Name : "";

        // --- CONSTRUCTOR ---
        public BluetoothCommunicationService(BluetoothAdapter adapter)
        {
            _adapter = adapter;
            State = ConnectionState.STATE_NONE;
        }

        // --- CORE METHODS ---
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnSetState(ConnectionState state)
        {
            // Runs under the instance lock, so SetState listeners are called while the inner
            // threads are blocked from reporting.
            Log.Debug(TAG, "setState() " + State + " -> " + state);
            State = state;
            SetState?.Invoke(state);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public ConnectionState GetState()
        {
            return State;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public BluetoothDevice GetConnectedDevice()
        {
            return _connectedDevice;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Clear()
        {
            Log.Debug(TAG, "CLEAR called");
            // Cancel closes the socket, which makes the blocked Connect or Read throw; because the
            // field is nulled here, that thread then finds itself replaced and reports nothing.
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

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Connect(object device)
        {
            Log.Debug(TAG, "Trying connection to: " + device);
            BluetoothDevice bluetoothDevice = device as BluetoothDevice;

            // A pending attempt is cancelled only while CONNECTING; its Run then sees it is no
            // longer _connectThread and raises no ConnectionFailed.
            if (State == ConnectionState.STATE_CONNECTING && _connectThread != null)
            {
                _connectThread.Cancel();
                _connectThread = null;
            }

            // An open session is closed so only one link exists; its reader sees itself replaced
            // and raises no ConnectionLost.
            if (_connectedThread != null)
            {
                _connectedThread.Cancel();
                _connectedThread = null;
            }

            _connectThread = new ConnectThread(bluetoothDevice, this);
            _connectThread.Start();
            // CONNECTING is set before the new thread can report, because its failure and success
            // paths both need the lock this method still holds.
            OnSetState(ConnectionState.STATE_CONNECTING);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Connected(BluetoothSocket socket, BluetoothDevice device)
        {
            Log.Debug(TAG, "Connected to " + device);
            // ConnectThread.Run nulls its own field before calling here, so this only cancels an
            // attempt started in the meantime.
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

            _connectedThread = new ConnectedThread(socket, this);
            _connectedThread.Start();

            // Stores the device, raises ConnectionSuccess, then sets CONNECTED, all under the
            // lock.
            OnConnectionSuccess(device);
        }

        /// <summary>
        /// Returns silently when not CONNECTED; only the thread reference is read under the lock,
        /// so the blocking stream write does not hold it.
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
            // An IOException from the stream is rethrown by ConnectedThread.Write and reaches this
            // caller.
            connectedThread.Write(@out);
        }
        
        /// <summary>
        /// Empty bodies that satisfy the interface.
        /// </summary>
        public void PrepareToWrite() { }
        public void FinishWrite() { }

        private void OnConnectionFailed()
        {
            _connectedDevice = null;
            // Listeners see ConnectionFailed while State is still CONNECTING; the state changes
            // afterwards.
            ConnectionFailed?.Invoke();
            OnSetState(ConnectionState.STATE_NONE);
        }

        public void OnConnectionLost()
        {
            _connectedDevice = null;
            ConnectionLost?.Invoke();
            OnSetState(ConnectionState.STATE_NONE);
        }

        public void OnConnectionSuccess(BluetoothDevice device)
        {
            _connectedDevice = device;
            ConnectionSuccess?.Invoke();
            OnSetState(ConnectionState.STATE_CONNECTED);
        }

        /// <summary>
        /// The reader reuses one 64-byte buffer, so copying keeps delivered arrays from being
        /// overwritten by the next read; a read of 5 bytes yields a 5-byte array.
        /// </summary>
        public void OnDataReceived(int length, byte[] data)
        {
            // Invoke received data event, ensuring the array is the correct length
            DataReceived?.Invoke(data.Take(length).ToArray());
        }


        // --- INNER CLASSES ---
        protected class ConnectThread
        {
            /// <summary>
            /// Null when socket creation failed in the constructor.
            /// </summary>
            private readonly BluetoothSocket mmSocket;
            private readonly BluetoothDevice mmDevice;
            private readonly BluetoothCommunicationService _service;

            public ConnectThread(BluetoothDevice device, BluetoothCommunicationService service)
            {
                mmDevice = device;
                _service = service;
                BluetoothSocket tmp = null;
                try
                {
                    // If this fails, mmSocket stays null and Run reports the failure.
                    tmp = device.CreateInsecureRfcommSocketToServiceRecord(UUID_SPPBLUETOOTH);
                }
                catch (Java.IO.IOException e)
                {
                    Log.Error(TAG, "Create() ConnectThread failed: " + e);
                }
                mmSocket = tmp;
            }

            public void Start()
            {
                var thread = new Thread(Run) { Name = "ConnectThread" };
                thread.Start();
            }

            private void Run()
            {
                Log.Info(TAG, "BEGIN mConnectThread");
                // Stops any device discovery on the adapter before the blocking connect.
                _service._adapter.CancelDiscovery();

                try
                {
                    // This blocks until the link is up or fails. Cancel closing the socket from
                    // another thread makes it throw, and so does a socket the constructor could
                    // not create.
                    mmSocket.Connect();
                }
                catch (Exception e)
                {
                    // Catches every exception, including the one a null socket throws.
                    Log.Error(TAG, "Unable to Connect() to socket on ConnectThread: " + e);
                    try { mmSocket?.Close(); }
                    catch (Java.IO.IOException e2) { Log.Error(TAG, "Unable to close() socket on ConnectThread: " + e2); }
                    // An attempt that Connect or Clear has replaced or cancelled reports nothing.
                    // Otherwise Clear resets the state to NONE.
                    lock (_service)
                    {
                        if (_service._connectThread == this)
                        {
                            _service.OnConnectionFailed();
                            // Clear re-enters the monitor already held here, which the owning
                            // thread is allowed to do, and resets State to NONE.
                            _service.Clear();
                        }
                    }
                    return;
                }

                // The field is cleared first so Connected does not cancel this thread and close
                // the socket it just opened; a newer attempt stays in it.
                lock (_service) { if (_service._connectThread == this) _service._connectThread = null; }
                _service.Connected(mmSocket, mmDevice);
            }

            /// <summary>
            /// Closing the socket from another thread aborts a blocking Connect in Run.
            /// </summary>
            public void Cancel()
            {
                try { mmSocket?.Close(); }
                catch (Java.IO.IOException e) { Log.Error(TAG, "Close() of connect socket failed on ConnectThread: " + e); }
            }
        }

        private class ConnectedThread
        {
            private readonly BluetoothSocket mmSocket;
            private readonly System.IO.Stream mmInStream;
            private readonly System.IO.Stream mmOutStream;
            private readonly BluetoothCommunicationService _service;

            public ConnectedThread(BluetoothSocket socket, BluetoothCommunicationService service)
            {
                Log.Debug(TAG, "Create ConnectedThread: ");
                mmSocket = socket;
                _service = service;
                System.IO.Stream tmpIn = null;
                System.IO.Stream tmpOut = null;

                try
                {
                    tmpIn = socket.InputStream;
                    tmpOut = socket.OutputStream;
                }
                catch (Java.IO.IOException e)
                {
                    Log.Error(TAG, "Temporary sockets not created on ConnectedThread: " + e);
                }
                mmInStream = tmpIn;
                mmOutStream = tmpOut;
            }

            public void Start()
            {
                var thread = new Thread(Run) { Name = "ConnectedThread" };
                thread.Start();
            }

            private void Run()
            {
                Log.Info(TAG, "BEGIN mConnectedThread");
                // Each DataReceived carries at most 64 bytes, so a 100-byte message arrives as two
                // or more events.
                var buffer = new byte[64];

                while (true)
                {
                    try
                    {
                        int bytes = mmInStream.Read(buffer, 0, buffer.Length);
                        // A read of zero bytes raises nothing and the loop reads again.
                        if (bytes > 0)
                        {
                            Log.Debug("Incoming message", "Buffer received: " + BitConverter.ToString(buffer.Take(bytes).ToArray()));
                            _service.OnDataReceived(bytes, buffer);
                        }
                    }
                    catch (Java.IO.IOException e)
                    {
                        Log.Error(TAG, "Disconnected from ConnectedThread: " + e);
                        // Closing the socket through Cancel also lands here; a session that
                        // Connect, Connected or Clear has already closed reports nothing.
                        lock (_service)
                        {
                            if (_service._connectedThread == this)
                                _service.OnConnectionLost();
                        }
                        // Leaving the loop ends the reader thread; nothing restarts it.
                        break;
                    }
                }
            }

            public void Write(byte[] buffer)
            {
                try
                {
                    mmOutStream.Write(buffer, 0, buffer.Length);
                    // DataSent is raised on the caller's thread, only after the write completed
                    // without an exception.
                    _service.DataSent?.Invoke(buffer);
                }
                catch (Java.IO.IOException e)
                {
                    Log.Error(TAG, "Exception BT write during write: " + e);
                    throw;
                }
            }

            public void Cancel()
            {
                // Closing the socket makes the blocked Read in Run throw, ending the loop.
                try { mmSocket.Close(); }
                catch (Java.IO.IOException e) { Log.Error(TAG, "Close() of connect socket failed on ConnectedThread: " + e); }
            }
        }
    }
}
