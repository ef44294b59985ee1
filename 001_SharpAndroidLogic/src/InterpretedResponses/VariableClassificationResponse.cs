/*
 * Holds the classification codes of PV, SV, TV and QV. The fields are plain bytes, so the
 * parameterless constructor leaves them 0, not the 0xFF that GenericDevice starts with.
 */
namespace SharpAndroidLogic.InterpretedResponses
{
    public class VariableClassificationResponse : InterpretedResponse
    {
        public byte PVClassification;
        public byte SVClassification;
        public byte TVClassification;
        public byte QVClassification;

        public VariableClassificationResponse()
        {
        }

        public VariableClassificationResponse(byte pvClass, byte svClass, byte tvClass, byte qvClass)
        {
            PVClassification = pvClass;
            SVClassification = svClass;
            TVClassification = tvClass;
            QVClassification = qvClass;
        }
    }
}
