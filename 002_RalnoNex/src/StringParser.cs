using System;
using System.Globalization;

namespace RalnoNex
{
    public static class StringParser
    {
        #region function 'ParseToFloatSubstituteComma' -> recommended for parsing ALL float data
        /// <summary>
        /// Converts the string representation of a number to its single-precision floating-point number equivalent.
        /// </summary>
        /// <param name="stringToParse">The input number</param>
        /// <param name="style">Numeric style</param>
        /// <param name="provider">Numeric format provider</param>
        /// <param name="result">the parsed float number</param>
        /// <returns>'true' if the parsing was completed succefully, 'false' otherwise</returns>
        public static bool ParseToFloatSubstituteComma(string stringToParse, NumberStyles style, IFormatProvider provider, out float result)
        {
            // "3,5" becomes "3.5", so the provider must use '.' as its decimal separator.
            // "1,234.5" becomes "1.234.5" and fails. A null input throws instead of returning
            // false.
            return float.TryParse(stringToParse.Replace(',', '.'), style, provider, out result);
        }

        /// <summary>
        /// The same parse with the style and provider that the other callers pass.
        /// </summary>
        public static bool ParseToFloatSubstituteComma(string stringToParse, out float result)
        {
            return ParseToFloatSubstituteComma(stringToParse, NumberStyles.Any, CultureInfo.InvariantCulture, out result);
        }
        #endregion
    }
}
