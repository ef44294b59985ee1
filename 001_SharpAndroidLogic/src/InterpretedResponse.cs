/*
 * Base result that each interpret method passes to the response-code check, whose outcome decides
 * whether payload parsing continues.
 */
namespace SharpAndroidLogic
{
	public class InterpretedResponse
	{
		public string ResponseCode;
		public string DeviceStatuses;
		public bool HasComunicationError;
		public bool HasResponseCode;
		public bool HasResponseCodeError;

		public InterpretedResponse()
		{
			HasResponseCode = false;
			HasResponseCodeError = false;
			HasComunicationError = false;
		}
		/// <summary>
		/// Sets HasResponseCode to true, while the two error flags keep their false defaults.
		/// </summary>
		public InterpretedResponse(string responseCodes, string deviceStatuses)
		{
			HasResponseCode = true;
			ResponseCode = responseCodes;
			DeviceStatuses = deviceStatuses;
		}
	}
}
