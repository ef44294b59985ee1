/*
 * Groups several settings from one reply: alarm selection, transfer function, PV units, upper and
 * lower range, damping and write protect, each kept as a code with text beside some.
 */
namespace SharpAndroidLogic.InterpretedResponses
{
    public class DeviceInfoResponse : InterpretedResponse
    {
        public string AlarmSelection;
        public byte AlarmSelectionCode;
        public string TransferFunction;
        public byte TransferFunctionCode;
        public string PVUnits;
        public byte PVUnitsCode;
        public float? SuperiorRange;
        public float? InferiorRange;
        public float? Damping;
        public byte WriteProtectCode;

        public DeviceInfoResponse()
        {

        }

        /// <summary>
        /// Only the codes, PV unit text and numbers are set here; AlarmSelection and
        /// TransferFunction stay null unless assigned after construction.
        /// </summary>
        public DeviceInfoResponse(byte alarmSelectionCode, byte transferFunctionCode, string pvUnits, byte pvUnitsCode, float superiorRange, float inferiorRange, float damping, byte writeProtectCode)
        {
            AlarmSelectionCode = alarmSelectionCode;
            TransferFunctionCode = transferFunctionCode;
            PVUnits = pvUnits;
            PVUnitsCode = pvUnitsCode;
            SuperiorRange = superiorRange;
            InferiorRange = inferiorRange;
            Damping = damping;
            WriteProtectCode = writeProtectCode;
        }
    }
}
