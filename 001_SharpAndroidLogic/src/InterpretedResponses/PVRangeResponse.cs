/*
 * Holds the primary variable range: units as code and text, plus upper and lower values named
 * Superior and Inferior. All four stay null with the parameterless constructor.
 */
namespace SharpAndroidLogic.InterpretedResponses
{
    public class PVRangeResponse : InterpretedResponse
    {
        public byte? RangeUnitsCode;
        public string RangeUnits;
        public float? SuperiorRange;
        public float? InferiorRange;

        public PVRangeResponse() { }

        public PVRangeResponse(byte pvUnitsCode, string pvUnits, float superiorRange, float inferiorRange)
        {
            RangeUnitsCode = pvUnitsCode;
            RangeUnits = pvUnits;
            SuperiorRange = superiorRange;
            InferiorRange = inferiorRange;
        }
    }
}
