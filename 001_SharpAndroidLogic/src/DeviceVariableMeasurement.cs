/*
 * Measurement that adds an optional device variable code, which only the three-argument
 * constructor sets alongside value and units.
 */
namespace SharpAndroidLogic
{
    public class DeviceVariableMeasurement : Measurement
    {
        public byte? DeviceVariableCode;

        public DeviceVariableMeasurement() { }
        public DeviceVariableMeasurement(float value, byte unitsCode, byte variableCode)
            : base(value, unitsCode, CommonTables.EngineeringUnitsCodes)
        {
            DeviceVariableCode = variableCode;
        }
    }
}
