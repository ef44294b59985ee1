/*
 * Wraps the list of device variable measurements from one reply; the parameterless constructor
 * leaves the list null, not empty.
 */
using System.Collections.Generic;

namespace SharpAndroidLogic.InterpretedResponses
{
    public class DeviceVariableResponse : InterpretedResponse
    {
        public List<DeviceVariableMeasurement> DeviceVariablesMeasurements;

        public DeviceVariableResponse() { }

        public DeviceVariableResponse(List<DeviceVariableMeasurement> deviceVariablesMeasurements)
        {
            DeviceVariablesMeasurements = deviceVariablesMeasurements;
        }
    }
}
