// Stands in for the Android host: `dotnet run --project stubs/Host -- <instrument table>` runs the app and reads typed commands.
using System;
using System.IO;
using System.Threading;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1 || !File.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: dotnet run --project stubs/Host -- <instrument table>");
                return 2;
            }
            // The main thread runs the UI queue; this reader thread feeds it the typed lines.
            var session = new HostSession(args[0], ownUiThread: false) { Echo = Console.Out };
            var reader = new Thread(() =>
            {
                try
                {
                    session.Start();
                    Console.WriteLine("host: commands: " + HostSession.Commands);
                    string line;
                    while (!session.Quit && (line = Console.In.ReadLine()) != null)
                        session.Execute(line);
                }
                catch (Exception e)
                {
                    Console.WriteLine("host: " + e.GetType().Name + ": " + e.Message);
                }
                finally
                {
                    session.Dispose();
                }
            }) { IsBackground = true, Name = "Command reader" };
            reader.Start();
            session.RunUiLoop();
            // The app's own threads (connections, timers) do not keep the process alive after quit.
            Environment.Exit(0);
            return 0;
        }
    }
}
