/*
 * Byte flags for communication error codes; every non-zero member includes the 0x80 bit.
 */
using System;
namespace SharpAndroidLogic
{
    [Flags]
    public enum CommunicationStatus : byte
    {
        VerticalParityError=0xC0,
        OverrunError=0xA0,
        FramingError = 0x90,
        BufferOverflow = 0x82,
        LongitudinalParityError = 0x88,
        Normal = 0x00
    }
}
