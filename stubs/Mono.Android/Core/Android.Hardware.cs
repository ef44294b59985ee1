// Stands in for Mono.Android's Android.Hardware namespace (imported by the code, nothing used).
namespace Android.Hardware
{
    public class Camera : Java.Lang.Object
    {
    }
}
