/*
 * Holds a primary variable value with its unit as text and code. PVUnitsCode is a plain byte, so
 * the parameterless form leaves it 0 while PV stays null; the five-argument form also forwards
 * response code and status text to the base.
 */
namespace SharpAndroidLogic.InterpretedResponses
{
    public class ReadPVResponse : InterpretedResponse
    {
        public float? PV;
        public string PVUnits;
        public byte PVUnitsCode;

        public ReadPVResponse()
        {

        }

        public ReadPVResponse(float pv, string pvUnits, byte pvUnitsCode)
        {
            PV = pv;
            PVUnits = pvUnits;
            PVUnitsCode = pvUnitsCode;
        }

        public ReadPVResponse(float pv, string pvUnits, byte pvUnitsCode, string responseCode, string deviceStatuses)
            : base(responseCode, deviceStatuses)
        {
            PV = pv;
            PVUnits = pvUnits;
            PVUnitsCode = pvUnitsCode;
        }
    }
}
