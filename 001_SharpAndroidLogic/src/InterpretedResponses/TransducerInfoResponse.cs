/*
 * Holds a transducer's serial number, range limits with their units, and minimum span.
 */
namespace SharpAndroidLogic.InterpretedResponses
{
    public class TransducerInfoResponse : InterpretedResponse
    {
        public uint? SerialNumber;
        public byte UnitsCodeRangeLimit;
        public string UnitsRangeLimit;
        public float? SuperiorLimit;
        public float? InferiorLimit;
        public float? MinSpan;

        public TransducerInfoResponse() { }

        public TransducerInfoResponse(uint serialNumber, byte unitsCodeRangeLimit, float superiorLimit, float inferiorLimit, float minSpan)
        {
            SerialNumber = serialNumber;
            UnitsCodeRangeLimit = unitsCodeRangeLimit;
            // The unit text comes from CommonTables.EngineeringUnitsCodes, with "?" for unknown
            // codes. UnitsCodeRangeLimit is a plain byte, so the parameterless form leaves it 0
            // and the text null.
            UnitsRangeLimit = CommonTables.EngineeringUnitsCodes.ContainsKey(unitsCodeRangeLimit) ? CommonTables.EngineeringUnitsCodes[unitsCodeRangeLimit] : "?";
            SuperiorLimit = superiorLimit;
            InferiorLimit = inferiorLimit;
            MinSpan = minSpan;
        }
    }
}
