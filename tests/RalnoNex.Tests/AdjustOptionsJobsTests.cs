/*
 * Drives the ConfigureHART pages through a HostSession that AppDriver.AtPage opens for a device
 * class and page. Each test touches views with text commands ("click", "type", "select"), then
 * checks the screen dump and the HART frames the simulated instrument received. Touch notes the
 * received-frame count before the touches, and only frames after that count are compared, written
 * as "command:data" with hex bytes. Frames sent while the page opened are therefore left out. Any
 * strings after the page name start with a command number and shape the instrument's answer to
 * that command, as "35 09" turns the range write into an error.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using Xunit;

namespace RalnoNex.Tests
{
    /// <summary>
    /// Jobs 23–37: the Adjust Range, Adjust Current, Options and Display SPT pages of ConfigureHART,
    /// touched as a user touches them, for the device class that offers each.
    /// </summary>
    public class AdjustOptionsJobsTests
    {
        /// <summary>
        /// This suffix ends every error warning these tests expect, as in "Error: Wrong loop
        /// current mode - command cancelled".
        /// </summary>
        const string Cancelled = " - command cancelled";

        // Touches in order; returns the frame count before them.
        static int Touch(HostSession host, params string[] commands)
        {
            // The count is read before the touches, so Sent(host, from) lists only the frames they
            // caused.
            int from = host.ReceivedFrames.Count;
            foreach (var c in commands)
                host.Execute(c);
            return from;
        }

        // "command:data" for each frame the instrument received from the given one on.
        static string[] Sent(HostSession host, int from)
        {
            // A frame with no data gives "15:"; BitConverter joins bytes with dashes, so bytes 01
            // and 00 read "01-00".
            return host.ReceivedFrames.Skip(from)
                .Select(f => AppDriver.CommandOf(f) + ":" + BitConverter.ToString(AppDriver.DataOf(f))).ToArray();
        }

        // Waits until the view with that id shows the text.
        static void Shows(HostSession host, string id, string text)
        {
            // Matches the quoted text on that view's line of the dump, so an empty text expects
            // the view to show ""; gives up after 8000 ms with the whole screen in the message.
            Assert.True(host.WaitFor(s => AppDriver.Line(s, id).Contains("\"" + text + "\""), 8000),
                id + " never showed \"" + text + "\":\n" + host.Screen());
        }

        // Waits until the view with that id shows a last-update time.
        static void Updated(HostSession host, string id)
        {
            // The pattern wants three two-digit groups joined by colons, two spaces, then three
            // joined by slashes, all inside quotes.
            Assert.True(host.WaitFor(s => Regex.IsMatch(AppDriver.Line(s, id), "\"\\d\\d:\\d\\d:\\d\\d  \\d\\d/\\d\\d/\\d\\d\""), 8000),
                id + " shows no last update:\n" + host.Screen());
        }

        [Fact]
        public void Job23_RangeIsReadWithLimitsAndWrittenWithTheChosenUnit()
        {
            using var host = AppDriver.AtPage(AppDriver.Generic, "ll_Adjust_Range");
            int from = Touch(host, "click BtnRefreshGenAdj");
            Shows(host, "TxtSupRange", "100.0000");
            Shows(host, "TxtLimitSupRange", "250.0000");
            Shows(host, "TxtRangeUnits", "kPa");
            Updated(host, "LastUpdateGenAdj");
            // A refresh reads command 15, then 14, each with no data.
            Assert.Equal(new[] { "15:", "14:" }, Sent(host, from));

            // The comma in 1,5 is taken as a decimal mark, so the lower range shows 1.5000.
            from = Touch(host, "click BtnModifyGenAdj", "type TxtEditSupRange 200", "type TxtEditInfRange 1,5", "click BtnSendGenAdj");
            Shows(host, "TxtSupRange", "200.0000");
            Shows(host, "TxtInfRange", "1.5000");
            // Command 35 carries the unit byte 0C, then the upper and lower values as big-endian
            // IEEE floats: 43-48-00-00 for 200 and 3F-C0-00-00 for 1.5.
            Assert.Equal(new[] { "35:0C-43-48-00-00-3F-C0-00-00" }, Sent(host, from));
        }

        [Fact]
        public void Job23_AValueThatDoesNotParseShowsItsFieldErrorAndSendsNothing()
        {
            using var host = AppDriver.AtPage(AppDriver.Generic, "ll_Adjust_Range");
            int from = Touch(host, "click BtnModifyGenAdj", "type TxtEditSupRange 200", "type TxtEditInfRange low", "click BtnSendGenAdj");
            // This check runs right after the send touch with no wait, so the field error is
            // already set when that touch returns.
            Assert.Contains("lblRequired TextView \"Invalid lower range value\"", host.Screen());
            // Settle lets any late frame arrive before checking that nothing was sent.
            host.Settle();
            Assert.Empty(Sent(host, from));
        }

        [Fact]
        public void Job23_ADeviceCodeShowsItsMeaningAndBlanksTheRange()
        {
            using var host = AppDriver.AtPage(AppDriver.Generic, "ll_Adjust_Range", "35 09");
            Touch(host, "click BtnRefreshGenAdj");
            Shows(host, "TxtSupRange", "100.0000");
            // 150 is below the upper value 200, yet the "35 09" answer makes the instrument report
            // the lower value too high.
            Touch(host, "click BtnModifyGenAdj", "type TxtEditSupRange 200", "type TxtEditInfRange 150", "click BtnSendGenAdj");
            Shows(host, "WarningsGenAdj", "Error: Lower range value too high" + Cancelled);
            // After the refused write, the upper range shows empty instead of the 100.0000 read
            // before it.
            Shows(host, "TxtSupRange", "");
        }

        [Fact]
        public void Job23_TheRPGen1UnitListNamesCode238AsTheCatalogueDoes()
        {
            using var host = AppDriver.AtPage(AppDriver.Generic, "ll_Adjust_Range", "8 00 E0 41 FA FA");
            Touch(host, "click BtnModifyGenAdj", "select SpnRangeUnits 14");
            // Index 14 of the unit spinner must read "[14] inH2O (4°C)" for the unit list this
            // device's command 8 answer selects.
            Shows(host, "SpnRangeUnits", "[14] inH2O (4°C)");
        }

        [Fact]
        public void Job24_DampingIsReadAndWritten()
        {
            using var host = AppDriver.AtPage(AppDriver.Generic, "ll_Adjust_Range");
            int from = Touch(host, "click BtnRefreshDamping");
            Shows(host, "TxtDamping", "0.5000");
            Touch(host, "click BtnModifyDamping", "type TxtEditDamping 2,25", "click BtnSendDamping");
            Shows(host, "TxtDamping", "2.2500");
            Updated(host, "LastUpdateDamping");
            Shows(host, "WarningsDamping", "");
            // 2,25 goes out on command 34 as 40-10-00-00, the big-endian float 2.25; the refresh
            // before it read command 15.
            Assert.Equal(new[] { "15:", "34:40-10-00-00" }, Sent(host, from));
        }

        [Fact]
        public void Job25_ZeroAndSpanWithTheAppliedValue()
        {
            using var host = AppDriver.AtPage(AppDriver.Generic, "ll_Adjust_Range", "36 09");
            // With "36 09", only Span (command 36) answers with an error, so Zero (command 37)
            // leaves its warning empty.
            int from = Touch(host, "click BtnZero");
            Updated(host, "LastUpdateRefAdj");
            Shows(host, "WarningsRefAdj", "");
            Touch(host, "click BtnSpan");
            Shows(host, "WarningsRefAdj", "Error: Applied process value too high" + Cancelled);
            Assert.Equal(new[] { "37:", "36:" }, Sent(host, from));
        }

        [Fact]
        public void Job26_SetPVZero()
        {
            using var host = AppDriver.AtPage(AppDriver.Generic, "ll_Adjust_Range");
            int from = Touch(host, "click BtnSetPVZero");
            Updated(host, "LastUpdateSetPVZero");
            Shows(host, "WarningsSetPVZero", "");
            // Set PV zero is command 43 with no data.
            Assert.Equal(new[] { "43:" }, Sent(host, from));
        }

        [Fact]
        public void Job27_LoopTestFixesReleasesAndReadsTheCurrent()
        {
            using var host = AppDriver.AtPage(AppDriver.Generic, "ll_Adjust_Curr");
            // The 12 typed into "value" goes out on command 40 as 41-40-00-00, the float 12.0.
            int from = Touch(host, "type value 12", "click btnFixCurrent");
            Shows(host, "txtCurrent", "12.0000");
            Updated(host, "txtLastUpdateFixCurrent");
            Touch(host, "click btnExitFixCurrent", "click btnRefreshCurrent");
            Shows(host, "txtCurrent", "10.0000");
            Updated(host, "txtLastUpdateCurrent");
            // Leaving loop test sends command 40 with 0.0, then the refresh reads command 2; the
            // 10.0000 shown comes from the instrument, not from the fixed 12.
            Assert.Equal(new[] { "40:41-40-00-00", "40:00-00-00-00", "2:" }, Sent(host, from));
        }

        [Fact]
        public void Job28_TrimsTheLoopCurrentAndRejectsAValueThatDoesNotParse()
        {
            using var host = AppDriver.AtPage(AppDriver.Generic, "ll_Adjust_Curr", "45 09");
            // The trailing x makes 20,5x unparsable, so the field error shows and no frame goes
            // out for it.
            int from = Touch(host, "type ndtTrimMax 20,5x", "click btnTrimMax");
            Assert.Contains("lblRequired TextView \"Invalid number\"", host.Screen());
            // The output length marks a starting point, so the toast check sees only what the
            // later touches wrote.
            var output = host.Output.Length;
            Touch(host, "type ndtTrimMax 20.01", "click btnTrimMax", "type ndtTrimMin 4", "click btnTrimMin");
            Assert.Contains("toast: Command sent", host.Output.Substring(output));
            Shows(host, "txtWarningsTrimCurrent", "Error: Wrong loop current mode" + Cancelled);
            // Only the two valid trims go out: 20.01 on command 46 as 41-A0-14-7B, and 4 on
            // command 45 as 40-80-00-00; the "45 09" answer gives the low trim its warning.
            Assert.Equal(new[] { "46:41-A0-14-7B", "45:40-80-00-00" }, Sent(host, from));
        }

        [Fact]
        public void Job29_TransferFunctionIsReadAndChanged()
        {
            using var host = AppDriver.AtPage(AppDriver.Generic, "ll_Options");
            int from = Touch(host, "click btnRefreshTransferFunction");
            Shows(host, "txtTransferFunction", "Linear (y = ax + b)");
            Touch(host, "click btnModifyTransferFunction", "select spnTransferFunction 1", "click btnSendTransferFunction");
            // Spinner index 1 goes out as 01 on command 47 and shows as the square-root function.
            Shows(host, "txtTransferFunction", "Square root (y = √x)");
            Updated(host, "txtLastUpdateTransferFunction");
            Assert.Equal(new[] { "15:", "47:01" }, Sent(host, from));
        }

        [Theory]
        [InlineData(AppDriver.Generic, "15:", "")]
        [InlineData(AppDriver.RP2000, "15:", "135:01-00")]
        [InlineData(AppDriver.RP2002or2003Gen2, "15:", "135:01")]
        [InlineData(AppDriver.MST, "147:", "187:00-03-01")]
        public void Job30_AlarmSettingIsReadAndWrittenWhereTheClassOffersIt(string zero, string read, string write)
        {
            // Every class gets the same "147 00 00 00 00" answer; only the MST reads through
            // command 147, the others through 15, and all must show High.
            using var host = AppDriver.AtPage(zero, "ll_Options", "147 00 00 00 00");
            int from = Touch(host, "click btnRefreshAlarmSetting");
            Shows(host, "txtAlarmSetting", "High");
            Updated(host, "txtLastUpdateAlarmSetting");
            // An empty write marks a class with no alarm write: its Modify button is gone and only
            // the read frame goes out.
            if (write == "")
            {
                Assert.Contains("btnModifyAlarmSetting Button \"Modify\" gone", host.Screen());
                Assert.Equal(new[] { read }, Sent(host, from));
                return;
            }
            // Index 1 goes out in each class's own layout: 135:01-00, 135:01 or 187:00-03-01.
            Touch(host, "click btnModifyAlarmSetting", "select spnAlarmSetting 1", "click btnSendAlarmSetting");
            Shows(host, "txtAlarmSetting", "Low");
            Assert.Equal(new[] { read, write }, Sent(host, from));
        }

        [Fact]
        public void Job30_TheMSTSendsNothingForLastValue()
        {
            using var host = AppDriver.AtPage(AppDriver.MST, "ll_Options");
            // On the MST, index 2 selects the last value, for which the app sends no command.
            int from = Touch(host, "click btnModifyAlarmSetting", "select spnAlarmSetting 2", "click btnSendAlarmSetting");
            host.Settle();
            Assert.Empty(Sent(host, from));
        }

        [Fact]
        public void Job31_DisplayModeOfTheRP2000IsReadAndChanged()
        {
            using var host = AppDriver.AtPage(AppDriver.RP2000, "ll_Options", "165 00 02");
            int from = Touch(host, "click btnRefreshDisplayMode");
            // The "165 00 02" answer makes the command 165 read show Current.
            Shows(host, "txtDisplayMode", "Current");
            Touch(host, "click btnModifyDisplayMode", "select spnDisplayMode 0", "click btnSendDisplayMode");
            Shows(host, "txtDisplayMode", "Primary variable");
            Updated(host, "txtLastUpdateDisplayMode");
            // Choosing index 0 writes command 134 with 00-00.
            Assert.Equal(new[] { "165:", "134:00-00" }, Sent(host, from));
        }

        [Fact]
        public void Job32_TheThreeDisplayScreensOfAGen2AreReadAndWritten()
        {
            using var host = AppDriver.AtPage(AppDriver.RP2001Gen2, "ll_Display_SPT", "133 00 05 01 02 00 03 04 05");
            int from = Touch(host, "click BtnRefreshSPTDisplayOps");
            Updated(host, "TxtDisplayOptsLastUpdate");
            var screens = host.Screen();
            // The "133" answer holds two screens, one On and one Off; each check finds that
            // screen's three lines next to each other in the dump.
            Assert.Contains("txtScreenMode TextView \"On\"\n  txtScreenVariable TextView \"Current\"\n  txtScreenPrecision TextView \"2 decimal digits\"", screens);
            Assert.Contains("txtScreenMode TextView \"Off\"\n  txtScreenVariable TextView \"Primary variable\"\n  txtScreenPrecision TextView \"3 decimal digits\"", screens);

            Touch(host, "click BtnModifyDisplayOpts", "select spnScreenMode 1", "select spnScreenVariable 4", "select spnScreenPrecision 1", "click BtnSendDisplayOpts");
            Shows(host, "txtScreenVariable", "PV %");
            // The chosen indexes 1, 4 and 1 lead the command 134 data, followed by four zero
            // bytes.
            Assert.Equal(new[] { "133:", "134:01-04-01-00-00-00-00" }, Sent(host, from));
        }

        [Theory]
        [InlineData(AppDriver.RP2000)]
        [InlineData(AppDriver.RP2002or2003Gen2)]
        public void Job33_WriteProtect(string zero)
        {
            using var host = AppDriver.AtPage(zero, "ll_Options");
            // Both classes write protect-mode index 1 as 192:01-00.
            int from = Touch(host, "select spnProtectMode 1", "click btnSendProtectMode");
            Updated(host, "txtLastUpdateProtectMode");
            Shows(host, "txtWarningsProtectMode", "");
            Assert.Equal(new[] { "192:01-00" }, Sent(host, from));
        }

        [Fact]
        public void Job34_ResponsePreamblesOfAGen2()
        {
            using var host = AppDriver.AtPage(AppDriver.RP2002or2003Gen2, "ll_Options", "59 07");
            // For this Gen2 class the display-mode row on the Options page is gone.
            Assert.Contains("lylDisplayMode LinearLayout gone", host.Screen());
            int from = Touch(host, "select spnNumPreambles 2", "click btnSendNumPreambles");
            // The "59 07" answer turns the preamble write into a write-protect warning, yet the
            // last-update time still shows.
            Shows(host, "txtWarningsNumPreambles", "Error: Device in write-protect mode" + Cancelled);
            Updated(host, "txtLastUpdateNumPreambles");
            Assert.Equal(new[] { "59:07" }, Sent(host, from));
        }

        [Theory]
        [InlineData("btnResetDevice", 42, "", "")]
        [InlineData("btnDiagnostic", 41, "41 06", "Error: Device-specific command error" + Cancelled)]
        [InlineData("btnResetConfigChangeFlag", 38, "38 06", "")]
        public void Jobs35to37_ResetSelfTestAndConfigChangedFlag(string button, int command, string table, string warning)
        {
            // An empty table passes AtPage no extra answers, so the reset runs against the default
            // instrument answers.
            using var host = AppDriver.AtPage(AppDriver.Generic, "ll_Options", table.Length > 0 ? new[] { table } : new string[0]);
            int from = Touch(host, "click " + button);
            Updated(host, "txtLastUpdateGeneralOptions");
            // Both tables end in 06, yet command 41 gets a warning while command 38 gets an empty
            // one.
            Shows(host, "txtWarningsGeneralOptions", warning);
            Assert.Equal(new[] { command + ":" }, Sent(host, from));
        }
    }
}
