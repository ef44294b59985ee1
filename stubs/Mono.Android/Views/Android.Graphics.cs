// Stands in for Mono.Android's Android.Graphics: the colour type and rectangles.
namespace Android.Graphics
{
    public struct Color
    {
    }

    public sealed class Rect : Java.Lang.Object
    {
        readonly int _left;
        readonly int _right;

        internal Rect(int left, int top, int right, int bottom)
        {
            _left = left;
            _right = right;
        }

        public int Width()
        {
            return _right - _left;
        }
    }
}
