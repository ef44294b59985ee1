/*
 * Holds a polling short address and loop current mode, all null with the parameterless
 * constructor.
 */
namespace SharpAndroidLogic.InterpretedResponses
{
    public class ShortAddressResponse : InterpretedResponse
    {
        public byte? LoopCurrentModeCode;
        public string LoopCurrentMode;
        public byte? ShortAddress;

        public ShortAddressResponse() { }

        public ShortAddressResponse(byte loopCurrentModeCode, byte shortAddress)
        {
            LoopCurrentModeCode = loopCurrentModeCode;
            // Codes missing from CommonTables.LoopCurrentModeCodes become "?", so this constructor
            // never leaves the text null.
            LoopCurrentMode = CommonTables.LoopCurrentModeCodes.ContainsKey(loopCurrentModeCode) ? CommonTables.LoopCurrentModeCodes[loopCurrentModeCode] : "?";
            ShortAddress = shortAddress;
        }
    }
}
