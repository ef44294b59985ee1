/*
 * Integer codes classifying communication failures, numbered 1 through 5.
 */
namespace SharpAndroidLogic
{
    public enum HARTErrorType
    {
        NO_RESPONSE = 1,
        COMMUNICATION_STATUS_ERROR = 2,
        IO_EXCEPTION = 3,
        CHECKSUM_ERROR = 4,
        UNKNOWN_EXCEPTION = 5
    }
}
