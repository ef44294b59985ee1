// Stands in for the Android Support v4 library's Android.Support.V4.Content: permission checks.
using Android.Content;
using Android.Content.PM;

namespace Android.Support.V4.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        internal ContextCompat()
        {
        }

        /// <summary>
        /// Every permission is granted here.
        /// </summary>
        public static Permission CheckSelfPermission(Context context, string permission)
        {
            return Permission.Granted;
        }
    }
}
