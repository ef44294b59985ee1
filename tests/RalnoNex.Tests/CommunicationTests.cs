/*
 * Drives CommunicationManager directly against an in-memory modem, so each test decides which
 * command is answered and on which try. ScriptedModem records every written frame with a
 * timestamp. Inside Write it raises DataReceived with a reply built from the request, so an
 * answered command is complete before Write returns. The tests then read the recorded command
 * numbers and times to check send order, the command 0 that comes before a queued command, retries
 * per command and how long a reply is waited for. The last test instead uses the host's simulated
 * USB device: it takes a port, detaches the device, then counts the failure reports
 * UsbCommunicationService raises.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Android.Hardware.Usb;
using Hoho.Android.UsbSerial.Driver;
using Hoho.Android.UsbSerial.Extensions;
using Host;
using SharpAndroidLogic;
using Xunit;

namespace RalnoNex.Tests
{
    /// <summary>
    /// The communication manager's queue, addresses, retries and timeouts, and the USB service's
    /// failure report, which every job's commands go through.
    /// </summary>
    public class CommunicationTests
    {
        /// <summary>
        /// A ready long address: after SwitchAddress to it the recorded commands hold no command 0,
        /// so only the commands the test queues are counted.
        /// </summary>
        static readonly LongAddress Instrument = new LongAddress(0x1A, 0x05, new byte[] { 0x01, 0x23, 0x45 }, false);

        /// <summary>
        /// A modem that answers a request at once with the data answer gives for its command and
        /// the number of times that command was sent, or not at all for null.
        /// </summary>
        sealed class ScriptedModem : ICommunicationService
        {
            readonly Func<int, int, byte[]> answer;
            /// <summary>
            /// Started with the modem; each write is stamped with its elapsed milliseconds, and the
            /// timeout test subtracts two stamps.
            /// </summary>
            readonly Stopwatch clock = Stopwatch.StartNew();
            /// <summary>
            /// Locked on every use, because Write can run on the manager's sending thread while the
            /// test reads.
            /// </summary>
            public readonly List<(byte[] Frame, long At)> Written = new List<(byte[], long)>();

            public ScriptedModem(Func<int, int, byte[]> answer) => this.answer = answer;

            public int[] Commands
            {
                get { lock (Written) return Written.Select(w => AppDriver.CommandOf(w.Frame)).ToArray(); }
            }

            public bool WaitForWrites(int count)
            {
                // Polls until count frames are recorded; returns false after 8 s, which the tests
                // assert on.
                return SpinWait.SpinUntil(() => Commands.Length >= count, 8000);
            }

#pragma warning disable CS0067
            public event Action ConnectionFailed, ConnectionLost, ConnectionSuccess;
            public event Action<byte[]> DataSent, DataReceived;
            public event Action<ConnectionState> SetState;
#pragma warning restore CS0067
            public string ModemIdentification => "";
            /// <summary>
            /// Always reports a live link, so the manager sends without any connect step.
            /// </summary>
            public ConnectionState State => ConnectionState.STATE_CONNECTED;
            public void Connect(object connectionObject) { }
            public void Clear() { }
            public void PrepareToWrite() { }
            public void FinishWrite() { }

            public void Write(byte[] frame)
            {
                int command = AppDriver.CommandOf(frame);
                lock (Written)
                    Written.Add((frame, clock.ElapsedMilliseconds));
                // The frame is recorded before counting, so sent is 1 on the first send of a
                // command, 2 on the first retry, and so on.
                var data = answer(command, Commands.Count(c => c == command));
                if (data == null)
                    return;
                int i = 0;
                while (frame[i] == 0xFF)
                    i++;
                // Delimiter, the request's address and command, byte count, two status bytes, data.
                var reply = new List<byte> { (byte)(frame[i] | 0x04) };
                // Copies the address and the command byte: 5 address bytes when bit 7 of the
                // delimiter marks a long frame, 1 otherwise. Example: request delimiter 0x82 gives
                // reply delimiter 0x86 followed by the 5 address bytes and the command.
                reply.AddRange(frame.Skip(i + 1).Take(((frame[i] & 0x80) != 0 ? 5 : 1) + 1));
                // The byte count includes the two status bytes, so data { 7 } gives count 3; both
                // status bytes are zero.
                reply.AddRange(new byte[] { (byte)(data.Length + 2), 0, 0 });
                reply.AddRange(data);
                // XOR of every byte from the delimiter to the last data byte; the preambles are
                // added afterwards, so they stay out of the sum.
                reply.Add(reply.Aggregate((a, b) => (byte)(a ^ b)));
                // Raised synchronously inside Write, with two 0xFF preambles in front of the
                // reply.
                DataReceived?.Invoke(new byte[] { 0xFF, 0xFF }.Concat(reply).ToArray());
            }
        }

        static CommunicationManager Manager(ScriptedModem modem)
        {
            var manager = new CommunicationManager();
            manager.SetCommunicationService(modem);
            return manager;
        }

        [Fact]
        public void CommandZeroSentAndWaitedForLeavesNothingQueued()
        {
            // Command 0 answers with the identity data of AppDriver.Generic; any other command
            // answers with the single byte 7.
            var modem = new ScriptedModem((command, sent) => command == 0 ? HartFramingTests.Hex(AppDriver.Generic) : new byte[] { 7 });
            var manager = Manager(modem);
            // Send returns the parsed reply only after it arrives; with a connected service and no
            // address set, no extra command 0 shows up before the asked one.
            Assert.Equal(0, manager.Send(0).DataField.Command);
            Assert.Equal(1, manager.Send(1).DataField.Command);
            Assert.Equal(new[] { 0, 1 }, modem.Commands);
        }

        [Fact]
        public void AQueuedCommandGoesToTheLongAddressThatTheCommandZeroBeforeItFinds()
        {
            var modem = new ScriptedModem((command, sent) => command == 0 ? HartFramingTests.Hex(AppDriver.Generic) : new byte[] { 7 });
            var manager = Manager(modem);
            // As after leaving an earlier link: the address is a short one again.
            manager.Disconnect();
            // Only command 1 is queued; the command 0 in the expected list is one the manager adds
            // to learn the long address.
            manager.SendAsync(1);
            Assert.True(modem.WaitForWrites(2));
            Assert.Equal(new[] { 0, 1 }, modem.Commands);
            var frame = modem.Written[1].Frame.SkipWhile(b => b == 0xFF).ToArray();
            // 0x82 has bit 7 set: the second frame is a long frame.
            Assert.Equal(0x82, frame[0]);
            // The expected address is built from bytes F9 1A and 01 23 45 of the command 0 data
            // the modem returned.
            Assert.Equal(new LongAddress(0xF9, 0x1A, new byte[] { 0x01, 0x23, 0x45 }, false).ToByteArray(), frame.Skip(1).Take(5));
        }

        [Fact]
        public void EachQueuedCommandHasItsOwnRetries()
        {
            // Command 1 never gets an answer; command 2 gets one when it is sent again.
            var modem = new ScriptedModem((command, sent) => command == 2 && sent == 2 ? new byte[] { 7 } : null);
            var manager = Manager(modem);
            manager.SwitchAddress(Instrument);
            manager.SendAsync(1);
            manager.SendAsync(2);
            // Five writes: command 1 three times with no reply, then command 2 twice, with a reply
            // on the second try.
            Assert.True(modem.WaitForWrites(5), string.Join(",", modem.Commands));
            // Waits to show that nothing more is sent after command 2's answer, and that command 1
            // is not tried again.
            Thread.Sleep(1000);
            Assert.Equal(new[] { 1, 1, 1, 2, 2 }, modem.Commands);
        }

        [Fact]
        public void AQueuedCommandWaitsForItsReplyAsLongAsTheCallerAsked()
        {
            var modem = new ScriptedModem((command, sent) => null);
            var manager = Manager(modem);
            // One retry: two writes in all, and the gap between them is the wait for a reply.
            manager.MaxNumberOfRetries = 1;
            manager.SwitchAddress(Instrument);
            manager.SendAsync(1, new byte[] { }, 1500);
            Assert.True(modem.WaitForWrites(2));
            // The gap must be at least the 1500 ms passed to SendAsync, with room up to 3000 ms
            // for scheduling.
            Assert.InRange(modem.Written[1].At - modem.Written[0].At, 1500, 3000);
        }

        [Fact]
        public void AUsbPortThatCannotBeOpenedIsReportedOnce()
        {
            using var host = new HostSession(AppDriver.Table());
            // The port is taken while the device is still attached; after the detach, opening it
            // must fail.
            var port = UsbSerialProber.GetDefaultProber().FindAllDriversAsync(UsbManager.Instance).Result[0].Ports[0];
            host.Execute("detach");
            var service = new UsbCommunicationService(UsbManager.Instance);
            int failures = 0;
            // Interlocked, because the failure may be reported from a thread other than the
            // test's.
            service.ConnectionFailed += () => Interlocked.Increment(ref failures);
            service.Connect(port);
            // Gives time for any second failure report, so the count of 1 shows the failure is
            // reported only once.
            Thread.Sleep(1000);
            Assert.Equal(1, failures);
            Assert.Equal(ConnectionState.STATE_NONE, service.State);
        }
    }
}
