/*
 * Holds a device's tag, descriptor and date as text. The five-argument constructor sets the same
 * three fields and also hands the response code and device status strings to the base constructor.
 */
namespace SharpAndroidLogic.InterpretedResponses
{
    public class OtherInfoResponse : InterpretedResponse
    {
        public string Tag;
        public string Descriptor;
        public string Date;

        public OtherInfoResponse() { }

        public OtherInfoResponse(string tag, string descriptor, string date)
        {
            Tag = tag;
            Descriptor = descriptor;
            Date = date;
        }

        public OtherInfoResponse(string tag, string descriptor, string date, string responseCode, string deviceStatuses)
            : base(responseCode, deviceStatuses)
        {
            Tag = tag;
            Descriptor = descriptor;
            Date = date;
        }
    }
}
