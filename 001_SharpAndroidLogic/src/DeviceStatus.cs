/*
 * Byte flags for device status. Each non-zero member is one distinct bit from 0x01 to 0x80, so any
 * combination can be represented.
 */
using System;
namespace SharpAndroidLogic
{
    [Flags]
    public enum DeviceStatus : byte
    {
        DeviceMalfunction = 0x80,
        ConfigurationChanged = 0x40,
        ColdStart = 0x20,
        MoreStatusAvailable = 0x10,
        LoopCurrentFixed = 0x08,
        LoopCurrentSaturated = 0x04,
        NonPrimVarOutofLimits = 0x02,
        PrimVarOutOfLimits = 0x01,
        Normal = 0x00
    }
}
