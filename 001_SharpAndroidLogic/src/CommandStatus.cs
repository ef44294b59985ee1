namespace SharpAndroidLogic
{
    /// <summary>
    /// The two status bytes of a reply. Below 0x80, ResponseCode is the command's response code
    /// and DeviceStatus the field device status; from 0x80 up, ResponseCode holds communication
    /// error bits (see CommunicationStatus). Plain settable properties, so it survives a JSON round
    /// trip inside DataField.
    /// </summary>
    public class CommandStatus
    {
        /// <summary>
        /// The first status byte.
        /// </summary>
        public byte ResponseCode { get; set; }

        /// <summary>
        /// The second status byte.
        /// </summary>
        public DeviceStatus DeviceStatus { get; set; }

        public CommandStatus() { }
    }
}
