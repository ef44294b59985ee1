/*
 * Drives the app end to end against a simulated instrument and checks both the screen and the
 * requests the instrument received. Each test opens ConfigureHART through AppDriver with a reply
 * table. As the cases here show, each extra table line such as "7 00 03" gives a command number,
 * then the response code, then the reply data. Host commands such as click, type, select, focus
 * and date return the screen as text, and Text pulls a view's quoted value out of it. Wait polls
 * the screen until a condition holds, and requests are checked by command number and data bytes.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Host;
using Xunit;

namespace RalnoNex.Tests
{
    /// <summary>
    /// Jobs 11–22: ConfigureHART's Info, Monitoring and Dynamic Monitoring pages, driven through
    /// the app with the simulated instrument.
    /// </summary>
    public class InfoMonitoringJobsTests
    {
        /// <summary>
        /// A time with seconds, two spaces, then three two-digit date fields; it is matched against
        /// the last-update labels.
        /// </summary>
        const string LastUpdate = @"^\d\d:\d\d:\d\d  \d\d/\d\d/\d\d$";

        /// <summary>The text the screen shows for a view id ("" when it shows none).</summary>
        static string Text(string screen, string id)
        {
            var line = AppDriver.Line(screen, id);
            int first = line.IndexOf('"'), last = line.LastIndexOf('"');
            // Takes the text between the first and the last double quote, so quotes inside the
            // value are kept; a line with fewer than two quotes gives "". For example, a line
            // ending in "37.5000" with its quotes returns 37.5000.
            return first < 0 || last <= first ? "" : line.Substring(first + 1, last - first - 1);
        }

        static bool Shows(string screen, string id, string text) => Text(screen, id) == text;

        /// <summary>The data of the last request with this command number, as hex.</summary>
        static string LastData(HostSession host, int command)
        {
            // Searches from the newest frame; null means no request with that command was sent,
            // while "" means one was sent with no data bytes, and Job13 and Job14 rely on that
            // difference.
            var frame = host.ReceivedFrames.LastOrDefault(f => AppDriver.CommandOf(f) == command);
            // Bytes { 0x09, 0xFB, 0xF1 } become "09 FB F1".
            return frame == null ? null : BitConverter.ToString(AppDriver.DataOf(frame)).Replace("-", " ");
        }

        /// <summary>
        /// Counts requests with that command number, which shows whether polling is running or
        /// paused.
        /// </summary>
        static int Count(HostSession host, int command) => AppDriver.Commands(host).Count(c => c == command);

        static void Wait(HostSession host, Func<string, bool> screen, int ms = 10000)
        {
            // On timeout the failure message holds the last 6000 characters of output; Math.Max
            // keeps the start index at zero when the output is shorter.
            Assert.True(host.WaitFor(screen, ms), host.Output.Substring(Math.Max(0, host.Output.Length - 6000)));
        }

        [Fact]
        public void Job11_OpeningReadsTheClassificationThatTitlesThePv()
        {
            using var host = AppDriver.AtConfigureHart(AppDriver.Table(AppDriver.Generic, "8 00 40 41 FA FA"));
            // Opening sends exactly command 0 and then command 8, in that order, before any click.
            Assert.Equal(new[] { 0, 8 }, AppDriver.Commands(host));
            // Waits until the command 8 reply is logged before navigating, so the rebuild below
            // sees the classification.
            Assert.True(host.WaitFor(_ => host.Output.Contains("Source: CONFIG - VARIABLE CLASS - READ"), 5000));

            // Monitoring's view was built before the reply; it is rebuilt after leaving its range.
            host.Execute("focus ll_Adjust_Curr");
            var screen = host.Execute("focus ll_Monitoring");
            // The title comes from the classification in the command 8 table line.
            Assert.Equal("Temperature", Text(screen, "titlePV"));
        }

        [Theory]
        [InlineData(AppDriver.Generic, "HART Communication Foundation", "5", "N/A", "N/A")]
        [InlineData(AppDriver.RP2001Gen2, "Valnelia", "7", "4", "1")]
        public void Job12_InfoShowsTheIdentityFromCommandZero(string zero, string maker, string revision, string maxVariables, string counter)
        {
            using var host = AppDriver.AtConfigureHart(AppDriver.Table(zero));
            var screen = host.Screen();
            // Both device kinds report minimum preambles as 5; the Generic identity shows N/A for
            // maximum variables and for the counter.
            Assert.Equal(maker, Text(screen, "mTxtInfoFragment_Manufacturer"));
            Assert.Equal(revision, Text(screen, "mTxtInfoFragment_HartRev"));
            Assert.Equal("5", Text(screen, "mTxtInfoFragment_MinPreamb"));
            Assert.Equal(maxVariables, Text(screen, "mTxtInfoFragment_MaxVar"));
            Assert.Equal(counter, Text(screen, "mTxtInfoFragment_ModifNum"));
        }

        [Fact]
        public void Job13_MessageIsReadAndWritten()
        {
            using var host = AppDriver.AtConfigureHart(AppDriver.Table());
            host.Execute("click mBtnRefreshMessage");
            Wait(host, s => Shows(s, "mTxtInfoFragment_Message", "SIMULATED PRESSURE TRANSMITTER"));
            // Command 12 is sent with no data bytes.
            Assert.Equal("", LastData(host, 12));
            var screen = host.Screen();
            Assert.Matches(LastUpdate, Text(screen, "mTxtInfoFragment_LastUpdateMessage"));
            // An empty warnings label means the read ended without a response-code message.
            Assert.Equal("", Text(screen, "mTxtInfoFragment_WarningsMessage"));

            host.Execute("click mBtnModifyMessage");
            host.Execute("type mEdtMessage abandoned");
            host.Execute("click mBtnCancelMessage");
            // Cancel throws away the typed text, so reopening the editor starts empty rather than
            // with "abandoned".
            Assert.Equal("", Text(host.Execute("click mBtnModifyMessage"), "mEdtMessage"));
            host.Execute("type mEdtMessage hello world");
            host.Execute("click mBtnSendMessage");
            // The lowercase input comes back shown in upper case.
            Wait(host, s => Shows(s, "mTxtInfoFragment_Message", "HELLO WORLD"));
            // Command 17 carries 24 data bytes for the message.
            Assert.Equal("20 53 0C 3E 05 CF 48 C1 20 82 08 20 82 08 20 82 08 20 82 08 20 82 08 20", LastData(host, 17));
        }

        [Fact]
        public void Job14_TagDescriptorAndDateAreReadAndWritten()
        {
            using var host = AppDriver.AtConfigureHart(AppDriver.Table());
            host.Execute("click mBtnRefreshOtherInfo");
            Wait(host, s => Shows(s, "mTxtInfoFragment_Date", "15/3/2024"));
            var screen = host.Screen();
            Assert.Equal("PT-101", Text(screen, "mTxtInfoFragment_Tag"));
            Assert.Equal("LINE 3 PRESSURE", Text(screen, "mTxtInfoFragment_Descriptor"));

            host.Execute("click mBtnModifyOtherInfo");
            host.Execute("type mEdtTag tt-1");
            host.Execute("type mEdtDescriptor my desc");
            // With tag and descriptor filled in but no date picked, sending is refused with the
            // required label, and no command 18 goes out.
            Assert.Equal("This field is required", Text(host.Execute("click mBtnSendOtherInfo"), "lblRequired"));
            Assert.Null(LastData(host, 18));

            host.Execute("click edtText");
            host.Execute("date datePicker 2025 6 7");
            // The picker's year 2025, month 6, day 7 is shown as day/month/year.
            Assert.Equal("7/6/2025", Text(host.Execute("click btnOk"), "edtText"));
            host.Execute("click mBtnSendOtherInfo");
            Wait(host, s => Shows(s, "mTxtInfoFragment_Date", "7/6/2025"));
            screen = host.Screen();
            Assert.Equal("TT-1", Text(screen, "mTxtInfoFragment_Tag"));
            Assert.Equal("MY DESC", Text(screen, "mTxtInfoFragment_Descriptor"));
            // 21 data bytes: six for the tag, twelve for the descriptor, then day 07, month 06 and
            // year 0x7D = 125 = 2025 − 1900.
            Assert.Equal("51 4B 71 82 08 20 35 98 04 15 30 E0 82 08 20 82 08 20 07 06 7D", LastData(host, 18));
        }

        [Fact]
        public void Job15_LongTagIsReadAndWritten()
        {
            using var host = AppDriver.AtConfigureHart(AppDriver.Table());
            host.Execute("click mBtnRefreshLongTag");
            Wait(host, s => Text(s, "mTxtInfoFragment_LongTag").StartsWith("PT-101 LINE 3 PRESSURE"));

            host.Execute("click mBtnModifyLongTag");
            host.Execute("type mEdtLongTag Tank Ä");
            host.Execute("click mBtnSendLongTag");
            Wait(host, s => Text(s, "mTxtInfoFragment_LongTag").StartsWith("Tank Ä"));
            // The long tag is sent as one byte per character, with Ä as C4, and padded with zeros
            // to 32 bytes (6 + 26).
            Assert.Equal("54 61 6E 6B 20 C4" + string.Concat(Enumerable.Repeat(" 00", 26)), LastData(host, 22));
        }

        [Fact]
        public void Job16_PollingAddressIsReadAndWritten()
        {
            // The command 7 line answers with response code 00 and polling address 3.
            using var host = AppDriver.AtConfigureHart(AppDriver.Table(AppDriver.Generic, "7 00 03"));
            host.Execute("click mBtnRefreshShortAdress");
            Wait(host, s => Shows(s, "mTxtInfoFragment_ShortAddress", "3"));

            host.Execute("click mBtnModifyShortAddress");
            host.Execute("select mSpnShortAddress 5");
            host.Execute("click mBtnSendShortAdress");
            Wait(host, s => Shows(s, "mTxtInfoFragment_ShortAddress", "5"));
            // Command 6 carries the chosen address as a single byte.
            Assert.Equal("05", LastData(host, 6));
        }

        [Fact]
        public void Job17_AssemblyNumberWriteOnMstMovesTheLongAddress()
        {
            using var host = AppDriver.AtConfigureHart(AppDriver.Table(AppDriver.MST));
            host.Execute("click mBtnRefreshAssemblyNumber");
            Wait(host, s => Shows(s, "mTxtInfoFragment_AssemblyNumber", "123456"));

            host.Execute("click mBtnModifyAssemblyNumber");
            host.Execute("type edtText 12x");
            // Input with a non-digit is refused like an empty field, and command 19 is not sent.
            Assert.Equal("This field is required", Text(host.Execute("click mBtnSendAssemblyNumber"), "lblRequired"));
            Assert.Null(LastData(host, 19));
            host.Execute("type edtText 654321");
            host.Execute("click mBtnSendAssemblyNumber");
            Wait(host, s => Shows(s, "mTxtInfoFragment_AssemblyNumber", "654321"));
            // 654321 = 0x09FBF1, sent as three bytes, high byte first.
            Assert.Equal("09 FB F1", LastData(host, 19));

            // The next request goes to the new device id, which the instrument does not answer.
            host.Execute("click mBtnRefreshAssemblyNumber");
            // No reply arrives, so this step waits longer than the others.
            Wait(host, s => Shows(s, "mTxtInfoFragment_WarningsAssemblyNumber", "No response from the device"), 20000);
            Assert.Equal("", Text(host.Screen(), "mTxtInfoFragment_AssemblyNumber"));
            // The last frame has the long-frame delimiter 82, an address ending in 09 FB F1, then
            // command 0x10 = 16.
            Assert.Contains("-82-3B-04-09-FB-F1-10-", AppDriver.Frames(host).Last());
        }

        [Fact]
        public void Job18_SensorLimitsAreRead()
        {
            using var host = AppDriver.AtConfigureHart(AppDriver.Table());
            host.Execute("click mBtnRefreshTransducerInfo");
            Wait(host, s => Shows(s, "mTxtInfoFragment_SerialNumber", "12345"));
            var screen = host.Screen();
            Assert.Equal("250", Text(screen, "mTxtInfoFragment_SupLimitRange"));
            Assert.Equal("0", Text(screen, "mTxtInfoFragment_InfLimitRange"));
            Assert.Equal("5", Text(screen, "mTxtInfoFragment_MinSpan"));
            Assert.Equal("kPa", Text(screen, "mTxtInfo_UnitsMinSpan"));
            Assert.Matches(LastUpdate, Text(screen, "mTxtInfoFragment_LastUpdateTransducerInfo"));
            // The transducer read is command 14, and it is the latest request.
            Assert.Equal(14, AppDriver.Commands(host).Last());
        }

        /// <summary>A response code with text is an error (values blanked); one without is a warning.</summary>
        [Theory]
        [InlineData("12 05", "mBtnRefreshMessage", "Message", "Error: Too few data bytes received - command cancelled", "")]
        [InlineData("16 18 01 E2 40", "mBtnRefreshAssemblyNumber", "AssemblyNumber", "Warning: unknown response code - command cancelled", "123456")]
        public void ResponseCodesShowTheirTextInTheSectionWarnings(string line, string refresh, string section, string warning, string value)
        {
            // "12 05" answers the message read with code 5, so its value is blanked. "16 18 01 E2
            // 40" answers command 16 with code 0x18 and data 01 E2 40 = 123456, which stays shown.
            using var host = AppDriver.AtConfigureHart(AppDriver.Table(AppDriver.Generic, line));
            host.Execute("click " + refresh);
            Wait(host, s => Shows(s, "mTxtInfoFragment_Warnings" + section, warning));
            var screen = host.Screen();
            // The last-update time is set even when the reply carries an error.
            Assert.Matches(LastUpdate, Text(screen, "mTxtInfoFragment_LastUpdate" + section));
            Assert.Equal(value, Text(screen, "mTxtInfoFragment_" + section));
        }

        [Fact]
        public void Job19_MonitoringPollsPvAndCurrentAndPausesOffThePage()
        {
            using var host = AppDriver.AtConfigureHart(AppDriver.Table());
            host.Execute("focus ll_Monitoring");
            // Sets the refresh period to 2 seconds.
            host.Execute("type value 2");
            host.Execute("click btnToggleMonitor");
            Wait(host, s => Shows(s, "txtCurrent", "10.0000") && Shows(s, "txtPV", "37.5000"));
            var screen = host.Screen();
            Assert.Equal("kPa", Text(screen, "txtPVUnits"));
            // The percentage of range is printed without the four decimals of the PV.
            Assert.Equal("37.5", Text(screen, "txtPercentage"));
            Assert.Equal("Stop monitoring", Text(screen, "txtMonitorButton"));
            // The plus button is hidden while monitoring runs.
            Assert.Contains("button_plus RepeatButton invisible", screen);

            // Every 2 s, not the default 4 s.
            Assert.True(host.WaitFor(_ => Count(host, 1) >= 2 && Count(host, 2) >= 2, 3500));
            host.Execute("focus ll_Info");
            int paused = Count(host, 1);
            // 2.5 s is longer than one 2 s period, so an unchanged count shows that polling
            // stopped while off the page.
            Thread.Sleep(2500);
            Assert.Equal(paused, Count(host, 1));
            host.Execute("focus ll_Monitoring");
            // Coming back to the page resumes polling without another click.
            Assert.True(host.WaitFor(_ => Count(host, 1) > paused, 5000));
            // Leaves monitoring stopped.
            host.Execute("click btnToggleMonitor");
        }

        [Fact]
        public void RefreshRateIsClampedAndTextThatDoesNotParseIsFlagged()
        {
            using var host = AppDriver.AtConfigureHart(AppDriver.Table());
            host.Execute("focus ll_Monitoring");
            // 99 is above the limit, so the field shows 60 instead.
            Assert.Equal("60", Text(host.Execute("type value 99"), "value"));
            var screen = host.Execute("type value abc");
            // Text that does not parse makes the warning visible.
            Assert.DoesNotContain("invisible", AppDriver.Line(screen, "txt_warning"));
            host.Execute("click btnToggleMonitor");
            // The timer starts with the last accepted value, 60 seconds.
            Assert.Contains("NEW TIMER:60SECONDS", host.Output);
        }

        [Theory]
        [InlineData("", "bar", "")]
        [InlineData("44 02", "kPa", "toast: Error: Invalid selection - command cancelled")]
        public void Job20_PvUnitPickerWritesTheUnit(string line, string units, string toast)
        {
            // The empty case uses the default table; "44 02" makes command 44 answer with code 2.
            using var host = AppDriver.AtConfigureHart(line == "" ? AppDriver.Table() : AppDriver.Table(AppDriver.Generic, line));
            Assert.True(host.WaitFor(_ => host.Output.Contains("Source: CONFIG - VARIABLE CLASS - READ"), 5000));
            // Leaving Monitoring and returning rebuilds it after the classification has arrived,
            // as in Job11.
            host.Execute("focus ll_Adjust_Curr");
            host.Execute("focus ll_Monitoring");
            // One monitoring pass fills in the PV units (kPa) before the picker opens, and
            // monitoring is then stopped.
            host.Execute("click btnToggleMonitor");
            Wait(host, s => Shows(s, "txtPVUnits", "kPa"));
            host.Execute("click btnToggleMonitor");

            // Pressure classification: the picker offers pressure units only.
            Assert.Equal("[0] inH2O (68°F)", Text(host.Execute("click lyrPVUnits"), "spnSelectPVUnit"));
            host.Execute("select spnSelectPVUnit 6");
            host.Execute("click btnSelectPVUnit");
            Wait(host, s => Shows(s, "txtPVUnits", units) && !s.Contains("spnSelectPVUnit"));
            // Picker position 6 is sent as unit code 07, not as the position itself.
            Assert.Equal("07", LastData(host, 44));
            if (toast != "")
                Assert.True(host.WaitFor(_ => host.Output.Contains("toast: Invalid selection\n" + toast), 5000), host.Output);
        }

        [Fact]
        public void Job21_DynamicMonitoringShowsTheDynamicVariables()
        {
            using var host = AppDriver.AtConfigureHart(AppDriver.Table());
            host.Execute("focus ll_Dynamic_Monitoring");
            host.Execute("click btn_toggle_monitor");
            Wait(host, s => Shows(s, "txt_sv", "24.0000"));
            var screen = host.Screen();
            Assert.Equal("37.5000", Text(screen, "txt_pv"));
            Assert.Equal("kPa", Text(screen, "txt_pv_units"));
            Assert.Equal("°C", Text(screen, "txt_sv_units"));
            Assert.Equal("-------", Text(screen, "txt_tv"));
            Assert.Equal("10.0000", Text(screen, "txt_current"));
            Assert.Equal("Stop", Text(screen, "txt_monitoring"));

            // Dynamic Monitoring polls with command 3.
            int polls = Count(host, 3);
            // Switching to Monitoring shows that page's own Start text. Coming back shows Stop
            // again, and the command 3 count keeps rising, so monitoring here is still on after
            // the visit.
            Assert.Equal("Start", Text(host.Execute("focus ll_Monitoring"), "txt_monitoring"));
            Assert.Equal("Stop", Text(host.Execute("focus ll_Dynamic_Monitoring"), "txt_monitoring"));
            Assert.True(host.WaitFor(_ => Count(host, 3) > polls, 5000));
            host.Execute("click btn_toggle_monitor");
        }

        [Theory]
        [InlineData(AppDriver.Generic, "value nmp_device_var 1", "nmp_device_var", "Code 1", "01")]
        [InlineData(AppDriver.RP2002or2003Gen2, "select spn_device_var 2", "spn_device_var", "PV in user unit", "02")]
        public void Job22_OneDeviceVariableIsMonitored(string zero, string choose, string chooser, string title, string code)
        {
            using var host = AppDriver.AtConfigureHart(AppDriver.Table(zero));
            host.Execute("focus ll_Dynamic_Monitoring");
            // Generic takes a numeric code and titles it "Code 1", while RP2002or2003Gen2 offers a
            // named list.
            Assert.Equal(title, Text(host.Execute(choose), "txt_device_var_title"));
            host.Execute("click btn_toggle_monitor_device_var");
            Wait(host, s => Shows(s, "txt_device_var", "37.50"));
            var screen = host.Screen();
            Assert.Equal("kPa", Text(screen, "txt_device_var_units"));
            // The chooser is disabled while the variable is monitored and is enabled again once
            // monitoring stops.
            Assert.EndsWith(" disabled", AppDriver.Line(screen, chooser));
            // Command 33 carries the chosen variable code as one byte, 01 or 02.
            Assert.Equal(code, LastData(host, 33));
            Assert.DoesNotContain(" disabled", AppDriver.Line(host.Execute("click btn_toggle_monitor_device_var"), chooser));
        }
    }
}
