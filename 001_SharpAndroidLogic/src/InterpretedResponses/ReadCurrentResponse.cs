/*
 * Holds a loop current and its percentage, both null until set; the four-argument form also
 * forwards response code and device status text to the base constructor.
 */
namespace SharpAndroidLogic.InterpretedResponses
{
    public class ReadCurrentResponse : InterpretedResponse
    {
        public float? Current;
        public float? Percentage;

        public ReadCurrentResponse()
        {

        }
        public ReadCurrentResponse(float current, float percentage)
        {
            Current = current;
            Percentage = percentage;
        }

        public ReadCurrentResponse(float current, float percentage, string responseCode, string deviceStatuses)
            : base(responseCode, deviceStatuses)
        {
            Current = current;
            Percentage = percentage;
        }
    }
}
