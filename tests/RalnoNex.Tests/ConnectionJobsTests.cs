/*
 * Runs the connection steps as a user does, through HostSession commands ("click", "item",
 * "select", "type", "detach"), and checks both the printed screen and the frames the simulated
 * instrument received. Most tests start from AppDriver.AtSetupHart with the shipped instrument
 * table, note how many frames were already received, act, then look only at the newer frames.
 * Frame checks count preambles, read the short address byte, or decode the command and data with
 * AppDriver. Screens are matched line by line through AppDriver.Line, whose lines end in the
 * view's text or visibility, such as "gone" or "invisible".
 */
using System;
using System.Linq;
using System.Threading;
using Host;
using Xunit;

namespace RalnoNex.Tests
{
    /// <summary>
    /// Jobs 6–10: connect to the modem over USB or Bluetooth, the HART link settings, polling
    /// addresses 0–63, and connecting to the instrument by polling address, tag or long tag.
    /// </summary>
    public class ConnectionJobsTests
    {
        /// <summary>
        /// Counts the leading 0xFF preambles, which is also the index of the delimiter byte.
        /// </summary>
        static int Preambles(byte[] frame)
        {
            int i = 0;
            while (frame[i] == 0xFF)
                i++;
            return i;
        }

        // The address byte of a short request frame.
        static int ShortAddressOf(byte[] frame)
        {
            // The address byte follows the delimiter; it holds the polling address plus the master
            // bit, so polling address 0 reads 0x80 as primary master and 0x00 as secondary.
            return frame[Preambles(frame) + 1];
        }

        static string ButtonText(HostSession host)
        {
            // The screen line of the search button, whose text switches between "Search" and
            // "Stop" while polling.
            return AppDriver.Line(host.Screen(), "btnQueryShortAddress");
        }

        [Fact]
        public void Usb_ListsTheModem_ConnectsToSetupHart_AndADetachClosesIt()
        {
            using var host = new HostSession(AppDriver.Table());
            host.StartActivity(typeof(SetupConnection));
            var list = host.Execute("click btn_select_usb_connection");
            Assert.Contains("== SetupUsbConnection", list);
            // The list row shows the simulated modem's vendor and product IDs in decimal.
            Assert.Contains("Vendor ID: 1027 Product ID: 24577", AppDriver.Line(list, "lsvUsbDevices"));
            // With a device listed, the "no devices" text is hidden.
            Assert.EndsWith("gone", AppDriver.Line(list, "txtNoDevicesFound"));

            host.Execute("item lsvUsbDevices 0");
            Assert.True(host.WaitFor(s => s.StartsWith("== SetupHART"), 5000), host.Output);
            Assert.Contains("Connected to:  /dev/bus/usb/", AppDriver.Line(host.Screen(), "txtConnectedTo"));

            var detached = host.Execute("detach");
            Assert.Contains("toast: Connection error", detached);
            // After the detach, the app returns to the device list and shows the empty-list text
            // there.
            Assert.True(host.WaitFor(s => s.StartsWith("== SetupUsbConnection")
                && AppDriver.Line(s, "txtNoDevicesFound").EndsWith("\"No USB device found\""), 5000), host.Output);
        }

        [Fact]
        public void Bluetooth_ListsTheBondedModem_Discovers_ConnectsToSetupHart()
        {
            using var host = new HostSession(AppDriver.Table());
            host.StartActivity(typeof(SetupConnection));
            var list = host.Execute("click btn_select_bluetooth_connection");
            Assert.Contains("== SetupBluetoothConnection", list);
            Assert.Contains("HART Modem SIM 00:1B:35:4A:7E:21", AppDriver.Line(list, "lsvPairedDevices"));

            // Discovery finds only the modem, which is paired, so the found list stays empty.
            var found = host.Execute("click btnDiscoverBT");
            // The discover button's text is back to "Search for devices" once discovery has ended.
            Assert.Contains("\"Search for devices\"", AppDriver.Line(found, "txtDiscoverBT"));
            Assert.EndsWith("\"No device found\"", AppDriver.Line(found, "txtNoDeviceFound"));

            host.Execute("item lsvPairedDevices 0");
            Assert.True(host.WaitFor(s => s.StartsWith("== SetupHART"), 5000), host.Output);
            Assert.Contains("Connected to:  HART Modem SIM", AppDriver.Line(host.Screen(), "txtConnectedTo"));
        }

        [Fact]
        public void Bluetooth_ASearchEndsOnlyOnTheScreenOpenNow()
        {
            using var host = new HostSession(AppDriver.Table());
            host.StartActivity(typeof(SetupConnection));
            host.Execute("click btn_select_bluetooth_connection");
            host.Execute("back");
            host.Execute("click btn_select_bluetooth_connection");
            var found = host.Execute("click btnDiscoverBT");
            // Splitting on the handler's name gives 2 parts when it was printed exactly once: the
            // first Bluetooth screen, closed by back, does not also handle the end of discovery.
            Assert.Equal(2, found.Split("SetupBluetoothConnection.OnDiscoveryFinished").Length);
        }

        [Fact]
        public void Bluetooth_FailedConnect_ShowsTheErrorToastAndReturns()
        {
            using var host = new HostSession(AppDriver.Table());
            host.StartActivity(typeof(SetupConnection));
            host.Execute("click btn_select_bluetooth_connection");
            // A device that is not the modem: its RFCOMM connect fails.
            host.StartActivity(typeof(TestBluetoothConnection), i => i.PutExtra("Bluetooth Device Address", "00:11:22:33:44:55"));
            Assert.True(host.WaitFor(s => s.StartsWith("== SetupBluetoothConnection"), 5000), host.Output);
            Assert.Contains("toast: Could not connect to the Bluetooth device", host.Output);
        }

        [Fact]
        public void AdvancedOptions_SetRetriesPreamblesMaster_ResetReturnsThem()
        {
            // The instrument answers at polling address 5, so connecting to 0 gets no reply.
            using var host = AppDriver.AtSetupHart(AppDriver.Table(AppDriver.Generic, "address 5"));
            host.Execute("click btnShowAdvancedOptions");
            // Spinner positions, not values: position 1 shows "3 times", position 10 shows "20
            // bytes", position 1 of the master list shows "Primary".
            host.Execute("select spnNumberOfRetries 1");
            host.Execute("select spnNumberOfPreambles 10");
            var set = host.Execute("select spnMasterType 1");
            Assert.Contains("\"[1] 3 times\"", AppDriver.Line(set, "spnNumberOfRetries"));
            Assert.Contains("\"[10] 20 bytes\"", AppDriver.Line(set, "spnNumberOfPreambles"));
            Assert.Contains("\"[1] Primary\"", AppDriver.Line(set, "spnMasterType"));

            // Frames received so far are skipped, so only those of this connect attempt are
            // counted.
            int from = host.ReceivedFrames.Count;
            host.Execute("click btnConnectHART");
            Assert.True(host.WaitFor(s => s.StartsWith("== SetupHART"), 10000), host.Output);
            Assert.Contains("toast: Unknown error while testing the HART connection", host.Output);
            var frames = host.ReceivedFrames.Skip(from).ToArray();
            // One try plus 3 retries: 4 frames, each with the 20 preambles and the primary-master
            // address byte set above.
            Assert.Equal(4, frames.Length);
            Assert.All(frames, f => Assert.Equal(20, Preambles(f)));
            Assert.All(frames, f => Assert.Equal(0x80, ShortAddressOf(f)));

            var reset = host.Execute("click btnResetOptions");
            Assert.Contains("\"[0] 2 times\"", AppDriver.Line(reset, "spnNumberOfRetries"));
            Assert.Contains("\"[0] 10 bytes\"", AppDriver.Line(reset, "spnNumberOfPreambles"));
            Assert.Contains("\"[0] Secondary\"", AppDriver.Line(reset, "spnMasterType"));
            from = host.ReceivedFrames.Count;
            host.Execute("click btnConnectHART");
            Assert.True(host.WaitFor(s => s.StartsWith("== SetupHART"), 10000), host.Output);
            frames = host.ReceivedFrames.Skip(from).ToArray();
            // After reset: one try plus 2 retries gives 3 frames, with 10 preambles and the
            // secondary-master address byte 0x00.
            Assert.Equal(3, frames.Length);
            Assert.All(frames, f => Assert.Equal(10, Preambles(f)));
            Assert.All(frames, f => Assert.Equal(0x00, ShortAddressOf(f)));
        }

        [Fact]
        public void Polling_SendsCommandZeroToEachAddress_ShowsTheManufacturer_AndEnds()
        {
            using var host = AppDriver.AtSetupHart(AppDriver.Table());
            int from = host.ReceivedFrames.Count;
            // The same button starts polling; its text turns to "Stop" while the scan runs.
            Assert.Contains("\"Stop\"", AppDriver.Line(host.Execute("click btnQueryShortAddress"), "btnQueryShortAddress"));
            // 63 addresses time out one after the other (three tries of about 0.7 s each).
            Assert.True(host.WaitFor(s => AppDriver.Line(s, "btnQueryShortAddress").Contains("\"Search\""), 200000), host.Output);

            // Frames sent after the click only; the ones before are from the connect step.
            var frames = host.ReceivedFrames.Skip(from).ToArray();
            Assert.All(frames, f => Assert.Equal(0, AppDriver.CommandOf(f)));
            // Distinct keeps first appearance order, so this also checks that addresses are polled
            // in ascending order, 0 to 63.
            Assert.Equal(Enumerable.Range(0, 64), frames.Select(ShortAddressOf).Distinct());
            var screen = host.Screen();
            var rows = AppDriver.Line(screen, "lsvShortAddress");
            // Only address 0 answers; the row shows the manufacturer from its reply, every other
            // row shows "None".
            Assert.Contains("\"[0] 0 HART Communication Foundation; [1] 1 None;", rows);
            Assert.Contains("[63] 63 None\"", rows);
            Assert.EndsWith("gone", AppDriver.Line(screen, "txtQueryProgress"));
        }

        [Fact]
        public void Polling_Stop_StopsTheScan()
        {
            using var host = AppDriver.AtSetupHart(AppDriver.Table());
            int from = host.ReceivedFrames.Count;
            host.Execute("click btnQueryShortAddress");
            // Waits until address 3 has been polled, so the stop happens in the middle of the
            // scan.
            Assert.True(host.WaitFor(s => host.ReceivedFrames.Skip(from).Any(f => ShortAddressOf(f) == 3), 10000), host.Output);
            host.Execute("click btnQueryShortAddress");
            Assert.True(host.WaitFor(s => ButtonText(host).Contains("\"Search\""), 5000), host.Output);

            // The command already on its way finishes its tries; nothing follows it.
            Thread.Sleep(1500);
            int sent = host.ReceivedFrames.Count;
            Thread.Sleep(1000);
            Assert.Equal(sent, host.ReceivedFrames.Count);
            // Polling never reached address 10, so the scan did not continue after the stop.
            Assert.True(host.ReceivedFrames.Skip(from).Max(ShortAddressOf) < 10);
        }

        [Theory]
        [InlineData("btnConnectHART", null, 0, "")]
        [InlineData("btnTagConnectHART", "type edtTag pt-101", 11, "41 4B 71 C3 18 20")]
        [InlineData("btnLongTagConnectHART", "type edtLongTag V\u00e1lvula 7", 21,
            "56 E1 6C 76 75 6C 61 20 37 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00")]
        public void Connect_ByAddressTagOrLongTag_OpensConfigureHart(string button, string typing, int command, string data)
        {
            using var host = AppDriver.AtSetupHart(AppDriver.Table());
            if (typing != null)
                host.Execute(typing);
            int from = host.ReceivedFrames.Count;
            host.Execute("click " + button);
            Assert.True(host.WaitFor(s => s.StartsWith("== ConfigureHART"), 10000), host.Output);

            // The first frame after the click is the identifying command: 0 by polling address, 11
            // by tag, 21 by long tag.
            var sent = host.ReceivedFrames[from];
            Assert.Equal(command, AppDriver.CommandOf(sent));
            Assert.Equal(data, BitConverter.ToString(AppDriver.DataOf(sent)).Replace('-', ' '));
            // The Info tab shows the identity from the reply (the command 0 result).
            var info = host.Screen();
            Assert.EndsWith("\"HART Communication Foundation\"", AppDriver.Line(info, "mTxtInfoFragment_Manufacturer"));
            Assert.EndsWith("\"5\"", AppDriver.Line(info, "mTxtInfoFragment_HartRev"));
        }

        /// <summary>
        /// Order matters: Assert.Equal compares the shown tabs as a sequence, so the common tabs
        /// must appear first, in this order.
        /// </summary>
        static readonly string[] CommonTabs = { "ll_Info", "ll_Monitoring", "ll_Dynamic_Monitoring", "ll_Adjust_Range", "ll_Adjust_Curr", "ll_Options" };

        [Theory]
        [InlineData(AppDriver.Generic, "")]
        [InlineData(AppDriver.RP2000, "ll_Adjust_Pressure")]
        [InlineData(AppDriver.MST, "ll_Setup_MST_Sensor")]
        [InlineData(AppDriver.RP2001Gen2, "ll_Adjust_Pressure ll_Linearization_SPT ll_Transfer_Table_SPT ll_Display_SPT ll_User_Units_SPT ll_Totalization_SPT")]
        [InlineData(AppDriver.RP2002or2003Gen2, "ll_Adjust_Pressure ll_Linearization_SPT ll_Transfer_Table_SPT ll_Display_SPT ll_User_Units_SPT")]
        public void ConfigureHart_ShowsTheTabsOfItsDeviceClass(string commandZero, string extraTabs)
        {
            // The command 0 data in the table sets the device class, and so which extra tabs are
            // shown.
            using var host = AppDriver.AtConfigureHart(AppDriver.Table(commandZero));
            var screen = host.Screen();
            // Tab lines are "  ll_<name> LinearLayout", with " gone" when hidden.
            var shown = screen.Split('\n').Select(l => l.Trim().Split(' '))
                .Where(w => w.Length == 2 && w[0].StartsWith("ll_") && w[1] == "LinearLayout" && w[0] != "ll_Previous" && w[0] != "ll_Next")
                .Select(w => w[0]);
            var expected = CommonTabs.Concat(extraTabs.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToArray();
            Assert.Equal(expected, shown);
            // The pager's text ends with the tab count, e.g. "of 6" for the generic class.
            Assert.EndsWith("of " + expected.Length + "\"", AppDriver.Line(screen, "pager"));
        }
    }
}
