// Stands in for Mono.Android's Java.Util.Locale and Java.Util.UUID.
using System;

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        private static Locale defaultLocale = new Locale("en", "US");

        internal string Language { get; }
        internal string Country { get; }

        public Locale(string language, string country)
        {
            // Null becomes empty and case stays; Java throws on null, lowercases the language and
            // uppercases the country.
            Language = language ?? "";
            Country = country ?? "";
        }

        // Process-wide default locale.
        public static Locale Default
        {
            get { return defaultLocale; }
            set { defaultLocale = value; }
        }

        public override string ToString()
        {
            return Country == "" ? Language : Language + "_" + Country;
        }
    }

    public sealed class UUID : Java.Lang.Object
    {
        internal long MostSignificantBits { get; }
        internal long LeastSignificantBits { get; }

        public UUID(long mostSigBits, long leastSigBits)
        {
            MostSignificantBits = mostSigBits;
            LeastSignificantBits = leastSigBits;
        }

        public static UUID FromString(string name)
        {
            // Dashes may sit anywhere here; Java's fromString requires four of them.
            var hex = name.Replace("-", "");
            if (hex.Length != 32)
                throw new ArgumentException("Invalid UUID string: " + name);
            return new UUID(Convert.ToInt64(hex.Substring(0, 16), 16), Convert.ToInt64(hex.Substring(16, 16), 16));
        }

        public override string ToString()
        {
            var hex = MostSignificantBits.ToString("x16") + LeastSignificantBits.ToString("x16");
            return hex.Substring(0, 8) + "-" + hex.Substring(8, 4) + "-" + hex.Substring(12, 4) + "-" + hex.Substring(16, 4) + "-" + hex.Substring(20);
        }
    }
}
