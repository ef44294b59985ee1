/*
 * Holds sensor type as code and text, wiring text and an offset. SensorTypeCode is a plain byte,
 * so the parameterless form leaves it 0 while SensorOffset stays null.
 */
namespace SharpAndroidLogic.InterpretedResponses
{
    public class SensorSetupResponse : InterpretedResponse
    {
        public byte SensorTypeCode;
        public string SensorType;
        public string SensorWiring;
        public float? SensorOffset;

        public SensorSetupResponse() { }

        public SensorSetupResponse(byte sensorTypeCode, string sensorType, string sensorWiring, float sensorOffset)
        {
            SensorTypeCode = sensorTypeCode;
            SensorType = sensorType;
            SensorWiring = sensorWiring;
            SensorOffset = sensorOffset;
        }
    }
}
