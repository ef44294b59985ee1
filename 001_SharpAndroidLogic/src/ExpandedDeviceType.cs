namespace SharpAndroidLogic
{
    /// <summary>
    /// Classification codes the device classes give their primary variable. Bytes, not an enum,
    /// because they are stored in byte fields; the units pickers switch on the same values.
    /// </summary>
    public static class ExpandedDeviceType
    {
        /// <summary>
        /// Pressure classification (device variable class 65).
        /// </summary>
        public const byte Pressure = 0x41;

        /// <summary>
        /// First-generation pressure sensor.
        /// </summary>
        public const byte KFDAPressureSensor = 0xE0;

        /// <summary>
        /// Multi-sensor transmitter.
        /// </summary>
        public const byte KFDAMultiSensor = 0xFE;
    }
}
