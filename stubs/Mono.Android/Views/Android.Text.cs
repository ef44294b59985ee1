// Stands in for Mono.Android's Android.Text: input types and the text-changed event arguments.
using System;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        TextFlagNoSuggestions = 524288
    }

    public class TextChangedEventArgs : EventArgs
    {
        internal TextChangedEventArgs()
        {
        }
    }
}
