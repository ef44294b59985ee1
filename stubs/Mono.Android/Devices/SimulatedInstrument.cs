// Stands in for a HART modem with one field instrument behind it: answers HART request frames from a plain text table.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using Android.Hardware.Usb;

namespace Android.Runtime.Simulation
{
    /// <summary>
    /// Takes request frames (preambles 0xFF, delimiter 0x02 short / 0x82 long, address 1 or 5 bytes,
    /// command, byte count, data, XOR checksum) and answers each whole, valid one addressed to it with
    /// a response frame whose data comes from the table. Table format (plain text, '#' starts a
    /// comment):
    ///   address &lt;polling address, decimal&gt;
    ///   &lt;command number, decimal&gt; &lt;response code, hex&gt; [&lt;data byte, hex&gt; ...]
    /// A command the table lacks gets its request data echoed with response code 0.
    /// </summary>
    internal sealed class SimulatedInstrument
    {
        private const int ResponsePreambles = 5;
        private const int StaleMillis = 1000;

        private static SimulatedInstrument _current;

        private readonly object _lock = new object();
        private readonly byte _pollingAddress;
        private readonly byte[] _longAddress;
        private readonly Dictionary<byte, (byte Code, byte[] Data)> _table;
        private readonly List<byte> _pending = new List<byte>();
        private readonly Queue<byte> _answer = new Queue<byte>();
        private readonly List<byte[]> _received = new List<byte[]>();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private long _lastWrite;
        private bool _attached = true;

        private SimulatedInstrument(byte pollingAddress, Dictionary<byte, (byte Code, byte[] Data)> table)
        {
            _pollingAddress = pollingAddress;
            _table = table;
            if (table.TryGetValue(0, out var zero) && zero.Data.Length >= 12)
            {
                // As HART framing builds it: manufacturer id without the master and burst bits,
                // device type, then the 3-byte device id.
                _longAddress = new byte[] { (byte)(zero.Data[1] & 0x3F), zero.Data[2], zero.Data[9], zero.Data[10], zero.Data[11] };
            }
        }

        public static SimulatedInstrument Current
        {
            get { return Volatile.Read(ref _current); }
        }

        public static SimulatedInstrument Load(string tablePath)
        {
            var instrument = Parse(File.ReadAllLines(tablePath), tablePath);
            Volatile.Write(ref _current, instrument);
            return instrument;
        }

        /// <summary>
        /// The USB modem is plugged in (true after Load).
        /// </summary>
        public bool Attached
        {
            // Read without _lock: UsbManager asks this under its own lock, while a reader holding
            // _lock may be asking UsbManager (through stillWanted).
            get { return Volatile.Read(ref _attached); }
        }

        /// <summary>
        /// Unplugs the USB modem: it leaves UsbManager's device list, its open port's I/O fails with
        /// Java.IO.IOException, and UsbManager.ActionUsbDeviceDetached is broadcast with
        /// UsbManager.ExtraDevice.
        /// </summary>
        public void Detach()
        {
            lock (_lock)
            {
                if (!_attached)
                    return;
                _attached = false;
            }
            UsbManager.Instance.Unplug();
        }

        /// <summary>
        /// Plugs the USB modem back in (a new device id) and broadcasts UsbManager.ActionUsbDeviceAttached.
        /// </summary>
        public void Attach()
        {
            lock (_lock)
            {
                if (_attached)
                    return;
                _attached = true;
            }
            UsbManager.Instance.Plug();
        }

        /// <summary>
        /// Every whole request frame received, preambles included, in order (also the ones not
        /// answered: other addresses, bad checksum).
        /// </summary>
        public IReadOnlyList<byte[]> ReceivedFrames
        {
            get
            {
                lock (_lock)
                {
                    var copy = new List<byte[]>(_received.Count);
                    foreach (var frame in _received)
                        copy.Add((byte[])frame.Clone());
                    return copy;
                }
            }
        }

        public void Write(byte[] data, int offset, int count)
        {
            lock (_lock)
            {
                long now = _clock.ElapsedMilliseconds;
                // A partial frame left alone this long is dropped, as a receiver's gap timeout does.
                if (_pending.Count > 0 && now - _lastWrite > StaleMillis)
                    _pending.Clear();
                _lastWrite = now;
                for (int i = 0; i < count; i++)
                    _pending.Add(data[offset + i]);
                while (TakeFrame())
                {
                }
                if (_answer.Count > 0)
                    Monitor.PulseAll(_lock);
            }
        }

        public int Read(byte[] buffer, int offset, int count, int timeoutMs)
        {
            return Read(buffer, offset, count, timeoutMs, null);
        }

        /// <summary>
        /// As Read, but gives up (0) as soon as stillWanted says no; it is asked under the lock
        /// before any byte is taken, so a link that lost the modem takes nothing.
        /// </summary>
        internal int Read(byte[] buffer, int offset, int count, int timeoutMs, Func<bool> stillWanted)
        {
            if (count <= 0)
                return 0;
            lock (_lock)
            {
                long deadline = _clock.ElapsedMilliseconds + Math.Max(0, timeoutMs);
                while (true)
                {
                    if (stillWanted != null && !stillWanted())
                        return 0;
                    if (_answer.Count > 0)
                        break;
                    long left = deadline - _clock.ElapsedMilliseconds;
                    if (left <= 0)
                        return 0;
                    Monitor.Wait(_lock, (int)left);
                }
                int n = 0;
                while (n < count && _answer.Count > 0)
                    buffer[offset + n++] = _answer.Dequeue();
                return n;
            }
        }

        /// <summary>
        /// Drops unsent answer bytes and partial request bytes: a new host link starts clean.
        /// </summary>
        internal void ClearBuffers()
        {
            lock (_lock)
            {
                _pending.Clear();
                _answer.Clear();
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>
        /// Takes one frame off the front of the pending bytes. False when more bytes are needed.
        /// </summary>
        private bool TakeFrame()
        {
            int skip = 0;
            while (skip < _pending.Count && _pending[skip] != 0xFF)
                skip++;
            _pending.RemoveRange(0, skip);

            int preambles = 0;
            while (preambles < _pending.Count && _pending[preambles] == 0xFF)
                preambles++;
            if (preambles == _pending.Count)
                return false;

            byte delimiter = _pending[preambles];
            if (preambles < 2 || (delimiter != 0x02 && delimiter != 0x82))
            {
                _pending.RemoveRange(0, preambles + 1);
                return true;
            }

            int addressLength = delimiter == 0x82 ? 5 : 1;
            int header = preambles + 1 + addressLength + 2;
            if (_pending.Count < header)
                return false;
            int byteCount = _pending[header - 1];
            int total = header + byteCount + 1;
            if (_pending.Count < total)
                return false;

            byte[] frame = _pending.GetRange(0, total).ToArray();
            _pending.RemoveRange(0, total);
            _received.Add(frame);

            byte checksum = 0;
            for (int i = preambles; i < total - 1; i++)
                checksum ^= frame[i];
            if (checksum != frame[total - 1])
                return true;

            byte[] address = new byte[addressLength];
            Array.Copy(frame, preambles + 1, address, 0, addressLength);
            if (!IsForMe(address))
                return true;

            byte command = frame[preambles + 1 + addressLength];
            byte[] requestData = new byte[byteCount];
            Array.Copy(frame, header, requestData, 0, byteCount);
            Answer(delimiter, address, command, requestData);
            return true;
        }

        private bool IsForMe(byte[] address)
        {
            if (address.Length == 1)
                return (address[0] & 0x3F) == _pollingAddress;

            bool broadcast = (address[0] & 0x3F) == 0 && address[1] == 0 && address[2] == 0 && address[3] == 0 && address[4] == 0;
            if (broadcast)
                return true;
            if (_longAddress == null)
                return false;
            if ((address[0] & 0x3F) != _longAddress[0])
                return false;
            for (int i = 1; i < 5; i++)
            {
                if (address[i] != _longAddress[i])
                    return false;
            }
            return true;
        }

        private void Answer(byte requestDelimiter, byte[] address, byte command, byte[] requestData)
        {
            byte code = 0;
            byte[] data = requestData;
            if (_table.TryGetValue(command, out var entry))
            {
                code = entry.Code;
                data = entry.Data;
            }
            // The echo of a long write request could exceed one frame; it is cut to fit.
            int dataLength = Math.Min(data.Length, 253);

            var response = new List<byte>();
            for (int i = 0; i < ResponsePreambles; i++)
                response.Add(0xFF);
            int start = response.Count;
            response.Add(requestDelimiter == 0x82 ? (byte)0x86 : (byte)0x06);
            response.AddRange(address);
            response.Add(command);
            response.Add((byte)(2 + dataLength));
            response.Add(code);
            response.Add(0x00);
            for (int i = 0; i < dataLength; i++)
                response.Add(data[i]);
            byte checksum = 0;
            for (int i = start; i < response.Count; i++)
                checksum ^= response[i];
            response.Add(checksum);

            foreach (byte b in response)
                _answer.Enqueue(b);
        }

        private static SimulatedInstrument Parse(string[] lines, string source)
        {
            byte pollingAddress = 0;
            var table = new Dictionary<byte, (byte Code, byte[] Data)>();
            for (int n = 0; n < lines.Length; n++)
            {
                string line = lines[n];
                int hash = line.IndexOf('#');
                if (hash >= 0)
                    line = line.Substring(0, hash);
                string[] tokens = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Length == 0)
                    continue;
                string where = source + ":" + (n + 1) + ": ";

                if (tokens[0].Equals("address", StringComparison.OrdinalIgnoreCase))
                {
                    if (tokens.Length != 2 || !byte.TryParse(tokens[1], NumberStyles.None, CultureInfo.InvariantCulture, out pollingAddress) || pollingAddress > 63)
                        throw new FormatException(where + "expected 'address <0-63>'");
                    continue;
                }

                if (tokens.Length < 2 || !byte.TryParse(tokens[0], NumberStyles.None, CultureInfo.InvariantCulture, out byte command))
                    throw new FormatException(where + "expected '<command> <response code hex> <data hex...>'");
                if (!byte.TryParse(tokens[1], NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out byte code))
                    throw new FormatException(where + "bad response code '" + tokens[1] + "'");
                var data = new byte[tokens.Length - 2];
                for (int i = 2; i < tokens.Length; i++)
                {
                    if (tokens[i].Length > 2 || !byte.TryParse(tokens[i], NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out data[i - 2]))
                        throw new FormatException(where + "bad data byte '" + tokens[i] + "'");
                }
                if (data.Length > 253)
                    throw new FormatException(where + "more than 253 data bytes");
                if (table.ContainsKey(command))
                    throw new FormatException(where + "command " + command + " given twice");
                table.Add(command, (code, data));
            }
            return new SimulatedInstrument(pollingAddress, table);
        }
    }
}
