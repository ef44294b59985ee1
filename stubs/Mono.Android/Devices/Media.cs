// Stands in for Android.Media.MediaDrm (Mono.Android): every scheme opens and GetPropertyByteArray returns the same fixed 32 bytes (nothing throws).
using Java.Util;

namespace Android.Media
{
    public sealed class MediaDrm : Java.Lang.Object
    {
        public const string PropertyDeviceUniqueId = "deviceUniqueId";

        private static readonly byte[] FixedUniqueId =
        {
            0x5A, 0x31, 0xC4, 0x07, 0x9E, 0x62, 0x18, 0xB3, 0x4D, 0xF0, 0x27, 0x8A, 0x63, 0x1C, 0xD5, 0x90,
            0x0B, 0x7E, 0x44, 0xA9, 0x36, 0xE2, 0x5F, 0x81, 0xC8, 0x13, 0x6D, 0xBA, 0x02, 0x95, 0x4F, 0xE7
        };

        public MediaDrm(UUID uuid)
        {
        }

        public byte[] GetPropertyByteArray(string propertyName)
        {
            return (byte[])FixedUniqueId.Clone();
        }

        public void Close()
        {
        }

        public void Release()
        {
        }
    }
}
