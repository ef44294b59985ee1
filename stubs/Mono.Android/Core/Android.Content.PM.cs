// Stands in for Mono.Android's Android.Content.PM enums.
using System;

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Locale = 4,
        Keyboard = 16,
        KeyboardHidden = 32,
        Orientation = 128,
        ScreenSize = 1024,
    }

    public enum Permission
    {
        /// <summary>
        /// Mono.Android also defines Denied as -1.
        /// </summary>
        Granted = 0,
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
    }
}
