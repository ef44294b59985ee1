/*
 * Converts between .NET values and the byte layouts of protocol data. Multi-byte numbers are laid
 * out most significant byte first, text is either packed six-bit ASCII or a fixed 32-byte Latin-1
 * field, and a date takes three bytes. The methods are static and independent of each other,
 * except that PackedASCIIToString reuses BytesToUInt24, and most come as encode and decode pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SharpAndroidLogic
{
    public static class TypeConverter
    {
        /// <summary>
        /// Reverses the four bytes before BitConverter.ToSingle, so bytes[startIndex] is read as
        /// the most significant byte on a little-endian host. FloatToBytes produces the same order.
        /// </summary>
        public static float BytesToFloat(byte[] bytes, int startIndex)
        {
            byte[] bytesToConvert = new byte[] { bytes[startIndex + 3], bytes[startIndex + 2], bytes[startIndex + 1], bytes[startIndex] };
            return BitConverter.ToSingle(bytesToConvert, 0);
        }

        public static byte[] FloatToBytes(float num)
        {
            byte[] bytes = BitConverter.GetBytes(num);

            Array.Reverse(bytes);

            return bytes;
        }

        public static int TwoBytesToInt(byte[] data, int startIndex)
        {
            // Big-endian order: {0x01, 0x2C} gives 1 * 256 + 44 = 300.
            return data[startIndex] * 256 + data[startIndex + 1];
        }

        public static byte[] IntToTwoBytes(int input)
        {
            // Inverse of TwoBytesToInt for values 0 to 65535; for example, 300 gives {1, 44}.
            return new byte[] { (byte)(input / 256), (byte)(input % 256) };
        }

        public static uint BytesToUInt24(byte[] bytes, int startIndex)
        {
            byte highByte = bytes[startIndex];
            byte middleByte = bytes[startIndex + 1];
            byte lowByte = bytes[startIndex + 2];

            return ((uint)highByte << 16) | ((uint)middleByte << 8) | (uint)lowByte;
        }

        public static byte[] UInt24ToBytes(uint number)
        {
            // On a little-endian host, takes the low three bytes of BitConverter's output in
            // reverse and drops the top byte, so 0x123456 gives {0x12, 0x34, 0x56}.
            byte[] intBytes = BitConverter.GetBytes(number);
            return new byte[] { intBytes[2], intBytes[1], intBytes[0] };
        }

        public static byte[] StringToPackedASCII(string toPack, int unpackedLength)
        {
            // Pads the string to unpackedLength, keeps the low six bits of each character and
            // packs every four characters into three bytes. The loop reads four bytes per step, so
            // the padded length must be a multiple of four; a longer string is not truncated. For
            // example, "ABCD" gives the values 1, 2, 3 and 4, which pack to 0x0420C4.
            byte[] processedBytes = Encoding.ASCII.GetBytes(toPack.PadRight(unpackedLength, ' '));
            List<byte> result = new List<byte>();
            int pos = 0;
            for (int i = 0; i < processedBytes.Length; i += 4)
            {
                byte[] bytes = BitConverter.GetBytes(((processedBytes[pos] & 0x3F) << 18) + ((processedBytes[pos + 1] & 0x3F) << 12) + ((processedBytes[pos + 2] & 0x3F) << 6) + (processedBytes[pos + 3] & 0x3F));

                // After reversal on a little-endian host, and as is on a big-endian one, byte 0 is
                // the top byte, which is always zero for a 24-bit value, so it is skipped.
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(bytes);

                    for (int j = 1; j < 4; j++)
                    {
                        result.Add(bytes[j]);
                    }
                }
                else
                {
                    for (int j = 1; j < 4; j++)
                    {
                        result.Add(bytes[j]);
                    }
                }
                pos += 4;
            }
            return result.ToArray();
        }

        //https://www.onlinehashtools.com/ascii-text-packing  this was helps a lot with testing
        //https://charset.fandom.com/wiki/Hart_Communications#Packed_ASCII_Data_Types Conversion
        public static string PackedASCIIToString(byte[] toUnpack)
        {
            List<byte> processedBytes = new List<byte>();
            for (int i = 0; i < toUnpack.Length; i += 3)
            {
                uint threeBytes = BytesToUInt24(new byte[] { toUnpack[i], toUnpack[i + 1], toUnpack[i + 2] }, 0);

                // Spreads the 24 bits into four bytes of six bits each, so 0x0420C4 becomes 1, 2,
                // 3, 4. The loop takes three bytes per step, so the input length must be a
                // multiple of three.
                byte[] unpackedThreeBytes = BitConverter.GetBytes(((threeBytes & 0xFC0000) << 6) | ((threeBytes & 0x03F000) << 4) | ((threeBytes & 0x000FC0) << 2) | ((threeBytes & 0x00003F)));

                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(unpackedThreeBytes);
                }

                for (int j = 0; j < 4; j++)
                {
                    // Six-bit values without bit 5 (0 to 31) become 0x40 to 0x5F by adding 64, so
                    // 1 becomes 'A'. Values with bit 5 set (32 to 63) are already their ASCII
                    // code, which covers the space and the digits.
                    if ((unpackedThreeBytes[j] & 32) == 0)
                    {
                        unpackedThreeBytes[j] = (byte)(unpackedThreeBytes[j] | 64);
                    }
                    else
                    {
                        unpackedThreeBytes[j] = (byte)(unpackedThreeBytes[j] & 63);
                    }
                    processedBytes.Add(unpackedThreeBytes[j]);
                }
            }

            string result = Encoding.ASCII.GetString(processedBytes.ToArray());

            // Trims the trailing spaces left by padding. If every character is a space, count ends
            // at -1 and Remove(0) returns an empty string.
            int count = result.Length - 1;

            for (; count >= 0; count--)
            {
                if (result[count] != ' ')
                {
                    break;
                }
            }

            if (count != (result.Length - 1))
            {
                result = result.Remove(count + 1);
            }

            return result;
        }

        public static byte[] StringToLatin1(string msg)
        {
            // Always returns exactly 32 bytes: all zeros for an empty string, otherwise the
            // Latin-1 bytes cut to 32 and zero-padded.
            if (msg == "")
            {
                return new byte[32];
            }

            Encoding isoEncoding = Encoding.GetEncoding("ISO-8859-1");
            byte[] isoMsgBytes = isoEncoding.GetBytes(msg);
            var msgCharCount = (isoMsgBytes.Length > 32) ? 32 : isoMsgBytes.Length;
            var isoBytes = new byte[32];
            Array.Copy(isoMsgBytes, 0, isoBytes, 0, msgCharCount);
            return isoBytes;
        }

        public static string Latin1ToString(byte[] isoBytes)
        {
            Encoding iso = Encoding.GetEncoding("ISO-8859-1");
            // Zero padding bytes are kept as '\0' characters in the returned string.
            return iso.GetString(isoBytes);
        }

        public static byte[] DateTimeToDate(DateTime date)
        {
            // Stores day, month, then years since 1900, so the year byte covers 1900 to 2155.
            return new byte[] { (byte)date.Day, (byte)date.Month, (byte)(date.Year - 1900) };
        }

        public static byte BitArrayToByte(BitArray bits)
        {
            if (bits.Count != 8)
            {
                throw new ArgumentException("Not enough bits!");
            }
            byte[] bytes = new byte[1];
            // CopyTo puts bits[0] in the least significant bit, so a BitArray whose only set bit
            // is index 0 yields 1.
            bits.CopyTo(bytes, 0);
            return bytes[0];
        }
    }
}
