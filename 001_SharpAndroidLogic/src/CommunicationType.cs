/*
 * Byte codes for the link type: USB, Bluetooth, none or unknown.
 */
namespace SharpAndroidLogic
{
    public enum CommunicationType : byte
    {
        USB = 0x00,
        Bluetooth = 0x01,
        None = 0xFE,
        Unknown = 0xFF,
    }
}
