/*
 * Carries one text message; the three-argument form also passes a response code and device status
 * text to the InterpretedResponse base constructor.
 */
namespace SharpAndroidLogic.InterpretedResponses
{
    public class MessageResponse : InterpretedResponse
    {
        public string Message;

        public MessageResponse()
        {

        }

        public MessageResponse(string message)
        {
            Message = message;
        }

        public MessageResponse(string message, string responseCode, string deviceStatuses)
            : base(responseCode, deviceStatuses)
        {
            Message = message;
        }
    }
}
