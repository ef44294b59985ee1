/*
 * Holds totalizer settings: mode, units and reset mode as codes with text, maximum flow, increment
 * and overflow count. All stay null with the parameterless constructor.
 */
namespace SharpAndroidLogic.InterpretedResponses
{
    public class TotalizationConfigResponse : InterpretedResponse
    {
        public byte? ModeCode;
        public string Mode;
        public byte? UnitsCode;
        public string Units;
        public float? MaxFlow;
        public float? Increment;
        public byte? OverflowCount;
        public byte? ResetModeCode;
        public string ResetMode;

        public TotalizationConfigResponse()
        {
        }

        /// <summary>
        /// The reset mode arrives only as a code; ResetMode text stays null unless assigned after
        /// construction.
        /// </summary>
        public TotalizationConfigResponse(byte modeCode, string mode, byte unitsCode, string units, float maxFlow, float increment, byte overflowCount, byte resetModeCode)
        {
            ModeCode = modeCode;
            Mode = mode;
            UnitsCode = unitsCode;
            Units = units;
            MaxFlow = maxFlow;
            Increment = increment;
            OverflowCount = overflowCount;
            ResetModeCode = resetModeCode;
        }
    }
}
