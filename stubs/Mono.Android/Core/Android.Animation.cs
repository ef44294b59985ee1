// Stands in for Mono.Android's Android.Animation namespace (imported by the code, nothing used).
namespace Android.Animation
{
    public abstract class Animator : Java.Lang.Object
    {
    }
}
