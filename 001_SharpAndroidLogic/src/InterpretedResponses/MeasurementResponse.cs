/*
 * Wraps one Measurement built from a value and unit code. The unit comes either as ready text or
 * as a code-to-name dictionary, which is passed on to the Measurement constructor.
 */
using System.Collections.Generic;

namespace SharpAndroidLogic.InterpretedResponses
{
    public class MeasurementResponse : InterpretedResponse
    {
        public Measurement Measure;

        public MeasurementResponse() { }

        public MeasurementResponse(Measurement measure) { Measure = measure; }

        public MeasurementResponse(float measure, byte measurementUnitCode, string measurementUnit)
        {
            Measure = new Measurement(measure, measurementUnitCode, measurementUnit);
        }

        public MeasurementResponse(float measure, byte measurementUnitCode, Dictionary<byte, string> unitsCodeDic)
        {
            Measure = new Measurement(measure, measurementUnitCode, unitsCodeDic);
        }
    }
}
