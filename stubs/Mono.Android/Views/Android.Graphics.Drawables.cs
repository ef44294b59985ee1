// Stands in for Mono.Android's Android.Graphics.Drawables: the namespace the code imports.
namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        internal Drawable()
        {
        }
    }
}
