/*
 * Checks the device-specific pages of ConfigureHART by typing into them and comparing the exact
 * request bytes the simulated instrument receives, each as "command data" joined by " | ". Each
 * test opens the page through AppDriver.AtPage with table lines that set the instrument's reply
 * for the command under test, then reads the reply's values back from the screen. Number fields
 * take a comma or a point as the decimal mark and are sent as 4-byte IEEE 754 floats, e.g. typed
 * "1,5" is sent as 3F C0 00 00 and "100" as 42 C8 00 00. Invalid input must produce no frame and a
 * "lblRequired" error under the field. Point editors repeat their view ids in each row, so they
 * are filled on the UI thread through TypeInRow.
 */
using System;
using System.Linq;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Host;
using Xunit;

namespace RalnoNex.Tests
{
    /// <summary>Jobs 38–49: the device-specific pages of ConfigureHART, and disconnecting.</summary>
    public class DevicePagesJobsTests
    {
        // Runs the touches, then waits for the instrument to have received count more frames.
        static string Do(HostSession host, int count, params string[] touches)
        {
            // Frames already received are left out, so only the ones caused by these touches are
            // returned.
            int from = host.ReceivedFrames.Count;
            foreach (var touch in touches)
                host.Execute(touch);
            // The wait times out after 3 s without failing; too few frames then show up as a
            // shorter string in the test's equality check. A count of 0 returns at once.
            host.WaitFor(s => host.ReceivedFrames.Count >= from + count, 3000);
            host.Settle();
            return string.Join(" | ", host.ReceivedFrames.Skip(from)
                .Select(f => (AppDriver.CommandOf(f) + " " + BitConverter.ToString(AppDriver.DataOf(f)).Replace('-', ' ')).Trim()));
        }

        // The line of the last id, found after the lines holding each earlier mark in turn.
        static string After(string screen, params string[] marks)
        {
            var lines = screen.Split('\n');
            int i = 0;
            foreach (var mark in marks.Take(marks.Length - 1))
                while (i < lines.Length && !lines[i++].Contains(mark)) { }
            return lines.Skip(i).FirstOrDefault(l => l.TrimStart().StartsWith(marks.Last() + " ")) ?? "";
        }

        // Types into a field of the row-th point editor under the given list (the ids repeat per row).
        static void TypeInRow(HostSession host, string list, int row, string field, string text)
        {
            // The view tree is walked and typed into on the UI thread, and the test waits for it
            // to finish before continuing.
            AppRuntime.RunOnUiThreadAndWait(() =>
            {
                var editor = ((ViewGroup)host.CurrentActivity.FindViewById(AppRuntime.IdOf("Id", list))).GetChildAt(row);
                // The field id names a container; the first EditText inside it receives the text.
                editor.Walk().First(v => v.Id == AppRuntime.IdOf("Id", field)).Walk().OfType<EditText>().First().TouchType(text);
            });
        }

        [Fact]
        public void Job38_RP2000TrimsLowWith131AndHighWith130()
        {
            using var host = AppDriver.AtPage(AppDriver.RP2000, "ll_Adjust_Pressure");
            // "1.5x" is not a number: no frame is sent and an error shows under the field.
            Assert.Equal("", Do(host, 0, "type ndtTrimInferior 1.5x", "click btnTrimInferior"));
            Assert.Contains("\"Invalid number\"", After(host.Screen(), "ndtTrimInferior", "lblRequired"));

            var sent = Do(host, 2, "type ndtTrimInferior 1,5", "click btnTrimInferior", "type ndtTrimSuperior 100", "click btnTrimSuperior");
            // Command 131 carries 1.5 from "1,5" and 130 carries 100, in the order the buttons
            // were pressed.
            Assert.Equal("131 01 3F C0 00 00 | 130 01 42 C8 00 00", sent);
            var screen = host.Screen();
            Assert.Contains("toast: Command sent", host.Output);
            Assert.EndsWith("invisible", After(screen, "ndtTrimInferior", "lblRequired"));
            Assert.Matches("txtLastUpdateTrimPressure TextView \"\\d\\d:\\d\\d:\\d\\d  ", AppDriver.Line(screen, "txtLastUpdateTrimPressure"));
            Assert.Contains("\"\"", AppDriver.Line(screen, "txtWarningsTrimPressure"));
        }

        [Fact]
        public void Job38_Gen2ReadsTrimPointsWith80AndTrimsWith82()
        {
            // The read reply holds 1.5 and 100, which the page shows with three decimals.
            using var host = AppDriver.AtPage(AppDriver.RP2002or2003Gen2, "ll_Adjust_Pressure", "80 00 00 0C 3F C0 00 00 42 C8 00 00");
            Assert.Equal("80 00", Do(host, 1, "click btnRefreshPressureTrimPoints"));
            var screen = host.Screen();
            Assert.Contains("\"1.500\"", After(screen, "ndtTrimInferior", "edtText"));
            Assert.Contains("\"100.000\"", After(screen, "ndtTrimSuperior", "edtText"));
            Assert.Contains("kPa", AppDriver.Line(screen, "spnTrimInferior"));
            Assert.Contains("kPa", AppDriver.Line(screen, "spnTrimSuperior"));

            // The trims send back the values read, with a point number 01 for low and 02 for high.
            Assert.Equal("82 00 01 0C 3F C0 00 00 | 82 00 02 0C 42 C8 00 00", Do(host, 2, "click btnTrimInferior", "click btnTrimSuperior"));
        }

        [Fact]
        public void Job39_MSTSensorSetupReadsWith146AndWritesRangeWith35Then186()
        {
            // The table's command 146 reply is read into the sensor fields shown below, including
            // the offset float 3F 00 00 00 shown as 0.50.
            using var host = AppDriver.AtPage(AppDriver.MST, "ll_Setup_MST_Sensor", "146 00 0C FF 01 F0 3F 00 00 00");
            Assert.Equal("146", Do(host, 1, "click btnRefreshSensorType"));
            var screen = host.Screen();
            Assert.Contains("\"Pt 1000\"", AppDriver.Line(screen, "txtSensorType"));
            Assert.Contains("\"3 wires\"", AppDriver.Line(screen, "txtSensorWiring"));
            Assert.Contains("\"0.50\"", AppDriver.Line(screen, "txtSensorOffset"));
            Assert.Contains("\"°C\"", AppDriver.Line(screen, "txtSensorOffsetUnits"));

            // Type J (code 2) has no wiring row: the write carries no wiring (F0).
            host.Execute("click btnModifySensorType");
            // Spinner position 13 is the type J entry; without an offset, no frame is sent.
            Assert.Equal("", Do(host, 0, "select spnSensorType 13", "click btnSendSensorType"));
            Assert.Contains("\"Invalid value\"", After(host.Screen(), "ndtSensorOffset", "lblRequired"));
            Assert.EndsWith("invisible", AppDriver.Line(host.Screen(), "lylModifySensorWiring"));
            // 186 carries sensor code 02 for type J, F0 in the wiring place and the offset 0.5
            // typed as "0,5".
            Assert.Equal("35 20 44 96 00 00 C3 52 00 00 | 186 02 FF F0 F0 3F 00 00 00 00 00 00 00",
                Do(host, 2, "type ndtSensorOffset 0,5", "click btnSendSensorType"));

            // Pt 100 (code 10) shows the wiring row: the write carries the wiring chosen (4 wires).
            Assert.EndsWith(" invisible", AppDriver.Line(host.Screen(), "lyrModifySensorType"));
            host.Execute("click btnModifySensorType");
            // Position 0 is Pt 100 with code 0A; wiring position 2 is sent as 02 and shown as "4
            // wires".
            Assert.Equal("35 20 44 54 80 00 C3 48 00 00 | 186 0A FF 02 F0 3F 00 00 00 00 00 00 00",
                Do(host, 2, "select spnSensorType 0", "select spnSensorWiring 2", "click btnSendSensorType"));
            // Waits for the values to be read back after the write, shown as "Pt 100" and "4
            // wires".
            Assert.True(host.WaitFor(s => AppDriver.Line(s, "txtSensorType").Contains("\"Pt 100\"") && AppDriver.Line(s, "txtSensorWiring").Contains("\"4 wires\""), 3000), host.Screen());
        }

        [Fact]
        public void Job40_LinearizationModeAndPointsReadWith138AndWrittenWith139()
        {
            // The reply data 01 03 is shown as mode On with 3 points.
            using var host = AppDriver.AtPage(AppDriver.RP2002or2003Gen2, "ll_Linearization_SPT", "138 00 01 03");
            Assert.Equal("138", Do(host, 1, "click btnRefreshLinearizationOpts"));
            var screen = host.Screen();
            Assert.Contains("\"On\"", AppDriver.Line(screen, "txtLinearizationMode"));
            Assert.Contains("\"3\"", AppDriver.Line(screen, "txtLinearizationNumberPoints"));

            // Mode position 0 sends 00 (Off); point-count position 3 sends 05, which the page then
            // shows as 5.
            Assert.Equal("139 00 05", Do(host, 1, "click btnModifyLinearizationOpts", "select spnLinearizationMode 0",
                "select spnLinearizationNumberPoints 3", "click btnSendLinearizationOpts"));
            screen = host.Screen();
            Assert.Contains("\"Off\"", AppDriver.Line(screen, "txtLinearizationMode"));
            Assert.Contains("\"5\"", AppDriver.Line(screen, "txtLinearizationNumberPoints"));
            Assert.EndsWith(" invisible", AppDriver.Line(screen, "lyrModifyLinearizationOpts"));
        }

        [Fact]
        public void Job41_LinearizationPointsReadWith140AndOneWrite141PerFilledRow()
        {
            // The reply holds point index 02 with X 2.0 (40 00 00 00) and Y 20.0 (41 A0 00 00),
            // shown under "Point 3" because points are counted from 1.
            using var host = AppDriver.AtPage(AppDriver.RP2002or2003Gen2, "ll_Linearization_SPT", "140 00 02 40 00 00 00 41 A0 00 00");
            Assert.Equal("140", Do(host, 1, "click btnRefreshLinearizationPoints"));
            var screen = host.Screen();
            Assert.Contains("\"2.0000\"", After(screen, "lylPointDisplayer", "\"Point 3\"", "txtXPoint"));
            Assert.Contains("\"20.0000\"", After(screen, "lylPointDisplayer", "\"Point 3\"", "txtYPoint"));

            host.Execute("click btnModifyLinearizationPoints");
            TypeInRow(host, "lylPointEditor", 0, "ndtXPoint", "1");
            TypeInRow(host, "lylPointEditor", 0, "ndtYPoint", "10");
            // "2a" makes row 1 invalid; row 2 stays empty; only rows 0 and 3 are complete and
            // valid.
            TypeInRow(host, "lylPointEditor", 1, "ndtXPoint", "2a");
            TypeInRow(host, "lylPointEditor", 1, "ndtYPoint", "20");
            TypeInRow(host, "lylPointEditor", 3, "ndtXPoint", "4");
            TypeInRow(host, "lylPointEditor", 3, "ndtYPoint", "40,5");
            // One 141 per valid row: index 00 with 1 and 10, index 03 with 4 and 40.5 from "40,5";
            // the invalid and empty rows send nothing.
            Assert.Equal("141 00 3F 80 00 00 41 20 00 00 | 141 03 40 80 00 00 42 22 00 00", Do(host, 2, "click btnSendLinearizationPoints"));
            // The panel closes on send; opened again, it shows the row that was not sent with its error.
            Assert.EndsWith(" invisible", AppDriver.Line(host.Screen(), "lyrModifyLinearizationPoints"));
            screen = host.Execute("click btnModifyLinearizationPoints");
            Assert.Contains("\"Invalid value\"", After(screen, "lylPointEditor", "\"Point 2\"", "ndtXPoint", "lblRequired"));
            Assert.EndsWith("invisible", After(screen, "lylPointEditor", "\"Point 2\"", "ndtYPoint", "lblRequired"));
            // The row that was sent also updates the shown Point 4.
            Assert.Contains("\"4.0000\"", After(screen, "lylPointDisplayer", "\"Point 4\"", "txtXPoint"));
        }

        [Fact]
        public void Job42_TransferTableSizeReadWith145AndWrittenWith146()
        {
            using var host = AppDriver.AtPage(AppDriver.RP2002or2003Gen2, "ll_Transfer_Table_SPT", "145 00 05");
            Assert.Equal("145", Do(host, 1, "click btn_refresh_table_options"));
            Assert.Contains("\"5\"", AppDriver.Line(host.Screen(), "txt_table_number_points"));

            // Spinner position 19 is sent as 15 hex, which is 21, the count the page then shows.
            Assert.Equal("146 15", Do(host, 1, "click btn_modify_table_options", "select spn_table_number_points 19", "click btn_send_table_options"));
            Assert.Contains("\"21\"", AppDriver.Line(host.Screen(), "txt_table_number_points"));
        }

        [Fact]
        public void Job43_TransferTablePointsReadWith147AndOneWrite148PerFilledRow()
        {
            // The reply's point index 14 hex is 20, shown as "Point 21", with X 100.
            using var host = AppDriver.AtPage(AppDriver.RP2002or2003Gen2, "ll_Transfer_Table_SPT", "147 00 14 42 C8 00 00 41 20 00 00");
            Assert.Equal("147", Do(host, 1, "click btn_refresh_table_points"));
            Assert.Contains("\"100.0000\"", After(host.Screen(), "lyl_point_displayer", "\"Point 21\"", "txtXPoint"));

            host.Execute("click btn_modify_table_points");
            TypeInRow(host, "lyl_point_editor", 0, "ndtXPoint", "0");
            TypeInRow(host, "lyl_point_editor", 0, "ndtYPoint", "0");
            TypeInRow(host, "lyl_point_editor", 1, "ndtXPoint", "50");
            TypeInRow(host, "lyl_point_editor", 20, "ndtXPoint", "100");
            TypeInRow(host, "lyl_point_editor", 20, "ndtYPoint", "20");
            // Row 0 sends index 00 with two zero floats; row 1 has only X and sends nothing; row
            // 20 sends index 14 with 100 and 20.
            Assert.Equal("148 00 00 00 00 00 00 00 00 00 | 148 14 42 C8 00 00 41 A0 00 00", Do(host, 2, "click btn_send_table_points"));
        }

        [Fact]
        public void Job44_UserUnitsReadWith129AndWrittenWith130()
        {
            // The reply's floats 100 and 0 are shown as the upper and lower values, in kPa.
            using var host = AppDriver.AtPage(AppDriver.RP2002or2003Gen2, "ll_User_Units_SPT", "129 00 0C 42 C8 00 00 00 00 00 00");
            Assert.Equal("129", Do(host, 1, "click btn_refresh_user_units_opts"));
            var screen = host.Screen();
            Assert.Contains("\"100.0000\"", AppDriver.Line(screen, "txt_user_units_sup_value"));
            Assert.Contains("\"0.0000\"", AppDriver.Line(screen, "txt_user_units_inf_value"));
            Assert.Contains("\"kPa\"", AppDriver.Line(screen, "txt_units_user_units_sup_value"));

            Assert.Equal("", Do(host, 0, "click btn_modify_user_units_opts", "type ndt_user_units_sup_value x", "click btn_send_user_units_opts"));
            Assert.Contains("\"Invalid upper value\"", After(host.Screen(), "ndt_user_units_sup_value", "lblRequired"));
            // With a valid upper value, the lower one is checked next and rejected, still with no
            // frame.
            Assert.Equal("", Do(host, 0, "type ndt_user_units_sup_value 200", "click btn_send_user_units_opts"));
            Assert.Contains("\"Invalid lower value\"", After(host.Screen(), "ndt_user_units_inf_value", "lblRequired"));

            // The second byte may be any code; after it come 200 (43 48 00 00) and -2 (C0 00 00
            // 00).
            Assert.Matches("^130 [0-9A-F]{2} 43 48 00 00 C0 00 00 00$", Do(host, 1, "type ndt_user_units_inf_value -2", "click btn_send_user_units_opts"));
            screen = host.Screen();
            Assert.Contains("\"200.0000\"", AppDriver.Line(screen, "txt_user_units_sup_value"));
            Assert.Contains("\"-2.0000\"", AppDriver.Line(screen, "txt_user_units_inf_value"));
        }
            /// <summary>
            /// Starting the monitor sends 33 with variable 3; the table reply is shown as 10.000 L.
            /// </summary>
            [Fact]
        public void Job45_TotalizedValueMonitorPollsCommand33ForVariable3WhileOnTheTab()
        {
            using var host = AppDriver.AtPage(AppDriver.RP2001Gen2, "ll_Totalization_SPT", "33 00 03 29 41 20 00 00");
            Assert.Equal("33 03", Do(host, 1, "click frag_totalizationSPT_toggleTotalizationMonitor_btn"));
            Assert.True(host.WaitFor(s => AppDriver.Line(s, "frag_totalizationSPT_totalizedValue_txt").Contains("\"10.000\"")
                && AppDriver.Line(s, "frag_totalizationSPT_totalizedValueUnits_txt").Contains("\"L\""), 3000), host.Screen());

            // Leaving the tab stops the polling; coming back starts it again at once.
            host.Execute("focus ll_User_Units_SPT");
            Assert.Contains("+ STOP MONITORING +", host.Output);
            // StartsWith, because polling keeps sending 33 while the tab is open and more frames
            // may arrive before Do returns.
            Assert.StartsWith("33 03", Do(host, 1, "focus ll_Totalization_SPT"));
            Assert.Contains("+ START MONITORING +", host.Output);
            // Stops the monitor.
            host.Execute("click frag_totalizationSPT_toggleTotalizationMonitor_btn");
        }

        [Fact]
        public void Job46_TotalizationSwitchedOnWith144()
        {
            using var host = AppDriver.AtPage(AppDriver.RP2001Gen2, "ll_Totalization_SPT");
            // Mode position 1 sends 01 and the page then shows "On".
            Assert.Equal("144 01", Do(host, 1, "select frag_totalizationSPT_totalizationMode_spn 1", "click frag_totalizationSPT_sendTotalizationMode_btn"));
            var screen = host.Screen();
            Assert.Contains("\"On\"", AppDriver.Line(screen, "frag_totalizationSPT_totalizationMode_txt"));
            Assert.Contains("\"\"", AppDriver.Line(screen, "frag_totalizationSPT_warningsTotalizationMode_txt"));
            Assert.Matches("\"\\d\\d:\\d\\d:\\d\\d  ", AppDriver.Line(screen, "frag_totalizationSPT_lastUpdateTotalizationMode_txt"));
        }

        [Fact]
        public void Job47_TotalizerResetWith149ShowsTheDevicesRefusal()
        {
            // The line gives command 149 a non-zero response code with no data; the page shows it
            // as the device's refusal text.
            using var host = AppDriver.AtPage(AppDriver.RP2001Gen2, "ll_Totalization_SPT", "149 10");
            Assert.Equal("149", Do(host, 1, "click frag_totalizationSPT_resetTotalization_btn"));
            Assert.Contains("\"Error: Turn totalization off first - command cancelled\"",
                AppDriver.Line(host.Screen(), "frag_totalizationSPT_warningsTotalizationMode_txt"));
        }

        [Fact]
        public void Job48_TotalizationConfigurationReadWith142AndWrittenWith143()
        {
            // The reply data holds 10.0 max flow, 1.0 increment and an overflow count of 2, as
            // shown below.
            using var host = AppDriver.AtPage(AppDriver.RP2001Gen2, "ll_Totalization_SPT", "142 00 01 29 41 20 00 00 3F 80 00 00 01 02");
            Assert.Equal("142", Do(host, 1, "click frag_totalizationSPT_refreshTotalizationOpts_btn"));
            var screen = host.Screen();
            Assert.Contains("\"10.0000\"", AppDriver.Line(screen, "frag_totalizationSPT_maxFlow_txt"));
            Assert.Contains("\"L/s\"", AppDriver.Line(screen, "frag_totalizationSPT_unitsMaxFlow_txt"));
            Assert.Contains("\"1.0000\"", AppDriver.Line(screen, "frag_totalizationSPT_increment_txt"));
            Assert.Contains("\"2\"", AppDriver.Line(screen, "frag_totalizationSPT_overflowCount_txt"));

            // An invalid max flow sends nothing and shows the field's error.
            Assert.Equal("", Do(host, 0, "click frag_totalizationSPT_modifyTotalizationOpts_btn", "type frag_totalizationSPT_modifyMaxFlow_ndt x",
                "click frag_totalizationSPT_sendNewTotalizationOpts_btn"));
            Assert.Contains("\"Empty or invalid value\"", After(host.Screen(), "frag_totalizationSPT_modifyMaxFlow_ndt", "lblRequired"));
            // The write carries 5 and 0.5 from "0,5"; after it, the page shows 5.0000 and units
            // g/s.
            Assert.Equal("143 3C 40 A0 00 00 3F 00 00 00 00", Do(host, 1, "type frag_totalizationSPT_modifyMaxFlow_ndt 5",
                "type frag_totalizationSPT_modifyFlowIncrement_ndt 0,5", "click frag_totalizationSPT_sendNewTotalizationOpts_btn"));
            screen = host.Screen();
            Assert.Contains("\"5.0000\"", AppDriver.Line(screen, "frag_totalizationSPT_maxFlow_txt"));
            Assert.Contains("\"g/s\"", AppDriver.Line(screen, "frag_totalizationSPT_unitsMaxFlow_txt"));
        }

        [Fact]
        public void Job49_BackFromSetupHartDisconnectsAndReturnsToTheUsbScreen()
        {
            using var host = AppDriver.AtSetupHart(AppDriver.Table(AppDriver.RP2000));
            // Back from SetupHART closes the link; the state change is printed with the command's
            // output.
            var printed = host.Execute("back");
            Assert.Contains("setState() STATE_CONNECTED -> STATE_NONE", printed);
            Assert.StartsWith("== SetupUsbConnection", host.Screen());
        }

        [Theory]
        [InlineData("detach")]
        [InlineData("lost link")]
        public void Job49_DetachOrLostLinkInConfigureHartDisconnectsAndReturnsToSetupConnection(string how)
        {
            using var host = AppDriver.AtConfigureHart(AppDriver.Table(AppDriver.RP2000));
            // Only output printed after this point is checked, so text from the connect steps
            // cannot match.
            int mark = host.Output.Length;
            if (how == "detach")
                host.Execute("detach");
            else // what the USB service's reading thread reports when the link drops
                ((SharpApplication)host.Application).mCommunicationManager.ConnectionLost();
            Assert.True(host.WaitFor(s => s.StartsWith("== SetupConnection"), 5000), host.Screen());
            var printed = host.Output.Substring(mark);
            Assert.Contains("toast: Connection to the device lost", printed);
            Assert.Contains("setState() STATE_CONNECTED -> STATE_NONE", printed);
        }
    }
}
