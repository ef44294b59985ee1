using System;

namespace SharpAndroidLogic
{
    /// <summary>
    /// A reply frame as handed to the manager's subscribers.
    /// </summary>
    public class CommandResponse
    {
        private readonly Command _command;

        public CommandResponse(Command command)
        {
            _command = command ?? throw new ArgumentNullException(nameof(command));
            // A frame without status bytes reads as response code 0 and normal device status.
            var statusBytes = command.StatusBytes ?? new byte[] { };
            CommandStatus = new CommandStatus
            {
                ResponseCode = statusBytes.Length > 0 ? statusBytes[0] : (byte)0x00,
                DeviceStatus = statusBytes.Length > 1 ? (DeviceStatus)statusBytes[1] : DeviceStatus.Normal
            };
        }

        /// <summary>
        /// The status bytes of the reply.
        /// </summary>
        public CommandStatus CommandStatus { get; }

        /// <summary>
        /// False when the checksum byte received did not match the frame.
        /// </summary>
        public bool IsChecksumCorrect => _command.IsChecksumCorrect;

        /// <summary>
        /// What the UI receives: command number, status, payload without the status bytes, and
        /// the source as tag.
        /// </summary>
        public DataField DataField => new DataField(_command.CommandNumber, CommandStatus, _command.Data, _command.Source);

        /// <summary>
        /// The frame as received, preambles to checksum.
        /// </summary>
        public byte[] ToByteArray()
        {
            return _command.ToByteArray();
        }
    }
}
