/*
 * Holds a linearization mode name and point count; the count is nullable, so the parameterless
 * constructor leaves it null rather than 0.
 */
namespace SharpAndroidLogic.InterpretedResponses
{
    public class LinearizationConfigResponse : InterpretedResponse
    {
        public string Mode;
        public byte? NumberOfPoints;

        public LinearizationConfigResponse()
        {

        }

        public LinearizationConfigResponse(string mode, byte numberOfPoints)
        {
            Mode = mode;
            NumberOfPoints = numberOfPoints;
        }
    }
}
