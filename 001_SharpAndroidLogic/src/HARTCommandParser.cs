using System;

namespace SharpAndroidLogic
{
    /// <summary>
    /// Receive state machine for HART frames, fed with chunks of any size. It needs at least two
    /// preamble bytes (0xFF) before a delimiter, reads the 1- or 5-byte address, the command, the
    /// byte count, the status bytes and data, then the checksum. Only replies (delimiter 0x06 or
    /// 0x86) raise events; requests (0x02/0x82) and burst frames (0x01/0x81) are read through and
    /// dropped. Events are raised on the caller's thread, from inside ParseNextBytes. Reset and
    /// ParseNextBytes may be called from different threads.
    /// </summary>
    public class HARTCommandParser
    {
        private const byte Preamble = 0xFF;
        private const int MinPreambles = 2;
        private const byte LongFrameBit = 0x80;
        private const byte FrameTypeMask = 0x7F;
        private const byte BurstFrame = 0x01;
        private const byte MasterToSlave = 0x02;
        private const byte SlaveToMaster = 0x06;
        private const int ShortAddressLength = 1;
        private const int LongAddressLength = 5;
        private const int StatusLength = 2;

        private enum ParserState
        {
            Preamble,
            Address,
            CommandNumber,
            ByteCount,
            Body,
            Checksum
        }

        private readonly object _lock = new object();
        private ParserState _state;
        private int _preambleCount;
        private byte _delimiter;
        private IAddress _address;
        private int _addressLength;
        private int _addressBytesRead;
        private byte _commandNumber;
        private byte[] _body;
        private int _bodyBytesRead;
        private byte _checksum;

        /// <summary>
        /// Raised with the byte count (status bytes plus data) of a reply, as soon as it is read.
        /// </summary>
        public event Action<int> ByteCountReceived;

        /// <summary>
        /// Raised with the reply when its checksum byte arrives, whether or not the checksum
        /// matches; a mismatch shows in CommandResponse.IsChecksumCorrect.
        /// </summary>
        public event Action<Command> CommandComplete;

        public HARTCommandParser()
        {
            Reset();
        }

        /// <summary>
        /// Drops any partial frame and waits for preambles again.
        /// </summary>
        public void Reset()
        {
            lock (_lock)
            {
                _state = ParserState.Preamble;
                _preambleCount = 0;
                _delimiter = 0;
                _address = null;
                _addressLength = 0;
                _addressBytesRead = 0;
                _commandNumber = 0;
                _body = null;
                _bodyBytesRead = 0;
                _checksum = 0;
            }
        }

        /// <summary>
        /// Parses the next received bytes.
        /// </summary>
        /// <param name="data">The bytes, any number; null is ignored.</param>
        public void ParseNextBytes(byte[] data)
        {
            if (data == null)
            {
                return;
            }
            lock (_lock)
            {
                foreach (byte b in data)
                {
                    ParseNextByte(b);
                }
            }
        }

        private void ParseNextByte(byte b)
        {
            switch (_state)
            {
                case ParserState.Preamble:
                    if (b == Preamble)
                    {
                        _preambleCount++;
                    }
                    else if (_preambleCount >= MinPreambles && IsDelimiter(b))
                    {
                        StartFrame(b);
                    }
                    else
                    {
                        _preambleCount = 0;
                    }
                    break;

                case ParserState.Address:
                    _checksum ^= b;
                    _address.SetNextByte(b);
                    if (++_addressBytesRead == _addressLength)
                    {
                        _state = ParserState.CommandNumber;
                    }
                    break;

                case ParserState.CommandNumber:
                    _checksum ^= b;
                    _commandNumber = b;
                    _state = ParserState.ByteCount;
                    break;

                case ParserState.ByteCount:
                    _checksum ^= b;
                    _body = new byte[b];
                    _bodyBytesRead = 0;
                    _state = b == 0 ? ParserState.Checksum : ParserState.Body;
                    if (IsReply)
                    {
                        ByteCountReceived?.Invoke(b);
                    }
                    break;

                case ParserState.Body:
                    _checksum ^= b;
                    _body[_bodyBytesRead++] = b;
                    if (_bodyBytesRead == _body.Length)
                    {
                        _state = ParserState.Checksum;
                    }
                    break;

                case ParserState.Checksum:
                    CompleteFrame(b);
                    break;
            }
        }

        private bool IsReply => (_delimiter & FrameTypeMask) == SlaveToMaster;

        private static bool IsDelimiter(byte b)
        {
            byte frameType = (byte)(b & FrameTypeMask);
            return frameType == BurstFrame || frameType == MasterToSlave || frameType == SlaveToMaster;
        }

        private void StartFrame(byte delimiter)
        {
            _delimiter = delimiter;
            _checksum = delimiter;
            bool isLong = (delimiter & LongFrameBit) != 0;
            _addressLength = isLong ? LongAddressLength : ShortAddressLength;
            _address = isLong ? new LongAddress() : (IAddress)new ShortAddress();
            _addressBytesRead = 0;
            _state = ParserState.Address;
        }

        private void CompleteFrame(byte receivedChecksum)
        {
            // The parser is ready for the next frame before any handler runs.
            bool isReply = IsReply;
            int preambles = _preambleCount;
            byte delimiter = _delimiter;
            IAddress address = _address;
            byte commandNumber = _commandNumber;
            byte[] body = _body;
            bool checksumCorrect = _checksum == receivedChecksum;
            Reset();

            if (!isReply)
            {
                return;
            }

            // Status bytes first (both, or as many as the byte count allows), then the payload.
            int statusLength = Math.Min(StatusLength, body.Length);
            var status = new byte[statusLength];
            Array.Copy(body, 0, status, 0, statusLength);
            var payload = new byte[body.Length - statusLength];
            Array.Copy(body, statusLength, payload, 0, payload.Length);

            var command = new Command(preambles, address, commandNumber, status, payload)
            {
                ReceivedDelimiter = delimiter,
                ReceivedChecksum = receivedChecksum,
                IsChecksumCorrect = checksumCorrect
            };
            CommandComplete?.Invoke(command);
        }
    }
}
