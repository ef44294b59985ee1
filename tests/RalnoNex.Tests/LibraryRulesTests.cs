/*
 * Checks TypeConverter's byte conversions directly. Each test encodes a known value and compares
 * the exact bytes or the decoded text, covering packed six-bit text, 24-bit integers, big-endian
 * floats, Latin-1 tags and three-byte dates.
 */
using System;
using System.Linq;
using SharpAndroidLogic;
using Xunit;

namespace RalnoNex.Tests
{
    /// <summary>
    /// Library conversion rules the Info and Monitoring pages rest on, where the job tests do not
    /// reach them.
    /// </summary>
    public class LibraryRulesTests
    {
        [Fact]
        public void PackedAsciiRoundTripsItsSixtyFourCharactersAndTrimsThePadding()
        {
            var text = "@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_ !\"#$%&'()*+,-./0123456789:;<=>?";
            // The 64 characters plus "x" make 65, padded to a length of 68. At four characters per
            // three bytes, 68 gives 51 bytes. On decoding, "x" comes back as "8" and the padding
            // is dropped.
            var packed = TypeConverter.StringToPackedASCII(text + "x", 68);
            Assert.Equal(51, packed.Length);
            Assert.Equal(text + "8", TypeConverter.PackedASCIIToString(packed));
            Assert.Equal("", TypeConverter.PackedASCIIToString(TypeConverter.StringToPackedASCII("", 8)));
        }

        [Fact]
        public void AssemblyNumbersAboveTwentyFourBitsAreCut()
        {
            // Only the low three bytes of 0x12ABCDEF survive, most significant first. The read at
            // offset 1 skips the leading zero.
            Assert.Equal(new byte[] { 0xAB, 0xCD, 0xEF }, TypeConverter.UInt24ToBytes(0x12ABCDEF));
            Assert.Equal(0xABCDEFu, TypeConverter.BytesToUInt24(new byte[] { 0, 0xAB, 0xCD, 0xEF }, 1));
        }

        [Fact]
        public void FloatsAreMostSignificantByteFirst()
        {
            // In single precision, -37.5 is sign 1, exponent 132 and fraction 0x160000, which
            // gives C2 16 00 00. Offset 1 skips the leading 9.
            Assert.Equal(new byte[] { 0xC2, 0x16, 0x00, 0x00 }, TypeConverter.FloatToBytes(-37.5f));
            Assert.Equal(-37.5f, TypeConverter.BytesToFloat(new byte[] { 9, 0xC2, 0x16, 0x00, 0x00 }, 1));
        }

        [Fact]
        public void LongTagsAreCutOrZeroFilledToThirtyTwoBytes()
        {
            var longText = new string('A', 40);
            Assert.Equal(Enumerable.Repeat((byte)'A', 32), TypeConverter.StringToLatin1(longText));
            Assert.Equal(new byte[32], TypeConverter.StringToLatin1(""));
        }

        [Fact]
        public void DatesAreDayMonthAndYearsSince1900()
        {
            // The year byte is the year minus 1900, so 1900 gives 0 and 2155 gives 255, the top of
            // a byte.
            Assert.Equal(new byte[] { 31, 12, 0 }, TypeConverter.DateTimeToDate(new DateTime(1900, 12, 31)));
            Assert.Equal(new byte[] { 1, 1, 255 }, TypeConverter.DateTimeToDate(new DateTime(2155, 1, 1)));
        }
    }
}
