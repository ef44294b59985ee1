using System;

namespace SharpAndroidLogic
{
    /// <summary>
    /// One HART frame: a request built to be sent, or a reply built by HARTCommandParser. On the
    /// wire: preambles (0xFF × PreambleLength), delimiter, address (1 byte short, 5 bytes long),
    /// command, byte count, the 2 status bytes of a reply, data, and the XOR of every byte from the
    /// delimiter to the last data byte as checksum.
    /// </summary>
    public class Command
    {
        private const byte Preamble = 0xFF;
        private const byte LongFrameBit = 0x80;
        private const byte MasterToSlave = 0x02;
        private const byte SlaveToMaster = 0x06;
        private const byte PrimaryMasterBit = 0x80;
        private const int ShortAddressLength = 1;
        private const int LongAddressLength = 5;

        /// <summary>
        /// Read unique identifier associated with tag.
        /// </summary>
        private const byte ReadByTagCommand = 11;

        /// <summary>
        /// Read unique identifier associated with long tag.
        /// </summary>
        private const byte ReadByLongTagCommand = 21;

        /// <summary>
        /// Builds a request with an empty source.
        /// </summary>
        /// <param name="preambleLength">Number of 0xFF preamble bytes.</param>
        /// <param name="address">Short or long address; null takes the manager's address at send time.</param>
        /// <param name="commandNumber">The command number.</param>
        /// <param name="statusBytes">Status bytes; empty for a request.</param>
        /// <param name="data">The data bytes.</param>
        public Command(int preambleLength, IAddress address, byte commandNumber, byte[] statusBytes, byte[] data)
            : this(preambleLength, address, commandNumber, statusBytes, data, "")
        {
        }

        /// <summary>
        /// Builds a request whose reply will carry the given source.
        /// </summary>
        /// <param name="preambleLength">Number of 0xFF preamble bytes.</param>
        /// <param name="address">Short or long address; null takes the manager's address at send time.</param>
        /// <param name="commandNumber">The command number.</param>
        /// <param name="statusBytes">Status bytes; empty for a request.</param>
        /// <param name="data">The data bytes.</param>
        /// <param name="source">The tag carried to the reply.</param>
        public Command(int preambleLength, IAddress address, byte commandNumber, byte[] statusBytes, byte[] data, string source)
        {
            if (preambleLength < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(preambleLength), preambleLength, "The preamble length cannot be negative.");
            }
            PreambleLength = preambleLength;
            Address = address;
            CommandNumber = commandNumber;
            StatusBytes = statusBytes ?? new byte[] { };
            Data = data ?? new byte[] { };
            Source = source;
            IsChecksumCorrect = true;
        }

        #region Factories

        /// <summary>
        /// Command 0 to polling address 0.
        /// </summary>
        public static Command CommandZero(int preambleLength, bool isPrimaryMaster)
        {
            return CommandZero(0, preambleLength, isPrimaryMaster);
        }

        /// <summary>
        /// Command 0 to the given polling address (0 to 63), in a short frame.
        /// </summary>
        public static Command CommandZero(byte pollingAddress, int preambleLength, bool isPrimaryMaster)
        {
            return CommandZero(pollingAddress, preambleLength, "", isPrimaryMaster);
        }

        /// <summary>
        /// Command 0 to the given polling address (0 to 63), whose reply carries the given source.
        /// </summary>
        public static Command CommandZero(byte pollingAddress, int preambleLength, string source, bool isPrimaryMaster)
        {
            return new Command(preambleLength, new ShortAddress(pollingAddress, isPrimaryMaster), 0x00, new byte[] { }, new byte[] { }, source);
        }

        /// <summary>
        /// Command 11 with the 6-byte packed tag. Built without an address, so it takes the
        /// manager's address at send time; a short or missing one becomes the broadcast address.
        /// </summary>
        public static Command CommandTag(byte[] tag, int preambleLength)
        {
            if (tag == null)
            {
                throw new ArgumentNullException(nameof(tag));
            }
            return new Command(preambleLength, null, ReadByTagCommand, new byte[] { }, tag);
        }

        /// <summary>
        /// Command 21 with the 32-byte long tag. Built without an address, as CommandTag.
        /// </summary>
        public static Command CommandLongTag(byte[] longTag, int preambleLength)
        {
            if (longTag == null)
            {
                throw new ArgumentNullException(nameof(longTag));
            }
            return new Command(preambleLength, null, ReadByLongTagCommand, new byte[] { }, longTag);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Above 10, the milliseconds to wait for the reply's byte count; otherwise the manager's
        /// default applies.
        /// </summary>
        public int TimeoutInMillis { get; set; }

        /// <summary>
        /// The tag of the request, handed on to its reply.
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// The frame's address. Null until send time for commands built without one.
        /// </summary>
        public IAddress Address { get; set; }

        public byte CommandNumber { get; set; }

        /// <summary>
        /// The data bytes; in a reply, the payload after the two status bytes.
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        /// Number of preamble bytes: sent for a request, counted for a received frame.
        /// </summary>
        internal int PreambleLength { get; set; }

        /// <summary>
        /// The status bytes (response code, then field device status); empty in a request.
        /// </summary>
        internal byte[] StatusBytes { get; set; }

        /// <summary>
        /// The delimiter of a received frame; 0 for a frame built here, whose delimiter follows
        /// from its address and status bytes.
        /// </summary>
        internal byte ReceivedDelimiter { get; set; }

        /// <summary>
        /// The checksum byte of a received frame; null for a frame built here.
        /// </summary>
        internal byte? ReceivedChecksum { get; set; }

        /// <summary>
        /// False when a received frame's checksum byte did not match its bytes.
        /// </summary>
        internal bool IsChecksumCorrect { get; set; }

        #endregion

        /// <summary>
        /// The whole frame, preambles to checksum. A received frame gives back its own delimiter
        /// and checksum byte.
        /// </summary>
        public byte[] ToByteArray()
        {
            byte[] address = AddressBytes();
            int byteCount = StatusBytes.Length + Data.Length;
            if (byteCount > byte.MaxValue)
            {
                throw new InvalidOperationException("A frame carries at most 255 bytes after the byte count.");
            }

            byte delimiter = ReceivedDelimiter;
            if (delimiter == 0)
            {
                delimiter = StatusBytes.Length > 0 ? SlaveToMaster : MasterToSlave;
                if (address.Length == LongAddressLength)
                {
                    delimiter |= LongFrameBit;
                }
            }

            var frame = new byte[PreambleLength + 1 + address.Length + 2 + byteCount + 1];
            int index = 0;
            for (int i = 0; i < PreambleLength; i++)
            {
                frame[index++] = Preamble;
            }
            int checksumStart = index;
            frame[index++] = delimiter;
            Array.Copy(address, 0, frame, index, address.Length);
            index += address.Length;
            frame[index++] = CommandNumber;
            frame[index++] = (byte)byteCount;
            Array.Copy(StatusBytes, 0, frame, index, StatusBytes.Length);
            index += StatusBytes.Length;
            Array.Copy(Data, 0, frame, index, Data.Length);
            index += Data.Length;
            frame[index] = ReceivedChecksum ?? ComputeChecksum(frame, checksumStart, index - checksumStart);
            return frame;
        }

        /// <summary>
        /// XOR of count bytes from offset.
        /// </summary>
        internal static byte ComputeChecksum(byte[] bytes, int offset, int count)
        {
            byte checksum = 0;
            for (int i = offset; i < offset + count; i++)
            {
                checksum ^= bytes[i];
            }
            return checksum;
        }

        /// <summary>
        /// The address bytes to send. Commands 11 and 21 without a long address go to the
        /// broadcast address (all zeros but the master bit); any other command without an address
        /// goes to polling address 0. The master bit comes from the short address when there is
        /// one, and is set (primary master) when there is none.
        /// </summary>
        private byte[] AddressBytes()
        {
            byte[] address = Address?.ToByteArray();
            bool isTagCommand = ReceivedDelimiter == 0
                                && (CommandNumber == ReadByTagCommand || CommandNumber == ReadByLongTagCommand);

            if (isTagCommand && (address == null || address.Length != LongAddressLength))
            {
                byte masterBit = address != null && address.Length == ShortAddressLength
                    ? (byte)(address[0] & PrimaryMasterBit)
                    : PrimaryMasterBit;
                return new byte[] { masterBit, 0x00, 0x00, 0x00, 0x00 };
            }
            if (address == null)
            {
                return new ShortAddress().ToByteArray();
            }
            if (address.Length != ShortAddressLength && address.Length != LongAddressLength)
            {
                throw new InvalidOperationException("An address has 1 or 5 bytes.");
            }
            return address;
        }
    }
}
