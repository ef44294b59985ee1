/*
 * Holds one trim point of a device variable: which point, its units as code and text, and its
 * value. With the parameterless constructor the nullable fields stay null and TrimPoint keeps its
 * default.
 */
namespace SharpAndroidLogic.InterpretedResponses
{
    public class TrimPointResponse : InterpretedResponse
    {
        public byte? DeviceVariableCode;
        public TrimPoints TrimPoint;
        public byte? PointUnitsCode;
        public string PointUnits;
        public float? PointValue;

        public TrimPointResponse()
        {

        }

        public TrimPointResponse(byte deviceVariableCode, TrimPoints trimPoint, byte pointUnitsCode, string pointUnits, float pointValue)
        {
            DeviceVariableCode = deviceVariableCode;
            TrimPoint = trimPoint;
            PointUnitsCode = pointUnitsCode;
            PointUnits = pointUnits;
            PointValue = pointValue;
        }
    }
}
