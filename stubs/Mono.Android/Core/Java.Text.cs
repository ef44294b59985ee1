// Stands in for Mono.Android's Java.Text number formats (only the decimal separator is read).
using System.Globalization;
using Java.Util;

namespace Java.Text
{
    public abstract class NumberFormat : Java.Lang.Object
    {
        // The separator of the locale comes from .NET's culture data for language-country.
        public static NumberFormat GetInstance(Locale inLocale)
        {
            var symbols = new DecimalFormatSymbols();
            symbols.DecimalSeparator = SeparatorOf(inLocale ?? Locale.Default);
            return new DecimalFormat { DecimalFormatSymbols = symbols };
        }

        private static char SeparatorOf(Locale locale)
        {
            foreach (var name in new[] { locale.Language + "-" + locale.Country, locale.Language })
            {
                try
                {
                    var separator = CultureInfo.GetCultureInfo(name).NumberFormat.NumberDecimalSeparator;
                    if (separator.Length == 1)
                        return separator[0];
                }
                catch (CultureNotFoundException)
                {
                }
            }
            return '.';
        }
    }

    public class DecimalFormat : NumberFormat
    {
        internal DecimalFormat()
        {
        }

        /// <summary>
        /// The getter hands back the stored symbols object itself, so setting DecimalSeparator on
        /// it changes this format; Java's getDecimalFormatSymbols returns a copy.
        /// </summary>
        public virtual DecimalFormatSymbols DecimalFormatSymbols { get; set; }
    }

    public class DecimalFormatSymbols : Java.Lang.Object
    {
        internal DecimalFormatSymbols()
        {
        }

        public virtual char DecimalSeparator { get; set; } = '.';
    }
}
