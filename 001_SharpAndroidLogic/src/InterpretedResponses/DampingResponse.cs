/*
 * Holds an interpreted damping value, left null when the parameterless constructor is used.
 */
namespace SharpAndroidLogic.InterpretedResponses
{
    public class DampingResponse : InterpretedResponse
    {
        public float? Damping;

        public DampingResponse() { }

        public DampingResponse(float damping)
        {
            Damping = damping;
        }
    }
}
