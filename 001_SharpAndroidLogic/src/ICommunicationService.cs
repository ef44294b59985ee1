/*
 * Contract for a byte-oriented connection: callers connect and write byte arrays, and learn of
 * outcomes, state changes and traffic through events.
 */
using System;

namespace SharpAndroidLogic
{
    public interface ICommunicationService
    {
        string ModemIdentification { get; }

        ConnectionState State { get; }

        event Action ConnectionFailed;

        event Action ConnectionLost;

        event Action ConnectionSuccess;

        event Action<byte[]> DataSent;

        event Action<byte[]> DataReceived;

        event Action<ConnectionState> SetState;

        void Connect(object connectionObject);

        void Clear();

        void PrepareToWrite();

        /// <summary>
        /// The @ prefix allows the keyword out to be used as a parameter name.
        /// </summary>
        void Write(byte[] @out);

        void FinishWrite();
    }
}
