using System;

namespace SharpAndroidLogic
{
    /// <summary>
    /// The five-byte unique address of a long frame: the master bit (bit 7) and burst-mode bit
    /// (bit 6) with the low 6 bits of the manufacturer ID (HART 5) or of the expanded device
    /// type's first byte (HART 6/7), then the device type (or the expanded type's second byte),
    /// then the 3-byte device ID.
    /// </summary>
    public class LongAddress : IAddress
    {
        private const int Length = 5;
        private const int DeviceIdLength = 3;
        private const byte PrimaryMasterBit = 0x80;
        private const byte ManufacturerMask = 0x3F;

        private readonly byte[] _address;
        private int _nextIndex;

        /// <summary>
        /// An all-zero address, to be filled with SetNextByte as a frame is received.
        /// </summary>
        internal LongAddress()
        {
            _address = new byte[Length];
        }

        /// <summary>
        /// Builds the address from the identity a command 0, 11 or 21 reply gives.
        /// </summary>
        /// <param name="manufacturerOrExpandedType">Manufacturer ID (HART 5) or first byte of the
        /// expanded device type; only its low 6 bits are used.</param>
        /// <param name="deviceType">Device type, or the second byte of the expanded device type.</param>
        /// <param name="deviceId">The 3-byte device ID.</param>
        /// <param name="isPrimaryMaster">Whether the master bit is set.</param>
        public LongAddress(byte manufacturerOrExpandedType, byte deviceType, byte[] deviceId, bool isPrimaryMaster)
        {
            if (deviceId == null)
            {
                throw new ArgumentNullException(nameof(deviceId));
            }
            if (deviceId.Length != DeviceIdLength)
            {
                throw new ArgumentException("The device ID has 3 bytes.", nameof(deviceId));
            }
            _address = new byte[Length];
            _address[0] = (byte)((isPrimaryMaster ? PrimaryMasterBit : 0x00) | (manufacturerOrExpandedType & ManufacturerMask));
            _address[1] = deviceType;
            Array.Copy(deviceId, 0, _address, 2, DeviceIdLength);
            _nextIndex = Length;
        }

        /// <summary>
        /// A copy of this address with the device ID replaced by the first 3 bytes given.
        /// </summary>
        /// <param name="deviceId">The new device ID (at least 3 bytes; later bytes are ignored).</param>
        public LongAddress ChangeIdentificationNumber(byte[] deviceId)
        {
            if (deviceId == null)
            {
                throw new ArgumentNullException(nameof(deviceId));
            }
            if (deviceId.Length < DeviceIdLength)
            {
                throw new ArgumentException("The device ID has 3 bytes.", nameof(deviceId));
            }
            var copy = new LongAddress();
            Array.Copy(_address, copy._address, Length);
            Array.Copy(deviceId, 0, copy._address, 2, DeviceIdLength);
            copy._nextIndex = Length;
            return copy;
        }

        public byte[] ToByteArray()
        {
            return (byte[])_address.Clone();
        }

        /// <summary>
        /// Sets the next of the five address bytes, in frame order, on an address being received.
        /// </summary>
        public void SetNextByte(byte nextByte)
        {
            if (_nextIndex >= Length)
            {
                throw new InvalidOperationException("A long address has only five bytes.");
            }
            _address[_nextIndex++] = nextByte;
        }

        public byte this[int index] => _address[index];
    }
}
