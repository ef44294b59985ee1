// Stands in for Mono.Android's Android.Util (Log, DisplayMetrics, IAttributeSet, ComplexUnitType).
using Android.Runtime;

namespace Android.Util
{
    public enum ComplexUnitType
    {
        Sp = 2,
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        // The stand-in screen is 1080 pixels wide.
        public DisplayMetrics()
        {
        }

        public int WidthPixels { get; set; } = 1080;
    }

    public interface IAttributeSet
    {
    }

    // Each call prints "log: <tag>: <msg>".
    public sealed class Log : Java.Lang.Object
    {
        public static int Debug(string tag, string msg)
        {
            return Write(tag, msg);
        }

        public static int Debug(string tag, string format, params object[] args)
        {
            // The format is Java's (%s); the text is printed as written when .NET cannot format it.
            string text;
            try
            {
                text = string.Format(format, args);
            }
            catch (System.FormatException)
            {
                text = format;
            }
            return Write(tag, text);
        }

        public static int Error(string tag, string msg)
        {
            return Write(tag, msg);
        }

        public static int Info(string tag, string msg)
        {
            return Write(tag, msg);
        }

        private static int Write(string tag, string msg)
        {
            AppRuntime.Print("log: " + tag + ": " + (msg ?? "").Replace("\r", "").Replace('\n', ' '));
            return 0;
        }
    }
}
