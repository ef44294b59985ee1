/*
 * Checks request frames, address bytes and reply parsing against byte strings worked out by hand.
 * Requests are built with Command and LongAddress and compared whole. Replies come from the Reply
 * helper and are pushed into HARTCommandParser, whose CommandComplete and ByteCountReceived events
 * collect what it finds. Every checksum byte in these strings is the XOR of all frame bytes after
 * the preambles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SharpAndroidLogic;
using Xunit;

namespace RalnoNex.Tests
{
    /// <summary>
    /// The library's framing rules: request frames, addresses, the reply parser and the status bytes.
    /// </summary>
    public class HartFramingTests
    {
        /// <summary>
        /// Turns space-separated hex pairs into bytes, so "FF 02" gives { 0xFF, 0x02 }; repeated
        /// spaces are skipped.
        /// </summary>
        internal static byte[] Hex(string hex) => hex.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(h => Convert.ToByte(h, 16)).ToArray();

        [Fact]
        public void RequestFramesCarryDelimiterAddressCountAndChecksum()
        {
            // Five FF preambles, then delimiter 02, address 80, command 00 and byte count 00; the
            // checksum is 02 ^ 80 ^ 00 ^ 00 = 82.
            Assert.Equal(Hex("FF FF FF FF FF 02 80 00 00 82"), Command.CommandZero(5, true).ToByteArray());
            // With the last argument false, the address byte is 63 = 0x3F with no 0x80 added, and
            // the checksum is 02 ^ 3F = 3D.
            Assert.Equal(Hex("FF FF FF 02 3F 00 00 3D"), Command.CommandZero(63, 3, false).ToByteArray());
            // 64 is one past the largest accepted polling address.
            Assert.Throws<ArgumentOutOfRangeException>(() => Command.CommandZero(64, 3, true).ToByteArray());

            var longAddress = new LongAddress(0x26, 0xE0, new byte[] { 1, 2, 3 }, true);
            var read = new Command(2, longAddress, 1, new byte[] { }, new byte[] { 7 });
            // The first address byte 0x26 gets 0x80 added (A6), and the delimiter becomes 82 for
            // the five-byte address; the XOR of 82 through 07 gives C3.
            Assert.Equal(Hex("FF FF 82 A6 E0 01 02 03 01 01 07 C3"), read.ToByteArray());
        }

        [Fact]
        public void TagCommandWithoutLongAddressGoesToBroadcast()
        {
            var tag = TypeConverter.StringToPackedASCII("ABCD", 8);
            var frame = Command.CommandTag(tag, 2).ToByteArray();
            // The tag request goes to the all-zero long address with only 0x80 set, with command
            // 0B and count 06; the tag bytes after that are covered only by the checksum check
            // below.
            Assert.Equal(Hex("FF FF 82 80 00 00 00 00 0B 06"), frame.Take(10).ToArray());
            // Skips the two preambles and the checksum itself, so the XOR from the delimiter
            // through the last data byte must equal the final byte.
            Assert.Equal(frame.Skip(2).Take(frame.Length - 3).Aggregate((a, b) => (byte)(a ^ b)), frame[^1]);
        }

        [Fact]
        public void LongAddressIdentificationNumberIsReplacedInACopy()
        {
            var address = new LongAddress(0x26, 0xE0, new byte[] { 1, 2, 3 }, true);
            var changed = address.ChangeIdentificationNumber(new byte[] { 9, 8, 7 });
            // Only the last three bytes change, and the next assert shows that the original
            // address still has its old bytes.
            Assert.Equal(Hex("A6 E0 09 08 07"), changed.ToByteArray());
            Assert.Equal(Hex("A6 E0 01 02 03"), address.ToByteArray());
        }

        static byte[] Reply(byte responseCode, params byte[] data)
        {
            // Builds a slave reply to command 1 from address 0x80; the byte count is the data
            // length plus the response code and status byte, so five data bytes give 7.
            var body = new List<byte> { 0x06, 0x80, 0x01, (byte)(data.Length + 2), responseCode, 0x00 };
            body.AddRange(data);
            // XOR from the delimiter through the data, appended before the three FF preambles are
            // put in front.
            body.Add(body.Aggregate((a, b) => (byte)(a ^ b)));
            return new byte[] { 0xFF, 0xFF, 0xFF }.Concat(body).ToArray();
        }

        [Theory]
        [InlineData(1)]
        [InlineData(5)]
        [InlineData(64)]
        public void ParserCompletesAReplyFedInAnyChunks(int chunk)
        {
            var parser = new HARTCommandParser();
            var counts = new List<int>();
            var replies = new List<Command>();
            parser.ByteCountReceived += counts.Add;
            parser.CommandComplete += replies.Add;
            var frame = Reply(0x00, 0x27, 0x3F, 0x80, 0x00, 0x00);
            // Two 15-byte frames back to back (30 bytes). Chunk 64 delivers both in one call and
            // chunk 1 delivers them byte by byte, so the parser must keep state across calls and
            // start again after the first frame.
            var bytes = frame.Concat(frame).ToArray();
            for (int i = 0; i < bytes.Length; i += chunk)
            {
                parser.ParseNextBytes(bytes.Skip(i).Take(chunk).ToArray());
            }

            Assert.Equal(new[] { 7, 7 }, counts);
            Assert.Equal(2, replies.Count);
            Assert.Equal(1, replies[0].CommandNumber);
            // Data holds only the payload; the response code and status byte counted in the 7 are
            // not part of it.
            Assert.Equal(Hex("27 3F 80 00 00"), replies[0].Data);
            Assert.True(new CommandResponse(replies[0]).IsChecksumCorrect);
        }

        [Fact]
        public void WrongChecksumStillCompletesButIsFlagged()
        {
            var parser = new HARTCommandParser();
            Command reply = null;
            parser.CommandComplete += c => reply = c;
            var frame = Reply(0x00, 0x01, 0x02);
            // Flips bits in the checksum byte only.
            frame[^1] ^= 0x55;
            parser.ParseNextBytes(frame);
            Assert.NotNull(reply);
            Assert.False(new CommandResponse(reply).IsChecksumCorrect);

            // A partial frame is dropped by Reset, and the next whole frame still parses.
            reply = null;
            // Six bytes end after the command byte, before the byte count.
            parser.ParseNextBytes(Reply(0x00, 0x01, 0x02).Take(6).ToArray());
            parser.Reset();
            parser.ParseNextBytes(Reply(0x00, 0x01, 0x02));
            Assert.True(new CommandResponse(reply).IsChecksumCorrect);
        }

        [Fact]
        public void ResponseCodeSurvivesTheJsonRoundTripTheAppMakes()
        {
            var parser = new HARTCommandParser();
            Command reply = null;
            parser.CommandComplete += c => reply = c;
            parser.ParseNextBytes(Reply(0x05, 0x01));
            reply.Source = "INFO - MESSAGE - READ";
            var response = new CommandResponse(reply);
            Assert.Equal(5, response.CommandStatus.ResponseCode);

            // Only DataField is serialized, and the response code, the Source string (read back as
            // Tag) and the data must all survive the round trip.
            var field = JsonConvert.DeserializeObject<DataField>(JsonConvert.SerializeObject(response.DataField));
            Assert.Equal(5, field.CommandStatus.ResponseCode);
            Assert.Equal("INFO - MESSAGE - READ", field.Tag);
            Assert.Equal(new byte[] { 0x01 }, field.Data);
        }
    }
}
