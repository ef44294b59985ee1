/*
 * Holds the lower and upper trim values of one device variable, with their shared units as code
 * and text. Every field is nullable or a reference, so the parameterless constructor leaves them
 * all null.
 */
namespace SharpAndroidLogic.InterpretedResponses
{
    public class TrimPointsResponse : InterpretedResponse
    {
        public byte? DeviceVariableCode;
        public byte? PointsUnitsCode;
        public string PointsUnits;
        public float? LowerPointValue;
        public float? UpperPointValue;

        public TrimPointsResponse()
        {

        }

        public TrimPointsResponse(byte deviceVariableCode, byte pointsUnitsCode, string pointsUnits, float lowerPointValue, float upperPointValue)
        {
            DeviceVariableCode = deviceVariableCode;
            PointsUnitsCode = pointsUnitsCode;
            PointsUnits = pointsUnits;
            LowerPointValue = lowerPointValue;
            UpperPointValue = upperPointValue;
        }
    }
}
