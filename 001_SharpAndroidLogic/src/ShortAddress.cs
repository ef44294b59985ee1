using System;

namespace SharpAndroidLogic
{
    /// <summary>
    /// The one-byte address of a short frame: bit 7 is the master bit (1 = primary master), bit 6
    /// the burst-mode bit of a reply, and bits 0 to 5 the polling address, 0 to 63.
    /// </summary>
    public class ShortAddress : IAddress
    {
        private const byte PrimaryMasterBit = 0x80;
        private const byte MaxPollingAddress = 63;

        private byte _address;
        private int _nextIndex;

        /// <summary>
        /// Polling address 0 from the primary master. Its byte can still be set once with
        /// SetNextByte, as the parser does for a received frame.
        /// </summary>
        public ShortAddress()
        {
            _address = PrimaryMasterBit;
        }

        /// <summary>
        /// The address of the device at the given polling address (0 to 63).
        /// </summary>
        /// <param name="pollingAddress">The polling address, 0 to 63.</param>
        /// <param name="isPrimaryMaster">Whether the master bit is set.</param>
        public ShortAddress(byte pollingAddress, bool isPrimaryMaster)
        {
            if (pollingAddress > MaxPollingAddress)
            {
                throw new ArgumentOutOfRangeException(nameof(pollingAddress), pollingAddress, "Polling addresses go from 0 to 63.");
            }
            _address = (byte)((isPrimaryMaster ? PrimaryMasterBit : 0x00) | pollingAddress);
            _nextIndex = 1;
        }

        public byte[] ToByteArray()
        {
            return new[] { _address };
        }

        /// <summary>
        /// Sets the address byte as received; a short address holds a single byte.
        /// </summary>
        public void SetNextByte(byte nextByte)
        {
            if (_nextIndex >= 1)
            {
                throw new InvalidOperationException("A short address has only one byte.");
            }
            _address = nextByte;
            _nextIndex++;
        }

        public byte this[int index]
        {
            get
            {
                if (index != 0)
                {
                    throw new IndexOutOfRangeException();
                }
                return _address;
            }
        }
    }
}
