// Stands in for the host side of a modem link (USB serial port or Bluetooth socket) to the simulated instrument.
using System.Threading;

namespace Android.Runtime.Simulation
{
    /// <summary>
    /// One host link to SimulatedInstrument.Current. The modem talks to one link at a time: opening a
    /// link clears the modem's buffers, and an older link still open hears nothing more (its writes
    /// are dropped and its reads time out), so a reader left behind by an earlier session takes no
    /// answer bytes.
    /// </summary>
    internal sealed class ModemLink
    {
        /// <summary>
        /// The slice in which blocking readers look again at whether their link was closed.
        /// </summary>
        internal const int PollMillis = 50;

        private static readonly object _switch = new object();
        private static ModemLink _current;

        private readonly SimulatedInstrument _instrument;

        private ModemLink(SimulatedInstrument instrument)
        {
            _instrument = instrument;
        }

        private bool IsCurrent => Volatile.Read(ref _current) == this;

        /// <summary>
        /// Opens a new link to the current instrument; Java.IO.IOException when none is loaded.
        /// </summary>
        internal static ModemLink Open()
        {
            SimulatedInstrument instrument = SimulatedInstrument.Current;
            if (instrument == null)
                throw new Java.IO.IOException("no modem");
            var link = new ModemLink(instrument);
            lock (_switch)
            {
                Volatile.Write(ref _current, link);
                instrument.ClearBuffers();
            }
            return link;
        }

        internal void Write(byte[] data, int offset, int count)
        {
            if (IsCurrent)
                _instrument.Write(data, offset, count);
        }

        /// <summary>
        /// Answer bytes, 0 when none came within the timeout (at most PollMillis is waited per
        /// call) or when stillOpen turns false.
        /// </summary>
        internal int Read(byte[] buffer, int offset, int count, int timeoutMs, System.Func<bool> stillOpen)
        {
            int wait = timeoutMs <= 0 || timeoutMs > PollMillis ? PollMillis : timeoutMs;
            if (!IsCurrent)
            {
                Thread.Sleep(wait);
                return 0;
            }
            return _instrument.Read(buffer, offset, count, wait, () => IsCurrent && stillOpen());
        }
    }
}
