/*
 * Groups shared constants: string keys and fixed text values, plus a byte-sized enum naming two
 * trim points.
 */
using Java.Util;

namespace SharpAndroidLogic
{
    public static class StringKeys
    {
        //Key names received from the ConnectionService handler
        public const string RESPONSE_COMMAND = "response_command";
        public const string ERROR_SOURCE = "error_source";
        public const string ERROR_TYPE = "error_type";
        public const string TOAST = "toast";

        public const string NOT_IDENTIFIED = "?";

        public const string NOT_AVAILABLE = "-------";

        public const string CHECKSUM_ERROR = "Incorrect checksum";
    }

    /// <summary>
    /// Backed by byte and numbered from 1, so a default value of 0 matches neither member.
    /// </summary>
    public enum TrimPoints : byte
    {
        LowerTrimPoint = 1,
        UpperTrimPoint = 2,
    }
}
