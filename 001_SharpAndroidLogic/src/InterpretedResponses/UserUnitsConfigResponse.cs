/*
 * Holds a user units setup: base units as code and text, plus upper and lower values. All four
 * stay null with the parameterless constructor.
 */
namespace SharpAndroidLogic.InterpretedResponses
{
    public class UserUnitsConfigResponse : InterpretedResponse
    {
        public byte? BaseUnitsCode;
        public string BaseUnits;
        public float? SuperiorValue;
        public float? InferiorValue;

        public UserUnitsConfigResponse()
        {

        }

        public UserUnitsConfigResponse(byte baseUnitsCode, string baseUnits, float superiorValue, float inferiorValue)
        {
            BaseUnitsCode = baseUnitsCode;
            BaseUnits = baseUnits;
            SuperiorValue = superiorValue;
            InferiorValue = inferiorValue;
        }
    }
}
