using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using Xunit;

namespace RalnoNex.Tests
{
    /// <summary>
    /// Takes the app, as a user would, to the screens the job tests begin at, with an instrument
    /// table made from the shipped one.
    /// </summary>
    internal static class AppDriver
    {
        /// <summary>Command 0 data of each device class (HART 5 for RP2000 and MST, HART 7 for Gen2).</summary>
        public const string Generic = "FE F9 1A 05 05 01 03 08 00 01 23 45";
        public const string RP2000 = "FE 00 02 05 05 01 03 08 00 01 23 45";
        public const string MST = "FE FB 04 05 05 01 03 08 00 01 23 45";
        public const string RP2001Gen2 = "FE 00 01 05 07 01 03 08 00 01 23 45 05 04 00 01 00 00 F0 00 F0 00";
        public const string RP2002or2003Gen2 = "FE 00 02 05 07 01 03 08 00 01 23 45 05 04 00 01 00 00 F0 00 F0 00";

        /// <summary>
        /// Writes a table: the shipped one, with the identity of the given class and each line of
        /// overrides ("command code data", or "address n") in place of the line it names.
        /// </summary>
        public static string Table(string commandZero = Generic, params string[] overrides)
        {
            var lines = File.ReadAllLines(AppStartTests.RepoFile("stubs/Host/instrument.txt"))
                .Where(l => l.Trim().Length > 0 && !l.TrimStart().StartsWith("#")).ToList();
            var replaced = new List<string>(overrides);
            foreach (var command in new[] { "0", "11", "21" })
                if (!overrides.Any(o => First(o) == command))
                    replaced.Add(command + " 00 " + commandZero);
            lines.RemoveAll(l => replaced.Any(o => First(o) == First(l)));
            lines.AddRange(replaced);
            var path = Path.Combine(Path.GetTempPath(), "ralnonex-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllLines(path, lines);
            return path;
        }

        static string First(string line) => line.Trim().Split(' ')[0];

        /// <summary>SetupConnection › USB › the modem's row: the app at SetupHART, linked.</summary>
        public static HostSession AtSetupHart(string table)
        {
            var host = new HostSession(table);
            host.StartActivity(typeof(SetupConnection));
            host.Execute("click btn_select_usb_connection");
            host.Execute("item lsvUsbDevices 0");
            Assert.True(host.WaitFor(s => s.StartsWith("== SetupHART"), 5000), host.Output);
            return host;
        }

        /// <summary>SetupHART › polling address 0 › connect: the app at ConfigureHART.</summary>
        public static HostSession AtConfigureHart(string table)
        {
            var host = AtSetupHart(table);
            host.Execute("item lsvShortAddress 0");
            host.Execute("click btnConnectHART");
            Assert.True(host.WaitFor(s => s.StartsWith("== ConfigureHART"), 10000), host.Output);
            host.Settle();
            return host;
        }

        /// <summary>ConfigureHART of the given class with the given table lines, on the tab's page.</summary>
        public static HostSession AtPage(string commandZero, string tab, params string[] overrides)
        {
            var host = AtConfigureHart(Table(commandZero, overrides));
            host.Execute("focus " + tab);
            return host;
        }

        /// <summary>The frames the instrument received, as hex, from the given one on.</summary>
        public static string[] Frames(HostSession host, int from = 0)
        {
            return host.ReceivedFrames.Skip(from).Select(f => BitConverter.ToString(f)).ToArray();
        }

        /// <summary>The command numbers the instrument received, from the given frame on.</summary>
        public static int[] Commands(HostSession host, int from = 0)
        {
            return host.ReceivedFrames.Skip(from).Select(CommandOf).ToArray();
        }

        /// <summary>A request frame's command number (after preambles, delimiter and address).</summary>
        public static int CommandOf(byte[] frame)
        {
            int i = 0;
            while (frame[i] == 0xFF)
                i++;
            return frame[i + ((frame[i] & 0x80) != 0 ? 6 : 2)];
        }

        /// <summary>A request frame's data bytes.</summary>
        public static byte[] DataOf(byte[] frame)
        {
            int i = 0;
            while (frame[i] == 0xFF)
                i++;
            i += (frame[i] & 0x80) != 0 ? 6 : 2;
            return frame.Skip(i + 2).Take(frame[i + 1]).ToArray();
        }

        /// <summary>The line the screen shows for a view id (its type, text and visibility).</summary>
        public static string Line(string screen, string id)
        {
            return screen.Split('\n').FirstOrDefault(l => l.TrimStart().StartsWith(id + " ")) ?? "";
        }
    }
}
