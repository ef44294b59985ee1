/*
 * Holds a loop current with up to four dynamic variable measurements and a count of how many are
 * present.
 */
namespace SharpAndroidLogic.InterpretedResponses
{
    public class ReadDynamicAndCurrentResponse : InterpretedResponse
    {
        public float? Current;
        public Measurement PV;
        public Measurement SV;
        public Measurement TV;
        public Measurement QV;
        public int? SupportedVars;

        public ReadDynamicAndCurrentResponse() { }

        /// <summary>
        /// The shorter constructors chain to the full one, filling missing slots with null and
        /// setting SupportedVars to the slot count: current plus PV alone gives SV, TV and QV null
        /// and SupportedVars 1.
        /// </summary>
        public ReadDynamicAndCurrentResponse(float current, Measurement pv) : this(current, pv, null, null, null, 1) { }

        public ReadDynamicAndCurrentResponse(float current, Measurement pv, Measurement sv) : this(current, pv, sv, null, null, 2) { }

        public ReadDynamicAndCurrentResponse(float current, Measurement pv, Measurement sv, Measurement tv) : this(current, pv, sv, tv, null, 3) { }

        public ReadDynamicAndCurrentResponse(float current, Measurement pv, Measurement sv, Measurement tv, Measurement qv, int supported)
        {
            Current = current;
            PV = pv;
            SV = sv;
            TV = tv;
            QV = qv;
            SupportedVars = supported;
        }
    }
}
