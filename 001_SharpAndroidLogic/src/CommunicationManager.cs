using System;
using System.Collections;
using System.ComponentModel;
using System.Threading;
using Android.OS;
using Android.Util;
using Newtonsoft.Json;

namespace SharpAndroidLogic
{
    /// <summary>
    /// A class that manages communication with a HART enabled device.
    /// </summary>
    public class CommunicationManager : IDisposable
    {
        #region Private Fields

        private const string TAG = "-- COMMUNICATION MANAGER --";
        private const bool Debug = true;

        private readonly HARTCommandParser _parser;
        private readonly Queue _commandQueue;
        private readonly BackgroundWorker _worker;

        private ICommunicationService _communicationService;
        private AutoResetEvent _waitForByteCount;
        private AutoResetEvent _waitForCheckSum;
        private string _currentSource;
        private CommandResponse _lastReceivedCommand;
        private int _numberOfRetries;

        #endregion

        #region Delegates

        /// <summary>
        /// Event invoked when a command is received from the device.
        /// </summary>
        public event CommandReceivedHandler CommandReceived;

        /// <summary>
        /// Event invoked just before a command is sent.
        /// </summary>
        public event SendingCommandHandler SendingCommand;

        #endregion

        #region Constants

        /// <summary>
        /// Milliseconds slept between PrepareToWrite and Write for every frame, retries included.
        /// </summary>
        private const int ADDITIONAL_WAIT_TIME_BEFORE_SEND = 5;

        /// <summary>
        /// Milliseconds added to the per-byte wait after a write. At zero, the wait is the per-byte
        /// time alone.
        /// </summary>
        private const double ADDITIONAL_WAIT_TIME_AFTER_SEND = 0.0;
        /// <summary>
        /// Public and mutable. It feeds both the post-write wait, (length + 1) bytes, and the
        /// checksum timeout, (byte count + 1) bytes at this value plus 2 ms.
        /// </summary>
        public double REQUIRED_TRANSMISSION_TIME_FOR_BYTE = 10; //milliseconds 

        #endregion

        #region Public Properties

        /// <summary>
        /// The preamble length to be used with commands.
        /// </summary>
        public int PreambleLength { get; set; }

        /// <summary>
        /// Gets or sets the max number of retries that can be made after any error including a broken write.
        /// </summary>
        public int MaxNumberOfRetries { get; set; }

        /// <summary>
        /// Specifies the minimum amount of time to allow the receive buffer to fill before retrying the command due to timeout.
        /// </summary>
        public TimeSpan TimeoutByteCount { get; set; }

        /// <summary>
        /// Specifies the minimum amount of time to allow the command to receive the entire response before retrying the command due to timeout.
        /// </summary>
        public TimeSpan TimeoutCountToCheckSum { get; set; }

        /// <summary>
        /// Specifies whether to send a 0 command periodically (each command) to maintain the long address of the device.
        /// </summary>
        public bool AutomaticZeroCommand { get; set; }

        /// <summary>
        /// The revision of HART the manager is currently set to.
        /// </summary>
        public int HartRevision { get; set; }

        /// <summary>
        /// Gets the current state of the FenvoNex modem.
        /// </summary>
        public ConnectionState CommunicationState => _communicationService.State;

        /// <summary>
        /// Gets the current FenvoNex modem description.
        /// </summary>
        public string ModemDescription => _communicationService.ModemIdentification;

        /// <summary>
        /// None means no service has been set yet. Unknown covers any other ICommunicationService
        /// implementation.
        /// </summary>
        public CommunicationType CommunicationType
        {
            get
            {
                if (_communicationService == null)
                {
                    return CommunicationType.None;
                }
                if (_communicationService is UsbCommunicationService)
                {
                    return CommunicationType.USB;
                }
                else if (_communicationService is BluetoothCommunicationService)
                {
                    return CommunicationType.Bluetooth;
                }
                return CommunicationType.Unknown;
            }
        }

        /// <summary>
        /// The handler that controls messages received in the communication service
        /// </summary>
        public Handler MessageHandler { get; set; }

        /// <summary>
        /// The address used in commands sent to the device.
        /// </summary>
        public IAddress Address { get; private set; }

        /// <summary>
        /// Gets or sets if the communication manager is supervisor or device.
        /// </summary>
        public bool IsPrimaryMaster { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Switches the address for communication with the device.
        /// </summary>
        /// <param name="address">The address to communicate with.</param>
        public void SwitchAddress(IAddress address)
        {
            // Setting a LongAddress here stops the automatic command 0 before later sends. A later
            // response to command 0, 11 or 21 overwrites this value.
            Address = address;
        }

        /// <summary>
        /// Default constructor. Sets the number of retries to 2.
        /// </summary>
        public CommunicationManager() : this(2)
        {
        }

        /// <summary>
        /// Constructor specifying the number of retries.
        /// </summary>
        /// <param name="maxNumberOfRetries">The maximum number of retries.</param>
        public CommunicationManager(int maxNumberOfRetries)
        {
            // The byte count wait handle is created per send in SendCommand, not here.
            // TimeoutCountToCheckSum stays zero until the first byte count arrives.
            MaxNumberOfRetries = maxNumberOfRetries;

            _worker = new BackgroundWorker();
            _currentSource = "";

            // Background sends run one command per worker run. The completion handler starts the
            // next run while commands remain queued.
            _worker.DoWork += SendCommandAsync;
            _worker.RunWorkerCompleted += SendCommandAsyncComplete;
            _parser = new HARTCommandParser();

            // These parser events release the two waits in SendCommandSynchronous: byte count
            // first, then the full response.
            _parser.ByteCountReceived += ByteCountReceived;
            _parser.CommandComplete += CommandComplete;
            // Enqueue, Dequeue and Count are synchronized on the inner queue, so the UI thread can
            // queue while a send holds the lock on _commandQueue.
            _commandQueue = Queue.Synchronized(new Queue());
            _communicationService?.Clear();

            PreambleLength = 10;
            // Used whenever a command's own timeout is 10 ms or less, which includes every
            // SendAsync command.
            TimeoutByteCount = TimeSpan.FromMilliseconds(500);
            // With this on, sends to a device without a long address are preceded by command 0.
            AutomaticZeroCommand = true;
        }

        /// <summary>
        /// Replaces the communication service with the specified one (ie Bluetooth or USB).
        /// </summary>
        /// <param name="service">The new communication service.</param>
        public void SetCommunicationService(ICommunicationService service)
        {
            // The service must not be null, because it is dereferenced straight away. Removing the
            // handlers first means calling this again with the same service does not attach them
            // twice.
            _communicationService = service;

            // Clear any delegates that are attached.
            _communicationService.ConnectionFailed -= ConnectionFailed;
            _communicationService.ConnectionLost -= ConnectionLost;
            _communicationService.SetState -= SetState;
            _communicationService.DataSent -= DataSent;
            _communicationService.DataReceived -= DataReceived;

            // Attach the delegates
            _communicationService.ConnectionFailed += ConnectionFailed;
            _communicationService.ConnectionLost += ConnectionLost;
            _communicationService.SetState += SetState;
            _communicationService.DataSent += DataSent;
            _communicationService.DataReceived += DataReceived;
        }

        /// <summary>
        /// Clears the communication service.
        /// </summary>
        public void ClearService()
        {
            // Throws if no service has been set.
            _communicationService.Clear();
        }

        /// <summary>
        /// Connects to the modem with the specified settings.
        /// </summary>
        /// <param name="modem">The modem</param>
        public void Connect(object modem)
        {
            try
            {
                // A failed connect is only logged and the caller gets no exception. Connection
                // outcomes reach the UI through the ConnectionFailed and SetState callbacks.
                _communicationService.Connect(modem);
            }
            catch (Exception exception)
            {
                Log.Debug(TAG, "Error in connecting with bluetooth modem: " + exception);
            }
        }

        /// <summary>
        /// Disconnects from the modem.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                // The handler is dropped first so later callbacks post nothing to the UI.
                // Resetting to a short address makes the next send fetch the long address again
                // with command 0 when AutomaticZeroCommand is on.
                MessageHandler = null;
                _communicationService.Clear();
                _commandQueue.Clear();
                Address = new ShortAddress();
            }
            catch (Exception exception)
            {
                Log.Debug(TAG, "Exception raised while disconnecting from modem:" + exception);
            }
        }

        /// <summary>
        /// Stops the current command.
        /// </summary>
        public void Stop()
        {
            // Only pending commands are dropped. A command already dequeued keeps running through
            // its waits and retries.
            _commandQueue.Clear();
        }

        /// <summary>
        /// Updates the state of the modem.
        /// </summary>
        /// <param name="state">The state of the modem.</param>
        public void SetState(ConnectionState state)
        {
            // The UI handler must use the same what codes: 1 state, 2 connection failed (arg1 3)
            // or lost (arg1 5), 4 response, 5 data sent, 6 error.
            MessageHandler?.ObtainMessage((int)MessageType.CONNECTION_STATE_CHANGE, (int)state, -1).SendToTarget();
        }

        /// <summary>
        /// Updates the main activity with the connection failed message.
        /// </summary>
        public void ConnectionFailed()
        {
            MessageHandler?.ObtainMessage((int)MessageType.CONNECTION_PROBLEM, (int)ConnectionState.STATE_CONNECTION_FAIL, -1).SendToTarget();
        }

        /// <summary>
        /// Updates the main activity with the connection lost message.
        /// </summary>
        public void ConnectionLost()
        {
            MessageHandler?.ObtainMessage((int)MessageType.CONNECTION_PROBLEM, (int)ConnectionState.STATE_CONNECTION_LOST, -1).SendToTarget();
        }

        /// <summary>
        /// Updates the main activity with the general error and its source.
        /// </summary>
        /// <param name="error">The error type.</param>
        /// <param name="source">The source method of the error.</param>
        public void HartCommunicationError(HARTErrorType error, string source)
        {
            // The source is logged even when no UI handler is attached. It is an empty string for
            // commands sent without one.
            Log.Debug(TAG, source);
            if (MessageHandler != null)
            {
                Bundle bundle = new Bundle();
                bundle.PutString("error_source", source);
                Message message = MessageHandler.ObtainMessage((int)MessageType.HART_COMMUNICATION_ERROR, (int)error, -1);
                message.Data = bundle;
                MessageHandler.SendMessage(message);
            }
        }

        /// <summary>
        /// Updates the main activity with the response command from the device.
        /// </summary>
        /// <param name="command">The command response received from the device.</param>
        public void RelayCommandResponse(CommandResponse command)
        {
            // Throws on a null command, since the frame is logged before the handler check. The UI
            // receives only the data field, as JSON under "response_command".
            Log.Debug(TAG, "Sending response command data field to Activity: " + BitConverter.ToString(command.ToByteArray()));
            if (MessageHandler != null)
            {
                string jsonObject = JsonConvert.SerializeObject(command.DataField);
                Bundle bundle = new Bundle();
                bundle.PutString("response_command", jsonObject);
                Message message = MessageHandler.ObtainMessage((int)MessageType.COMMAND_RECEIVED);
                message.Data = bundle;
                MessageHandler.SendMessage(message);
            }
        }

        /// <summary>
        /// Sends data sent information back to the UI
        /// </summary>
        public void DataSent(byte[] buffer)
        {
            // The raw frame bytes travel as the message object, with both args set to -1.
            MessageHandler?.ObtainMessage((int)MessageType.COMMAND_SENT, -1, -1, buffer).SendToTarget();
        }

        /// <summary>
        /// Sends the specified command to the device synchronously.
        /// </summary>
        /// <param name="command">The command to be sent to the device.</param>
        /// <returns>The response from the device. Null if there is no response.</returns>
        public CommandResponse Send(byte command)
        {
            return Send(command, new byte[] { });
        }

        /// <summary>
        /// Sends the specified command with specified data to the device.
        /// </summary>
        /// <param name="command">The byte specifying the command to be sent.</param>
        /// <param name="data">The data to be sent with the command.</param>
        /// <returns>The response from the device.</returns>
        public CommandResponse Send(byte command, byte[] data)
        {
            // Commands 0, 11 and 21 are left out because CommandComplete reads the long address
            // from their responses. Any other command first triggers command 0 at polling address
            // 0 until a long address is known.
            if (AutomaticZeroCommand && command != 0
                                     && command != 11
                                     && command != 21
                                     && !(Address is LongAddress))
            {
                SendZeroCommand();
            }

            if (command == 0)
            {
                return SendZeroCommand();
            }
            // The retry budget is reset here because the preceding command 0 reset and may have
            // used up the shared counter.
            _numberOfRetries = MaxNumberOfRetries;
            // Address is read only after the command 0 above has completed, so a long address it
            // obtained goes into this frame.
            _commandQueue.Enqueue(new Command(PreambleLength, Address, command, new byte[] { }, data));
            return ExecuteCommand();
        }

        /// <summary>
        /// Sends command 0 to retrieve the address of the device.
        /// </summary>
        /// <returns>The command response from the device.</returns>
        public CommandResponse SendZeroCommand()
        {
            return SendZeroCommand(0x00);
        }

        /// <summary>
        /// Sends command 0 to retrieve the address of the device.
        /// </summary>
        /// <param name="pollingAddress">The address used during polling</param>
        /// <returns>The command response from the device.</returns>
        public CommandResponse SendZeroCommand(byte pollingAddress)
        {
            // The command is enqueued and dequeued at once under the queue lock. The result is
            // null when every attempt fails without a response.
            _numberOfRetries = MaxNumberOfRetries;
            _commandQueue.Enqueue(Command.CommandZero(pollingAddress, PreambleLength, IsPrimaryMaster));
            return ExecuteCommand();
        }

        /// <summary>
        /// Sends the specified command to the device asynchronously.
        /// </summary>
        /// <param name="command">The command to be sent to the device.</param>
        public void SendAsync(byte command)
        {
            SendAsync(command, new byte[] { }, "", 0);
        }

        /// <summary>
        /// Sends the specified command to the device asynchronously.
        /// </summary>
        /// <param name="command">The command to be sent to the device.</param>
        /// <param name="source">The source of the command for retrieval in the response.</param>
        public void SendAsync(byte command, string source)
        {
            SendAsync(command, new byte[] { }, source, 0);
        }

        /// <summary>
        /// Sends the specified command to the device asynchronously.
        /// </summary>
        /// <param name="command">The command to be sent to the device.</param>
        /// <param name="source">The source of the command for retrieval in the response.</param>
        /// <param name="timeoutMillis">The timeout period in milliseconds</param>
        public void SendAsync(byte command, string source, int timeoutMillis)
        {
            SendAsync(command, new byte[] { }, source, timeoutMillis);
        }

        /// <summary>
        /// Sends the specified command to the device asynchronously.
        /// </summary>
        /// <param name="command">The command to be sent to the device.</param>
        /// <param name="data">The data to be sent with the command.</param>
        public void SendAsync(byte command, byte[] data)
        {
            SendAsync(command, data, "", 0);
        }

        /// <summary>
        /// Sends the specified command to the device asynchronously.
        /// </summary>
        /// <param name="command">The command to be sent to the device.</param>
        /// <param name="data">The data to be sent with the command.</param>
        /// <param name="timeoutMillis">The timeout period in milliseconds</param>
        public void SendAsync(byte command, byte[] data, int timeoutMillis)
        {
            SendAsync(command, data, "", timeoutMillis);
        }

        /// <summary>
        /// Sends the specified command to the device asynchronously.
        /// </summary>
        /// <param name="command">The command to be sent to the device.</param>
        /// <param name="data">The data to be sent with the command.</param>
        /// <param name="source">The source of the command for retrieval in the response.</param>
        public void SendAsync(byte command, byte[] data, string source)
        {
            SendAsync(command, data, source, 0);
        }

        /// <summary>
        /// Sends the specified command to the device asynchronously.
        /// </summary>
        /// <param name="command">The command to be sent to the device.</param>
        /// <param name="data">The data to be sent with the command.</param>
        /// <param name="source">The source of the command for retrieval in the response.</param>
        /// <param name="timeoutInMillis">The timeout period in milliseconds</param>
        public void SendAsync(byte command, byte[] data, string source, int timeoutInMillis)
        {
            // Unlike Send, commands 11 and 21 also get a command 0 queued ahead of them here.
            if (AutomaticZeroCommand && command != 0 && !(Address is LongAddress))
            {
                SendZeroCommandAsync();
            }

            if (command == 0)
            {
                // For command 0, the data and source arguments are not passed on.
                SendZeroCommandAsync();
                return;
            }

            // Built without an address, so it takes the address current at send time, after the
            // command 0 queued ahead of it has run.
            var commandToSend = new Command(PreambleLength, null, command, new byte[] { }, data, source);
            // Ten or less makes SendCommandSynchronous fall back to TimeoutByteCount.
            commandToSend.TimeoutInMillis = timeoutInMillis;
            ExecuteCommandAsync(commandToSend, MaxNumberOfRetries);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sends the next command in the queue.
        /// </summary>
        /// <returns>The received command, or null if there was no response.</returns>
        private CommandResponse ExecuteCommand()
        {
            // Holding the lock for the whole send serializes synchronous callers, which share the
            // wait handles and the last response. Dequeue throws on an empty queue.
            lock (_commandQueue)
            {
                return SendCommandSynchronous((Command)_commandQueue.Dequeue());
            }
        }

        /// <summary>
        /// Sends the specified command Asynchronously. If the background worker is busy, the command is enqueued.
        /// </summary>
        /// <param name="command">The command to be sent.</param>
        /// <param name="maxNumberOfRetries">The maximum number of retries</param>
        private void ExecuteCommandAsync(Command command, int maxNumberOfRetries)
        {
            // The command is always queued; a busy worker picks it up when its current run
            // completes, and the worker resets the retry budget for each command it sends.
            _commandQueue.Enqueue(command);
            if (!_worker.IsBusy)
            {
                _numberOfRetries = maxNumberOfRetries;
                _worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Runs on the caller's thread or on the worker thread. Each retry calls this method again,
        /// so MaxNumberOfRetries 2 allows up to 3 sends before an error is reported.
        /// </summary>
        private CommandResponse SendCommandSynchronous(Command commandToSend)
        {
            CommandReceived -= StoreCommand;
            // Removing before adding keeps exactly one StoreCommand subscription across recursive
            // retries.
            CommandReceived += StoreCommand;
            // Stamped onto every response completed while this command is in flight.
            _currentSource = commandToSend.Source;

            // Example: a command timeout of 300 waits 300 ms, while 0 or 10 waits TimeoutByteCount
            // (500 ms by default).
            var timeout = commandToSend.TimeoutInMillis > 10 ? TimeSpan.FromMilliseconds(commandToSend.TimeoutInMillis) : TimeoutByteCount;

            try
            {
                // SendCommand creates a fresh byte count event and returns only after the
                // estimated transmission time. The wait below therefore starts once the frame is
                // out.
                SendCommand(commandToSend);

                if (!_waitForByteCount.WaitOne(timeout))
                {
                    Log.Debug(TAG, "[!] TIMEOUT BEFORE BYTE COUNT!");
                    CommandReceived -= StoreCommand;
                    if (ShouldRetry())
                    {
                        return SendCommandSynchronous(commandToSend);
                    }
                    else
                    {
                        Log.Debug(TAG, "Could not communicate with device: no more retries.");
                        HartCommunicationError(HARTErrorType.NO_RESPONSE, commandToSend.Source);
                        return null;
                    }
                }

                // At this point the byte count has been received, so we can more accurately calculate the waiting period until checksum
                if (!_waitForCheckSum.WaitOne(TimeoutCountToCheckSum))
                {
                    Log.Debug(TAG, "[!] TIMEOUT BEFORE CHECKSUM!");
                    CommandReceived -= StoreCommand;
                    if (ShouldRetry())
                    {
                        return SendCommandSynchronous(commandToSend);
                    }
                    else
                    {
                        Log.Debug(TAG, "Could not communicate with device: no more retries.");
                        HartCommunicationError(HARTErrorType.NO_RESPONSE, commandToSend.Source);
                        return null;
                    }
                }

                // Retries here follow a 500 ms pause. When retries run out, the faulty response is
                // returned after the error is reported, and it is not relayed to the UI.
                if (CheckSumIncorrect())
                {
                    Log.Debug(TAG, "[!] Checksum incorrect!");
                    if (ShouldRetry())
                    {
                        Thread.Sleep(500);
                        return SendCommandSynchronous(commandToSend);
                    }
                    HartCommunicationError(HARTErrorType.CHECKSUM_ERROR, commandToSend.Source);
                    return _lastReceivedCommand;
                }

                // Same handling as a bad checksum: retry after 500 ms, otherwise report the error
                // and return the response unrelayed.
                if (HasCommunicationError())
                {
                    Log.Debug(TAG, "[!] Communication status error on received command!");
                    if (ShouldRetry())
                    {
                        Thread.Sleep(500);
                        return SendCommandSynchronous(commandToSend);
                    }
                    HartCommunicationError(HARTErrorType.COMMUNICATION_STATUS_ERROR, commandToSend.Source);
                    return _lastReceivedCommand;
                }

                CommandReceived -= StoreCommand;

                // Only a response with a good checksum and no communication error is relayed to
                // the UI.
                RelayCommandResponse(_lastReceivedCommand);

                return _lastReceivedCommand;
            }
            catch (Exception exception)
            {
                // Any exception, including a failed write, uses the same retry budget as a
                // timeout. Once the budget is spent the result is null.
                Log.Error(TAG, "Error in SendCommandSync: " + exception);
                CommandReceived -= StoreCommand;
                if (ShouldRetry())
                {
                    return SendCommandSynchronous(commandToSend);
                }
                else
                {
                    HartCommunicationError(HARTErrorType.IO_EXCEPTION, commandToSend.Source);
                }
                return null;
            }
        }

        /// <summary>
        /// Send the command and handles the response.
        /// </summary>
        private void SendCommandAsync(object sender, DoWorkEventArgs e)
        {
            // The guard covers Stop emptying the queue between the worker starting and this
            // handler running. The lock keeps synchronous sends, which share the wait handles
            // and the retry counter, out while this command runs with a full retry budget.
            lock (_commandQueue)
            {
                if (_commandQueue.Count > 0)
                {
                    _numberOfRetries = MaxNumberOfRetries;
                    SendCommandSynchronous((Command)_commandQueue.Dequeue());
                }
            }
        }

        /// <summary>
        /// Sends a Tag Asynchronously. If the background worker is busy, the command is enqueued.
        /// </summary>
        /// <param name="tag">The new tag.</param>
        public void SendTagAsync(byte[] tag)
        {
            ExecuteCommandAsync(Command.CommandTag(tag, PreambleLength), MaxNumberOfRetries);
        }

        /// <summary>
        /// Sends a Long Tag Asynchronously. If the background worker is busy, the command is enqueued.
        /// </summary>
        /// <param name="longTag">The new tag.</param>
        public void SendLongTagAsync(byte[] longTag)
        {
            ExecuteCommandAsync(Command.CommandLongTag(longTag, PreambleLength), MaxNumberOfRetries);
        }

        /// <summary>
        /// Sends a Zero Response Asynchronously.  If the background worker is busy, the command is enqueued.
        /// </summary>
        public void SendZeroCommandAsync()
        {
            ExecuteCommandAsync(Command.CommandZero(PreambleLength, IsPrimaryMaster), MaxNumberOfRetries);
        }

        /// <summary>
        /// Sends a Zero Response Asynchronously.  If the background worker is busy, the command is enqueued.
        /// </summary>
        public void SendZeroCommandAsync(byte poolingAddress)
        {
            ExecuteCommandAsync(Command.CommandZero(poolingAddress, PreambleLength, IsPrimaryMaster), MaxNumberOfRetries);
        }

        /// <summary>
        /// Sends a Zero Response Asynchronously.  If the background worker is busy, the command is enqueued.
        /// </summary>
        /// <param name="poolingAddress">The address to contact</param>
        /// <param name="source">The initiating source of the command</param>
        public void SendZeroCommandAsync(byte poolingAddress, string source)
        {
            ExecuteCommandAsync(Command.CommandZero(poolingAddress, PreambleLength, source, IsPrimaryMaster), MaxNumberOfRetries);
        }

        /// <summary>
        /// Sends enqueued commands.
        /// </summary>
        private void SendCommandAsyncComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            // Keeps the worker chain going until the queue is empty, one command per run.
            if (_commandQueue.Count > 0)
            {
                if (!_worker.IsBusy)
                {
                    _worker.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Sends a command to the device by writing to the byte array.
        /// </summary>
        /// <param name="command">The command to send.</param>
        private void SendCommand(Command command)
        {
            // A new event per send means a signal left over from an earlier response cannot
            // release this wait. The parser reset drops any partial frame.
            _waitForByteCount = new AutoResetEvent(false);
            _parser.Reset();
            // Commands built without an address, such as the tag commands, take the address
            // current at send time.
            if (command.Address == null)
            {
                command.Address = Address;
            }
            var data = command.ToByteArray();

            Log.Debug(TAG, "+SENDING: " + BitConverter.ToString(data));

            // BeginInvoke runs subscribers on a pool thread, so the write never waits for them.
            SendingCommand?.BeginInvoke(this, new CommandRequest(command), null, null);

            // FinishWrite is reached only after the 5 ms pause, the write and the estimated
            // transmission time.
            _communicationService.PrepareToWrite();
            Thread.Sleep(ADDITIONAL_WAIT_TIME_BEFORE_SEND);
            _communicationService.Write(data);

            // The transmission wait is measured from after Write returns.
            var startTime = DateTime.Now;
            SleepAfterSend(data.Length, startTime);

            _communicationService.FinishWrite();
        }

        /// <summary>
        /// Calculates the amount of wait time between commands based on when the write was started
        /// and the dataLength.
        /// </summary>
        /// <param name="dataLength">The length of data sent to the device.</param>
        /// <param name="startTime">The start time of the write.</param>
        /// <returns>The amount of time to wait before next command.</returns>
        private TimeSpan CalculateWaitTime(int dataLength, DateTime startTime)
        {
            // Example: a 20-byte frame at 10 ms per byte gives 10 × 21 + 0 = 210 ms from
            // startTime, less the time already elapsed.
            TimeSpan waitTime = TimeSpan.FromMilliseconds((REQUIRED_TRANSMISSION_TIME_FOR_BYTE * (dataLength + 1)) + ADDITIONAL_WAIT_TIME_AFTER_SEND);
            return startTime.Add(waitTime) - DateTime.Now;
        }

        /// <summary>
        /// Sleeps after a transmission is sent. Calculates the amount of sleep based on when
        /// the transmission was started.
        /// </summary>
        /// <param name="dataLength">The length of the data sent.</param>
        /// <param name="startTime">The time the transmisson was started.</param>
        private void SleepAfterSend(int dataLength, DateTime startTime)
        {
            TimeSpan waitTime = CalculateWaitTime(dataLength, startTime);

            Log.Debug(TAG, "Will sleep for " + waitTime.TotalMilliseconds + "ms");

            // A negative remaining time, when the write took longer than the estimate, is not
            // slept on. Thread.Sleep rejects negative spans other than -1 ms.
            if (waitTime.TotalMilliseconds > 0)
            {
                Thread.Sleep(waitTime);
            }
        }

        /// <summary>
        /// Decrements the number of retries and returns whether or not the command should
        /// be retried.
        /// </summary>
        /// <returns>true if a retry is called for. false otherwise.</returns>
        private bool ShouldRetry()
        {
            Log.Debug(TAG, "Calling retry");
            // Post-decrement: starting at 2, this returns true, true, then false, leaving the
            // counter at -1.
            return (_numberOfRetries--) > 0;
        }

        #endregion

        #region HART Command Parser

        /// <summary>
        /// Callback allowing the communication service to feed the parser.
        /// </summary>
        /// <param name="receivedBytes">The received bytes</param>
        private void DataReceived(byte[] receivedBytes)
        {
            // Runs on whichever thread the service raises DataReceived on. The parser raises its
            // byte count and completion events from here.
            _parser.ParseNextBytes(receivedBytes);
        }

        /// <summary>
        /// Callback allowing the parser to send a command to the manager.
        /// </summary>
        /// <param name="command"></param>
        private void CommandComplete(Command command)
        {
            // Responses to 0, 11 and 21 carry the long address, built from data bytes 1, 2 and
            // 9–11.
            if (command.CommandNumber == 0 || command.CommandNumber == 11 || command.CommandNumber == 21)
            {
                try
                {
                    Address = new LongAddress(command.Data[1], command.Data[2],
                        new byte[] { command.Data[9], command.Data[10], command.Data[11] }, IsPrimaryMaster);
                }
                catch (Exception exception)
                {
                    // A reply too short to hold the address, such as an error reply, keeps the
                    // previous address and is still passed on to the sender.
                    Log.Error(TAG, "Error in setting device address: " + exception);
                }
            }

            // Only one source is tracked, so a response is tagged with the command most recently
            // sent.
            command.Source = _currentSource;
            // With no subscriber, the response is dropped.
            if (CommandReceived == null)
            {
                return;
            }
            CommandReceived(this, new CommandResponse(command));
        }

        /// <summary>
        /// Allows the parser to signal that the byte has been received.
        /// </summary>
        /// <param name="byteCount">The byte count</param>
        private void ByteCountReceived(int byteCount)
        {
            // Set before the byte count event is signalled, so the waiting sender reads the new
            // timeout.
            TimeoutCountToCheckSum = TimeSpan.FromMilliseconds(CalculateTimeoutToCheckSum(byteCount));

            // Now we have to wait, so create a new autoevent (just to be safe) and let the first event pass
            _waitForCheckSum = new AutoResetEvent(false);
            _waitForByteCount.Set();
        }

        /// <summary>
        /// Calculates the timeout before the checksum is received based on the eight bit byte count.
        /// </summary>
        /// <param name="byteCount">The number of bytes</param>
        /// <returns>The amount of time to wait in milliseconds</returns>
        private double CalculateTimeoutToCheckSum(int byteCount)
        {
            // Example: a byte count of 25 at 10 ms per byte gives (25 + 1) × (10 + 2) = 312 ms.
            return ((byteCount + 1) * (REQUIRED_TRANSMISSION_TIME_FOR_BYTE + 2));
        }

        #endregion

        #region Response Checks

        /// <summary>
        /// Stores the received command and signals that the whole response has arrived.
        /// </summary>
        /// <param name="sender">The message sender.</param>
        /// <param name="args">The received command.</param>
        private void StoreCommand(object sender, CommandResponse args)
        {
            // Subscribed only while a synchronous send is running.
            _lastReceivedCommand = args;
            _waitForCheckSum.Set();
        }

        /// <summary>
        /// Determines whether the checksum on the command was incorrect.
        /// </summary>
        /// <returns>True if the checksum was incorrect, false otherwise.</returns>
        private bool CheckSumIncorrect()
        {
            // Valid only after StoreCommand has stored a response.
            return !_lastReceivedCommand.IsChecksumCorrect;
        }

        /// <summary>
        /// Determines if the command status indicates a communication error.
        /// </summary>
        /// <returns>True if the command response code indicates a communication error.</returns>
        private bool HasCommunicationError()
        {
            // Codes below 0x80 are never a communication error. From 0x80 up, the result is always
            // true; only the named bits are logged.
            if (_lastReceivedCommand.CommandStatus.ResponseCode < 0x80)
            {
                return false;
            }
            if ((_lastReceivedCommand.CommandStatus.ResponseCode & 0x40) == 0x40)
            {
                Log.Debug(TAG, "Vertical Parity Error");
            }
            if ((_lastReceivedCommand.CommandStatus.ResponseCode & 0x20) == 0x20)
            {
                Log.Debug(TAG, "Overrun Error");
            }
            if ((_lastReceivedCommand.CommandStatus.ResponseCode & 0x10) == 0x10)
            {
                Log.Debug(TAG, "Framing Error");
            }
            if ((_lastReceivedCommand.CommandStatus.ResponseCode & 0x08) == 0x08)
            {
                Log.Debug(TAG, "Longitudinal Parity Error");
            }
            if ((_lastReceivedCommand.CommandStatus.ResponseCode & 0x02) == 0x02)
            {
                Log.Debug(TAG, "Buffer OVerflow Error");
            }
            return true;
        }

        /// <summary>
        /// Disposes of the communication manager and any remaining unprocessed commmands.
        /// </summary>
        public void Dispose()
        {
            _worker.Dispose();
            // The wait handles may still be null if nothing was ever sent.
            _waitForByteCount?.Dispose();
            _waitForCheckSum?.Dispose();
        }

        #endregion
    }
}
